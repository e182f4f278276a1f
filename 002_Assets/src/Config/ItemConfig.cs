/*
 * Loads the item table from JSON into a static instance, indexes the records by id, and gives each
 * record a colour for its quality grade. Load must run before Count, Records or FindConfigByid
 * return data, while the colour method needs only the record itself.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Config
{
	public class ItemConfig : ConfigBase
	{
		static ItemConfig s_instance;
		[JsonProperty("sequence")]
		List<Record> sequence = new List<Record>();
		public static int Count
		{
			get
			{
				return s_instance.sequence.Count;
			}
		}

		public static List<Record> Records
		{
			get
			{
				return s_instance.sequence;
			}
		}

		public static Record FindConfigByid(int id)
		{
			try
			{
				// Unknown ids throw KeyNotFoundException, which is caught here to return null.
				return idDict[id];
			}
			catch 
			{
				return null;
			}
		}

		public static void Load(string data)
		{
            s_instance = JsonConvert.DeserializeObject<ItemConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; i++)
			{
				var record = s_instance.sequence[i];
				idDict[record.id] = record;
			}
		}

		static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
        public class Record
        {
			public int id;
			public string name;
			public string desc;
			public int icon;
			public List<ItemConfig_Effect> use_effect;
			public int path;
			public ItemConfig_Type type;
			public List<int> drop_way;
			public int quality;

            /// <summary>
            /// Maps quality 1 to 5 to an opaque colour by dividing 0-255 channel values by 255;
            /// quality 2 gives about (0.573, 0.886, 0.643). Any other quality, such as 0, keeps the
            /// white set on the first line, the same result as quality 1.
            /// </summary>
            public UnityEngine.Color GetQualityColor()
            {
                Color color = UnityEngine.Color.white;
                switch (quality)
                {
                    case 1:
                        color = new Color(1f, 1f, 1f, 1f);
                        break;
                    case 2:
                        color = new Color(146f / 255f, 226f / 255f, 164f / 255f, 1f);
                        break;
                    case 3:
                        color = new Color(146f / 255f, 208f / 255f, 226f / 255f, 1f);
                        break;
                    case 4:
                        color = new Color(201f / 255f, 146f / 255f, 226f / 255f, 1f);
                        break;
                    case 5:
                        color = new Color(226f / 255f, 193f / 255f, 146f / 255f, 1f);
                        break;
                    default: break;
                }

                return color;
            }
        }

    }
}
