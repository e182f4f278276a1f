/*
 * Holds the dungeon table. Load parses it from the JSON list under sequence and indexes it by id,
 * and FindConfigByid returns a record or null.
 */
namespace Config
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class DungeonConfig : ConfigBase
    {
        public class Record
        {
            public int id;
            public int dungeonid;
            public string chapter;
            public int background;
            public int role;
            public int chapter_story;
            public int story_icon;
            /// <summary>
            /// The JSON key must be spelled unlcok to fill this field.
            /// </summary>
            public DungeonConfig_Condition unlcok;
        }

        static DungeonConfig s_instance;

        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();

        public static int Count { get { return s_instance.sequence.Count; } }

        public static List<Record> Records { get { return s_instance.sequence; } }

        /// <summary>
        /// Returns null for an unknown id or when Load has not run.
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
            s_instance = JsonConvert.DeserializeObject<DungeonConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                // idDict keeps the last record for each id.
                idDict[record.id] = record;
            }
        }

    }

    /// <summary>
    /// Read for unlcok from an object with type, id and num keys.
    /// </summary>
    public class DungeonConfig_Condition : SubConfigBase
    {
        public int type;
        public int id;
        public int num;
    }
}
