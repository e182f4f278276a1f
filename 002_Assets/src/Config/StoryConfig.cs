/*
 * Parses the story table from JSON into one static instance and indexes it by story_id rather than
 * by id. Load must run before the lookup, Count or Records.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace Config
{
    public class StoryConfig : ConfigBase
    {
        private static StoryConfig s_instance;
        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        public class Record
        {
            public int story_id;
            public string resource;
            public string sourceStory;
        }

        private static Dictionary<int, Record> story_idDict = new Dictionary<int, Record>();
        public static int Count { get { return s_instance.sequence.Count; } }
        public static List<Record> Records { get { return s_instance.sequence; } }

        public static Record FindConfigBystory_id(int story_id)
        {
            try
            {
                // Returns null for a story_id that Load did not index.
                return story_idDict[story_id];
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<StoryConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                // When two records share a story_id, the one later in the file wins.
                story_idDict[record.story_id] = record;

            }
        }
    }
}
