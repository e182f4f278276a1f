/*
 * Enum with no named members, so its values are unnamed integers.
 */
namespace DalveTec
{
    public enum LevelPrivilegeType
    {
    }
}
