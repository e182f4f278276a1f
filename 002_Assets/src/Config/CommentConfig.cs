/*
 * Groups comment records from JSON by their group number. Load builds one list per group in file
 * order, and FindConfigBygroup hands back that list. Unlike the id-indexed tables, many records
 * share one key.
 */
namespace Config
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Simplified;
	public class CommentConfig: ConfigBase
	{
        private static CommentConfig s_instance;
        public class Record
        {
			public int id;
			public int group;
			public int head;
			public string name;
			public int type;
			public string content;
			public int icon;
        }
        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();
		public static int Count { get { return s_instance.sequence.Count; } }
		public static List<Record> Records { get { return s_instance.sequence; } }
        private static Dictionary<int, List<Record>> groupDict = new Dictionary<int, List<Record>>();
		/// <summary>
		/// A known group returns the stored list itself, so adding to or removing from it changes
		/// what later calls see. An unknown group gets a fresh empty list, never null.
		/// </summary>
		public static List<Record> FindConfigBygroup(int group)
		{
			try
			{
				return groupDict[group];
			}
			catch
			{
				return new List<Record>();
			}
		}
        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<CommentConfig>(data);
            for (var index = 0; index < s_instance.sequence.Count; index++) {
            
				var item = s_instance.sequence[index];
	            
                if (!groupDict.ContainsKey(item.group)) {
                    groupDict.Add(item.group, new List<Record>());
                }
                groupDict[item.group].Add(item);
            }
        }
	}
}
