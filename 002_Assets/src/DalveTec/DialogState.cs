/*
 * Dialog state where 0 means none and 1 means finished.
 */
namespace DalveTec
{
    public enum DialogState
    {
        None = 0,
        finish = 1,
    }
}
