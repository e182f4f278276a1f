/*
 * Parses the scene table from JSON into one static instance and builds an id index for
 * FindConfigByid. Records keeps every parsed record in file order, including any that share an id.
 * Load must run before any of these are read.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace Config
{
    public class SceneConfig : ConfigBase
    {
        private static SceneConfig s_instance;
        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        public class Record
        {
            public int id;
            public int location;
            public int name;
            public int is_function;
            public string function_button;
            public int scene_unlock;
            public int icon_unlock;
        }

        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
        public static int Count { get { return s_instance.sequence.Count; } }
        public static List<Record> Records { get { return s_instance.sequence; } }

        public static Record FindConfigByid(int id)
        {
            try
            {
                // A missing id is caught as an exception and returned as null.
                return idDict[id];
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<SceneConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                // Later records overwrite earlier ones with the same id in this index.
                idDict[record.id] = record;

            }
        }
    }
}
