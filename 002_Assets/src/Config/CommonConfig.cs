/*
 * Describes game settings loaded from JSON. Each record bundles starting level, cards, items and
 * dungeons, recovery times, speed values, role setups, colour strings and timed stamina entries.
 * The small nested types here hold the compound entries. Load stores the table in a static
 * instance and indexes records by id, so a settings record is read through FindConfigByid.
 */
namespace Config
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Simplified;
	/// <summary>
	/// Json.NET matches these field names to JSON keys. If a field is renamed, it is left at its
	/// default on load and no error is raised.
	/// </summary>
	public class CommonConfig_Item: SubConfigBase
	{
		public int itemID;
		public int num;
	}
	public class CommonConfig_Regular: SubConfigBase
	{
		public int start;
		public int end;
		public int vit;
		public int icon;
	}
	public class CommonConfig_Role: SubConfigBase
	{
		public int roleID;
		public int favor;
	}
	public class CommonConfig_dungeon: SubConfigBase
	{
		public int num;
		public int limit_num;
	}
	public class CommonConfig: ConfigBase
	{
        private static CommonConfig s_instance;
        public class Record
        {
			public int id;
			public string init_language;
			public int init_lv;
			public List<int> init_cards;
			public List<CommonConfig_Item> init_items;
			public List<int> init_live_id;
			public List<int> init_dungeon_id;
			public int vit_recover_time;
			public int dungeon_recover_time;
			public CommonConfig_dungeon init_dungeon;
			public int one_star_require;
			public int two_star_require;
			public float init_time;
			public int speed_a;
			public int speed_b;
			public int speed_c;
			public List<int> social;
			public List<float> exp_factor;
			public List<CommonConfig_Role> role_init;
			/// <summary>
			/// The strings are stored as given, and nothing here parses them as colours.
			/// </summary>
			public List<string> quality_color;
			public int decompose;
			public int init_favorlv;
			public int init_personallv;
			public List<int> common_use;
			public List<int> allitem;
			public int bgm_main;
			public int number_time;
			public int reset_time;
			public List<CommonConfig_Regular> regular_vit;
			public int guide_id;
        }
        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();
		public static int Count { get { return s_instance.sequence.Count; } }
		public static List<Record> Records { get { return s_instance.sequence; } }
        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
		/// <summary>
		/// Returns null for an id that Load never saw.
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
            s_instance = JsonConvert.DeserializeObject<CommonConfig>(data);
            for (var index = 0; index < s_instance.sequence.Count; index++) {
            
				var item = s_instance.sequence[index];
	            
	            idDict[item.id] = item;
            }
        }
	}
}
