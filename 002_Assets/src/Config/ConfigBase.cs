/*
 * Empty common base type shared by every config table class here.
 */
namespace Config
{
    public class ConfigBase
    {
    }
}
