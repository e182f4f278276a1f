/*
 * Config enum DailyTaskConfig_Skip; it declares no named values.
 */
namespace Config
{
    public enum DailyTaskConfig_Skip
    {
    }
}
