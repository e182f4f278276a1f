/*
 * Loads localized strings from JSON, each record carrying zh and en text, and indexes them by
 * string id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Config
{
	public class LanguageConfig : ConfigBase
	{
		static LanguageConfig s_instance;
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

		public static Record FindConfigByid(string id)
		{
			try
			{
				// A missing id throws KeyNotFoundException and a null id throws
				// ArgumentNullException; both are caught and give null.
				return idDict[id];
			}
			catch 
			{
				return null;
			}
		}

		public static void Load(string data)
		{
            s_instance = JsonConvert.DeserializeObject<LanguageConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; i++)
			{
				var record = s_instance.sequence[i];
				// A record with a null id makes this assignment throw, which stops Load.
				idDict[record.id] = record;
			}
		}

		static Dictionary<string, Record> idDict = new Dictionary<string, Record>();
		public class Record
		{
			public string id;
			public string zh;
			public string en;
		}
	}
}
