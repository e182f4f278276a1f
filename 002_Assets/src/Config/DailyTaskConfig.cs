/*
 * Holds the daily task table. Load deserializes the JSON into a list of records and indexes them
 * by id and by type in static dictionaries that the Find methods read.
 */
namespace Config
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class DailyTaskConfig : ConfigBase
    {
        /// <summary>
        /// One row of the table. Newtonsoft fills the public fields by matching JSON keys such as
        /// finish_condition and show_Condition.
        /// </summary>
        public class Record
        {
            public int id;
            public int type;
            public DailyTaskConfig_Condition finish_condition;
            public int reward;
            public int refresh_time;
            public DailyTaskConfig_Skip skip;
            public DailyTaskConfig_Condition show_Condition;
        }

        static DailyTaskConfig s_instance;

        /// <summary>
        /// The attribute lets Newtonsoft fill this private field from the JSON key sequence.
        /// </summary>
        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
        /// <summary>
        /// Groups records that share a type value, kept in file order.
        /// </summary>
        private static Dictionary<int, List<Record>> typeDict = new Dictionary<int, List<Record>>();

        /// <summary>
        /// Count and Records both read s_instance, so Load must have run first.
        /// </summary>
        public static int Count { get { return s_instance.sequence.Count; } }

        public static List<Record> Records { get { return s_instance.sequence; } }

        /// <summary>
        /// A missing id raises KeyNotFoundException, which the catch turns into null.
        /// </summary>
        public static Record FindConfigByid(int id)
        {
            try
            {
                return idDict[id];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// On a miss, returns a fresh empty list that is not stored. On a hit, returns the stored
        /// list itself, so adding to it changes later lookups.
        /// </summary>
        public static List<Record> FindConfigBytype(int type)
        {
            try
            {
                return typeDict[type];
            }
            catch
            {
                return new List<Record>();
            }
        }

        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<DailyTaskConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                // A repeated id keeps the later record here, while typeDict below still holds both
                // records.
                idDict[record.id] = record;
                if (!typeDict.ContainsKey(record.type))
                {
                    typeDict.Add(record.type, new List<Record>());
                }
                typeDict[record.type].Add(record);
            }
        }

    }

    /// <summary>
    /// Nested object in a record, read from a JSON object with type, param1 and param2 keys.
    /// </summary>
    public class DailyTaskConfig_Condition : SubConfigBase
    {
        public int type;
        public string param1;
        public int param2;
    }
}
