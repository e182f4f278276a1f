/*
 * Loads memory records from JSON into a static instance and indexes them by id. Each record holds
 * lists of role settings, pool weights, shields and initial sites, parsed as nested objects.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Config
{
	public class MemoryConfig : ConfigBase
	{
		static MemoryConfig s_instance;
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
				// Unknown ids throw inside the indexer and are returned as null.
				return idDict[id];
			}
			catch 
			{
				return null;
			}
		}

		public static void Load(string data)
		{
            s_instance = JsonConvert.DeserializeObject<MemoryConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; i++)
			{
				var record = s_instance.sequence[i];
				// Later records with the same id replace earlier ones in the index, though both
				// stay in Records.
				idDict[record.id] = record;
			}
		}

		static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
		public class Record
		{
			public int id;
			public List<MemoryConfig_Setting> role_setting;
			public List<MemoryConfig_Weight> pool_weight;
			public int free_time;
			public List<int> price;
			public int add_probability;
			public int add_max;
			public List<MemoryConfig_Shield> shield;
			public int itemid;
			public int first_card;
			public List<MemoryConfig_Site> init_site;
		}
	}
}
