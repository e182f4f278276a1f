/*
 * Loads personal file records from JSON and indexes them by id. Each record has a role, a tale, an
 * unlock condition and five open place fields. A record can return a place by number and can check
 * its unlock condition through GameEntry.Condition. Load must run before Count, Records or
 * FindConfigByid.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using GarviRio;
using DalveTec.Conditions;

namespace Config
{
	public class PersonalFileConfig : ConfigBase
	{
		static PersonalFileConfig s_instance;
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
				// Missing ids are turned into null by the catch.
				return idDict[id];
			}
			catch 
			{
				return null;
			}
		}

		public static void Load(string data)
		{
            s_instance = JsonConvert.DeserializeObject<PersonalFileConfig>(data);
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
			public int role;
			public int tale;
			public PersonalFileConfig_Condition unlock_condition;
			public PersonalFileConfig_Place open_place1;
			public PersonalFileConfig_Place open_place2;
			public PersonalFileConfig_Place open_place3;
			public PersonalFileConfig_Place open_place4;
			public PersonalFileConfig_Place open_place5;

            /// <summary>
            /// Place ids 1 to 5 return open_place1 to open_place5, so 2 gives open_place2. Any
            /// other id returns null, as does a place absent from the JSON.
            /// </summary>
            public PersonalFileConfig_Place GetPlaceByPlaceId(int placeId)
            {
	            PersonalFileConfig_Place places;
	            switch (placeId)
	            {
		            case 1:
			            places = open_place1;
			            break;
		            case 2:
			            places = open_place2;
			            break;
		            case 3:
			            places = open_place3;
			            break;
		            case 4:
			            places = open_place4;
			            break;
		            case 5:
			            places = open_place5;
			            break;
		            default:
			            places = null;
			            break;
	            }

	            return places;
            }
            
            /// <summary>
            /// Wraps the single unlock condition in a one-item list because IsConditionFinish takes
            /// a list, and returns whatever that check reports. unlock_condition must be set, or
            /// reading its type throws NullReferenceException.
            /// </summary>
            public bool IsUnLock()
            {
	            List<ConditionInfo> conditionData = new List<ConditionInfo>();
	            ConditionInfo info = new ConditionInfo(unlock_condition.type,unlock_condition.param1,unlock_condition.param2);
	            ConditionListConfig.Record rec = ConditionListConfig.FindConfigBytype((ConditionListConfig_Type)info.Type);
	            conditionData.Add(info);
	            return GameEntry.Condition.IsConditionFinish(conditionData);
            }
		}
	}
}
