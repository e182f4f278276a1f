/*
 * Loads personal experience rows from JSON and indexes them by id. Each row holds one stats block
 * per named role, and a record method picks the block for a numeric role id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Config
{
	public class PersonalExpConfig : ConfigBase
	{
		static PersonalExpConfig s_instance;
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
				// Unknown ids come back as null through the catch.
				return idDict[id];
			}
			catch 
			{
				return null;
			}
		}

		public static void Load(string data)
		{
            s_instance = JsonConvert.DeserializeObject<PersonalExpConfig>(data);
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
			public PersonalExpConfig_NPC Ben;
			public PersonalExpConfig_NPC Charlie;
			public PersonalExpConfig_NPC Noah;
			public PersonalExpConfig_NPC Adam;

            /// <summary>
            /// Role ids 1 to 4 select Ben, Charlie, Noah and Adam in that order, so 3 returns Noah.
            /// Any other id gives null, and a role whose field was absent from the JSON also gives
            /// null.
            /// </summary>
            public PersonalExpConfig_NPC GetPersonalExpNpcInfoByRoleId(int roleId)
            {
	            PersonalExpConfig_NPC npc;
	            switch (roleId)
	            {
		            case 1:
			            npc = Ben;
			            break;
		            case 2:
			            npc = Charlie;
			            break;
		            case 3:
			            npc = Noah;
			            break;
		            case 4:
			            npc = Adam;
			            break;
		            default:
			            npc = null;
			            break;
	            }

	            return npc;
            }
		}
	}
}
