/*
 * Holds the date table. Load parses the JSON list of records and indexes them by id for
 * FindConfigByid, while Count and Records expose the parsed list.
 */
namespace Config
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class DateConfig : ConfigBase
    {
        /// <summary>
        /// Lists such as date_stage, pre_card and reward come from JSON arrays of ints.
        /// </summary>
        public class Record
        {
            public int id;
            public int role;
            public int pre_id;
            public int next_id;
            public int name;
            public int image;
            public List<int> date_stage;
            public List<int> pre_card;
            public int event_limit;
            public int favor_limit;
            public List<int> reward;
            public int function;
        }

        static DateConfig s_instance;

        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        /// <summary>
        /// Static, so it lives for the whole run, and a later Load overwrites entries with the same
        /// id.
        /// </summary>
        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();

        public static int Count { get { return s_instance.sequence.Count; } }

        public static List<Record> Records { get { return s_instance.sequence; } }

        /// <summary>
        /// Returns null both for an unknown id and for any id before Load, because the dictionary
        /// starts empty.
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
            s_instance = JsonConvert.DeserializeObject<DateConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                // When two records share an id, the later one in the file is the one found.
                idDict[record.id] = record;
            }
        }

    }
}
