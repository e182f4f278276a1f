/*
 * Condition data for one unlock rule: a type code and two parameters.
 */
namespace Config
{
    public class FunctionUnlockConfig_Condition : SubConfigBase
    {
        public int type;
        public string param1;
        public int param2;
    }
}
