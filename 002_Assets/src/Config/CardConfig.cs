/*
 * Defines the card table and the nested JSON shapes its records carry: background pair, material
 * lists, piece data, reward and social lists, and icon pair. Load deserializes everything in one
 * pass, so Json.NET builds the nested objects and lists together with each record. Each record is
 * then indexed by id for FindConfigByid.
 */
namespace Config
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Simplified;
	public class CardConfig_Background: SubConfigBase
	{
		public int bg1;
		public int bg2;
	}
	public class CardConfig_Stage: SubConfigBase
	{
		public int id;
		public int num;
		public int coinid;
		public int coinnum;
	}
	public class CardConfig_Social: SubConfigBase
	{
		public int star;
		public int id;
	}
	public class CardConfig_Reward: SubConfigBase
	{
		public int star;
		public int count;
	}
	public class CardConfig_Material: SubConfigBase
	{
		public int id;
		public int count;
	}
	public class CardConfig_Icon: SubConfigBase
	{
		public int date_icon1;
		public int date_icon2;
	}
	public class CardConfig: ConfigBase
	{
        private static CardConfig s_instance;
        public class Record
        {
			public int id;
			public string name;
			public string desc;
			public CardConfig_Background bg;
			public int rare;
			public int main;
			public int role;
			public int skill;
			public int charm;
			public int humor;
			public int creative;
			/// <summary>
			/// Each of these fields is its own list. A field missing from the JSON stays null
			/// rather than empty, so check it before iterating.
			/// </summary>
			public List<CardConfig_Material> two_star_material;
			public List<CardConfig_Material> three_star_material;
			public List<CardConfig_Material> four_star_material;
			public List<CardConfig_Material> five_star_material;
			public List<CardConfig_Material> six_star_material;
			public List<CardConfig_Material> stage_material;
			/// <summary>
			/// This is a single nested object, not a list like the material fields above.
			/// </summary>
			public CardConfig_Stage piece;
			public List<CardConfig_Reward> reward;
			public List<CardConfig_Social> social_reward;
			public List<int> topic_unlock;
			public List<int> date_pre_event_unlock;
			public CardConfig_Icon date_icon;
			public List<int> drop_way;
			public int decompose;
			public int card_dialogue;
        }
        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();
		public static int Count { get { return s_instance.sequence.Count; } }
		public static List<Record> Records { get { return s_instance.sequence; } }
        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
		/// <summary>
		/// Gives null for any id not present after Load, and callers have to handle that null.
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
            s_instance = JsonConvert.DeserializeObject<CardConfig>(data);
            for (var index = 0; index < s_instance.sequence.Count; index++) {
            
				var item = s_instance.sequence[index];
	            
	            // A later duplicate replaces an earlier one in the index, while Records still
	            // holds every entry in file order.
	            idDict[item.id] = item;
            }
        }
	}
}
