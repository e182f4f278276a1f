/*
 * Names the open modes Answer (0) and Lightalk (1).
 */
namespace DalveTec.UI
{
    public enum OpenUIType
    {
        Answer,
        Lightalk,
    }
}
