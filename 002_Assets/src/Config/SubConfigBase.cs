/*
 * Empty base class shared by the nested value types that config records hold.
 */
using Newtonsoft.Json;
namespace Config
{
    public class SubConfigBase
    {
    }
}
