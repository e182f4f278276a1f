/*
 * Loads condition-list records from JSON and indexes them by their type value instead of an
 * integer id. FindConfigBytype maps a ConditionListConfig_Type to the record holding its name and
 * show_num.
 */
namespace Config
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Simplified;
	public class ConditionListConfig: ConfigBase
	{
        private static ConditionListConfig s_instance;
        public class Record
        {
			public ConditionListConfig_Type type;
			public string name;
			public int show_num;
        }
        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();
		public static int Count { get { return s_instance.sequence.Count; } }
		public static List<Record> Records { get { return s_instance.sequence; } }
        private static Dictionary<ConditionListConfig_Type, Record> typeDict = new Dictionary<ConditionListConfig_Type, Record>();
		/// <summary>
		/// Returns null when no record has that type, because the thrown lookup error is caught.
		/// </summary>
		public static Record FindConfigBytype(ConditionListConfig_Type type)
		{
			try
			{
				return typeDict[type];
			}
			catch
			{
				return null;
			}
		}
        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<ConditionListConfig>(data);
            for (var index = 0; index < s_instance.sequence.Count; index++) {
            
				var item = s_instance.sequence[index];
	            
	            // If a type repeats, only the last record is kept.
	            typeDict[item.type] = item;
            }
        }
	}
}
