/*
 * Plain holder for the two integers of a reward record's probability entry.
 */
using Newtonsoft.Json;
namespace Config
{
    public class RewardConfig_Probability : SubConfigBase
    {
        public int type;
        public int proba;
    }
}
