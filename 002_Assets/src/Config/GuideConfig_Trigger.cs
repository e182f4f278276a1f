/*
 * Guide trigger kinds numbered from 1: click, hold, toggle, levelup.
 */
namespace Config
{
    public enum GuideConfig_Trigger
    {
        click = 1,
        hold = 2,
        toggle = 3,
        levelup = 4,
    }
}
