/*
 * Parses a JSON object whose sequence array becomes a list of records, keeps it in a static
 * instance, and indexes each record by its type in a static dictionary. Load must run before Count
 * or Records, because both read the instance, which stays null until then.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Config
{
	public class FunctionUnlockConfig : ConfigBase
	{
		static FunctionUnlockConfig s_instance;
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

		public static Record FindConfigBytype(FunctionUnlockConfig_Type type)
		{
			try
			{
				// A missing type makes the indexer throw, and the catch turns that into null.
				return typeDict[type];
			}
			catch 
			{
				return null;
			}
		}

		public static void Load(string data)
		{
            s_instance = JsonConvert.DeserializeObject<FunctionUnlockConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; i++)
			{
				var record = s_instance.sequence[i];
				typeDict[record.type] = record;
			}
		}

		static Dictionary<FunctionUnlockConfig_Type, Record> typeDict = new Dictionary<FunctionUnlockConfig_Type, Record>();
		public class Record
		{
			public FunctionUnlockConfig_Type type;
			public FunctionUnlockConfig_Condition unlock;
		}
	}
}
