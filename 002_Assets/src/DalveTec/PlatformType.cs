/*
 * Platform enum whose only named value is App, equal to 0.
 */
namespace DalveTec
{
    public enum PlatformType
    {
        App = 0,
    }
}
