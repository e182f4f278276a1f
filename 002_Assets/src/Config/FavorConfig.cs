/*
 * Holds the favor table, one record per id with a column for each of four roles. GetFavorExpRoleId
 * picks a column by role number, and FindConfigByid finds a row by id.
 */
namespace Config
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    
    
    public class FavorConfig : ConfigBase
    {
        /// <summary>
        /// Ben, Charlie, Noah and Adam are each filled from the JSON key of the same name.
        /// </summary>
        public class Record
        {
            public int id;
            public int Ben;
            public int Charlie;
            public int Noah;
            public int Adam;

            /// <summary>
        /// 通过role id查询好感度多少
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
            public int GetFavorExpRoleId(int roleId)
            {
                // Maps role 1 to Ben, 2 to Charlie, 3 to Noah and 4 to Adam. For a record whose
                // Noah is 150, GetFavorExpRoleId(3) returns 150.
                switch (roleId)
                {
                    case 1: return Ben;
                    case 2: return Charlie;
                    case 3: return Noah;
                    case 4: return Adam;
                }
                // Any other role number, such as 0 or 5, gives 0, which callers cannot tell apart
                // from a stored 0.
                return 0;
            }
        }

        static FavorConfig s_instance;

        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();

        public static int Count { get { return s_instance.sequence.Count; } }

        public static List<Record> Records { get { return s_instance.sequence; } }

        /// <summary>
        /// Returns null for an id not in the table or when Load has not run.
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
        /// Rebuilds s_instance from the text, then indexes every record by id. A repeated id keeps
        /// the later record.
        /// </summary>
        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<FavorConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                idDict[record.id] = record;
            }
        }

    }
}
