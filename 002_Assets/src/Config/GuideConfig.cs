/*
 * Loads guide steps from JSON and indexes them first by id, then by eventid, in a nested static
 * dictionary, so one id can hold several event entries. Load fills the index,
 * FindConfigByideventid reads it, and Count and Records read the parsed list; all of them need
 * Load first.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Config
{
	public class GuideConfig : ConfigBase
	{
		static GuideConfig s_instance;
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

		public static Record FindConfigByideventid(int id, int eventid)
		{
			try
			{
				// Either a missing id or a missing eventid throws KeyNotFoundException, which
				// becomes null.
				return ideventidDict[id][eventid];
			}
			catch 
			{
				return null;
			}
		}

		public static void Load(string data)
		{
            s_instance = JsonConvert.DeserializeObject<GuideConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; i++)
			{
				var record = s_instance.sequence[i];
				// The inner dictionary is made on the first record of each id; records (1, 10) and
				// (1, 20) then share it.
				if (!ideventidDict.TryGetValue(record.id, out var dict))
				{
					dict = new Dictionary<int, Record>();
					ideventidDict.Add(record.id, dict);
				}
				ideventidDict[record.id][record.eventid] = record;
			}
		}

		static Dictionary<int, Dictionary<int, Record>> ideventidDict = new Dictionary<int, Dictionary<int, Record>>();
		public class Record
		{
			public int id;
			public int eventid;
			public int nextId;
			public bool click_type;
			public List<GuideConfig_Condition> trigger_condition;
			public string uiForm;
			public GuideConfig_Text highlight_Node;
			public string event_Element;
			public GuideConfig_Trigger trigger_Mode;
			public List<GuideConfig_Condition> finish_Condition;
			public int net;
			public string txt;
			public GuideConfig_coordinate coordinate;
			public GuideConfig_location location;
		}
	}
}
