/*
 * Parses the role table from JSON into one static instance and indexes its records by id for
 * FindConfigByid. Load must run before the lookup, Count or Records. RoleConfig_RGB holds the
 * three channel values for the name and back colours.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace Config
{
    public class RoleConfig : ConfigBase
    {
        private static RoleConfig s_instance;
        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        public class Record
        {
            public int id;
            public string name;
            public int image;
            public int icon;
            public Config.RoleConfig_RGB name_colour;
            public Config.RoleConfig_RGB back_colour;
            public int intimacy_icon;
            public int memory_icon;
            public string personal_colour;
            public List<int> personal_file;
            public string property;
            public string dungeon_colour;
            public int role_unlock;
            public int icon_unlock;
        }

        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
        public static int Count { get { return s_instance.sequence.Count; } }
        public static List<Record> Records { get { return s_instance.sequence; } }

        public static Record FindConfigByid(int id)
        {
            try
            {
                // An id that Load never saw throws KeyNotFoundException, which the catch turns
                // into null.
                return idDict[id];
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<RoleConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                // Assigning through the indexer lets a later record with the same id replace an
                // earlier one.
                idDict[record.id] = record;

            }
        }
    }

    /// <summary>
    /// Three integer channels read as they are; nothing here checks their range.
    /// </summary>
    public class RoleConfig_RGB : SubConfigBase
    {
        public int r;
        public int g;
        public int b;
    }
}
