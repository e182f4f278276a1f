/*
 * Role action kinds, numbered 1 (isBool) and 2 (isTrigger).
 */
namespace Config
{
    public enum RoleActionConfig_Type
    {
        isBool = 1,
        isTrigger = 2,
    }
}
