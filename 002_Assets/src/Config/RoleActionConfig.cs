/*
 * Parses the role action table from JSON into one static instance and indexes its records by name.
 * Load must run before any lookup, Count or Records.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace Config
{
    public class RoleActionConfig : ConfigBase
    {
        private static RoleActionConfig s_instance;
        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        public class Record
        {
            public string name;
            public Config.RoleActionConfig_Type type;
        }

        private static Dictionary<string, Record> nameDict = new Dictionary<string, Record>();
        public static int Count { get { return s_instance.sequence.Count; } }
        public static List<Record> Records { get { return s_instance.sequence; } }

        public static Record FindConfigByname(string name)
        {
            try
            {
                // A missing name throws KeyNotFoundException and a null name throws
                // ArgumentNullException; both are caught and give null.
                return nameDict[name];
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<RoleActionConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                // A repeated name overwrites the earlier entry, so the last record with that name
                // is the one found.
                nameDict[record.name] = record;

            }
        }
    }
}
