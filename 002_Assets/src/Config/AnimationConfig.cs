/*
 * Deserializes a JSON document whose "sequence" array holds animation records into a static
 * singleton, then indexes each record by id so other code can look one up once Load has run.
 */
namespace Config
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Simplified;
	public class AnimationConfig_Scale: SubConfigBase
	{
		public float x;
		public float y;
		public float z;
	}
	public class AnimationConfig: ConfigBase
	{
        private static AnimationConfig s_instance;
        public class Record
        {
			public int id;
			public string resource_start;
			public string resource_loop;
			public string resource_disappear;
			public bool follow;
			public int bind_point;
			public AnimationConfig_Scale scale;
        }
        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();
		public static int Count { get { return s_instance.sequence.Count; } }
		public static List<Record> Records { get { return s_instance.sequence; } }
        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
		/// <summary>
		/// Returns null for an id that Load never saw, because the dictionary's missing-key
		/// exception is caught here.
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
            s_instance = JsonConvert.DeserializeObject<AnimationConfig>(data);
            for (var index = 0; index < s_instance.sequence.Count; index++) {
            
				var item = s_instance.sequence[index];
	            
	            // A later record with the same id replaces an earlier one. Entries from a previous
	            // Load stay unless they are overwritten.
	            idDict[item.id] = item;
            }
        }
	}
}
