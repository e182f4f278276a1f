/*
 * Holds the date stage table. Load parses it from the JSON list under sequence and indexes it by
 * id for lookups.
 */
namespace Config
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class DateStageConfig : ConfigBase
    {
        public class Record
        {
            public int id;
            public int intro;
            public int date_story;
            public int full_story;
            /// <summary>
            /// Read from a nested JSON object with itemID and num keys.
            /// </summary>
            public DateStageConfig_Item consume;
            public int card_unlock;
        }

        static DateStageConfig s_instance;

        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();

        public static int Count { get { return s_instance.sequence.Count; } }

        public static List<Record> Records { get { return s_instance.sequence; } }

        /// <summary>
        /// An unknown id gives null rather than an exception, so callers need to check the result.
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
        /// Replaces the parsed list with the new data but adds into the existing id index.
        /// </summary>
        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<DateStageConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                idDict[record.id] = record;
            }
        }

    }

    /// <summary>
    /// Pairs an itemID with num and is used here for a stage's consume field.
    /// </summary>
    public class DateStageConfig_Item : SubConfigBase
    {
        public int itemID;
        public int num;
    }
}
