/*
 * Parses the store table from JSON into one static instance and indexes its records by id. Load
 * must run before the lookup, Count or Records. Payment_list is filled straight from the JSON
 * array.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace Config
{
    public class StoreConfig : ConfigBase
    {
        private static StoreConfig s_instance;
        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        public class Record
        {
            public int id;
            public int sale_type;
            public int sale_item;
            public int is_show;
            public int limit_num;
            public int limit_time;
            public List<int> Payment_list;
        }

        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
        public static int Count { get { return s_instance.sequence.Count; } }
        public static List<Record> Records { get { return s_instance.sequence; } }

        public static Record FindConfigByid(int id)
        {
            try
            {
                // Missing ids are turned into null by the catch below.
                return idDict[id];
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<StoreConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                // With duplicate ids, the later record replaces the earlier one in the index.
                idDict[record.id] = record;

            }
        }
    }
}
