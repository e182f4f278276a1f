/*
 * Holds the DorpWay table. Load parses records from the JSON key sequence and indexes them by id,
 * and FindConfigByid reads that index.
 */
namespace Config
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class DorpWayConfig : ConfigBase
    {
        public class Record
        {
            public int id;
            public string name;
            /// <summary>
            /// open_condition and skip_ui come from JSON arrays of objects, and each element
            /// becomes one of the sub-config classes below.
            /// </summary>
            public List<DorpWayConfig_Condition> open_condition;
            public List<DorpWayConfig_Form> skip_ui;
            public DorpWayConfig_Type type;
        }

        static DorpWayConfig s_instance;

        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();

        public static int Count { get { return s_instance.sequence.Count; } }

        public static List<Record> Records { get { return s_instance.sequence; } }

        /// <summary>
        /// Catching the lookup failure makes an unknown id return null.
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

        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<DorpWayConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                // A repeated id keeps the last record in the file.
                idDict[record.id] = record;
            }
        }

    }

    /// <summary>
    /// Element type of open_condition: an int type plus a string and an int parameter.
    /// </summary>
    public class DorpWayConfig_Condition : SubConfigBase
    {
        public int type;
        public string param1;
        public int param2;
    }

    /// <summary>
    /// Element type of skip_ui: a ui string with one int parameter.
    /// </summary>
    public class DorpWayConfig_Form : SubConfigBase
    {
        public string ui;
        public int parameter;
    }
}
