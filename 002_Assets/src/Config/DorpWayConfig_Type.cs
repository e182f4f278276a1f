/*
 * Config enum DorpWayConfig_Type; it declares no named values at all.
 */
namespace Config
{
    public enum DorpWayConfig_Type
    {
    }
}
