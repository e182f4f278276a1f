/*
 * Loads first-name entries from JSON into a static instance and indexes them by integer id for
 * lookup.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Config
{
	public class NameConfig : ConfigBase
	{
		static NameConfig s_instance;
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
				// Returns null through the catch when the id is absent.
				return idDict[id];
			}
			catch 
			{
				return null;
			}
		}

		public static void Load(string data)
		{
            s_instance = JsonConvert.DeserializeObject<NameConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; i++)
			{
				var record = s_instance.sequence[i];
				// Load never clears this static index, so a second Load keeps ids that the new
				// data lacks.
				idDict[record.id] = record;
			}
		}

		static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
		public class Record
		{
			public int id;
			public string first_name;
		}
	}
}
