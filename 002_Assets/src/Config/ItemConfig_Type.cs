/*
 * Item category ids from 1: item, material and fragment.
 */
namespace Config
{
    public enum ItemConfig_Type
    {
        item = 1,
        material = 2,
        fragment = 3,
    }
}
