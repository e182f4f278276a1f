/*
 * Loads level records from JSON and indexes them by id and by unlock value. Init then groups them
 * into chapter and dungeon lists and links each level to the one its unlock field names. Call
 * Load, then Init, before the chapter, dungeon, next or previous lookups, which read what Init
 * builds.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Config
{
	public class LevelConfig : ConfigBase
	{
		static LevelConfig s_instance;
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
				return idDict[id];
			}
			catch 
			{
				return null;
			}
		}

		public static Record FindConfigByunlock(int unlock)
		{
			try
			{
				// Unlock values are keyed like ids. When two levels share one, Load keeps the
				// last, and a missing value yields null.
				return unlockDict[unlock];
			}
			catch 
			{
				return null;
			}
		}

		public static void Load(string data)
		{
            s_instance = JsonConvert.DeserializeObject<LevelConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; i++)
			{
				var record = s_instance.sequence[i];
				idDict[record.id] = record;
				unlockDict[record.unlock] = record;
			}
		}

static Dictionary<int, List<Record>> s_chapterLevels;
static Dictionary<int, List<Record>> s_dungeonLevels;
/// <summary>
/// Type 0 goes to the chapter lists and every other type to the dungeon lists, keyed by the chapter
/// field and kept in Records order. Both dictionaries are created anew, so a repeat call rebuilds
/// the lists rather than appending to them.
/// </summary>
public static void Init()
{
    s_chapterLevels = new Dictionary<int, List<Record>>();
    s_dungeonLevels = new Dictionary<int, List<Record>>();
    for (int i = 0; i < Records.Count; ++i)
    {
        var rec = Records[i];
        var levelDic = rec.type == 0 ? s_chapterLevels : s_dungeonLevels;
        if (!levelDic.TryGetValue(rec.chapter, out var levelList))
        {
            levelList = new List<Record>();
            levelDic.Add(rec.chapter, levelList);
        }
        levelList.Add(rec);
        // Example: level 101 with unlock 102 gets next = 102, and 102 gets previous = 101. An
        // unlock that matches no id leaves next null. If two levels unlock the same id, the later
        // one in Records becomes its previous.
        rec.next = FindConfigByid(rec.unlock);
        if (rec.next != null)
        {
            rec.next.previous = rec;
        }
    }
}

public static Record FindPreviousLevel(int currLevelID)
{
    var rec = FindConfigByid(currLevelID);
    return rec == null ? null : rec.previous;
}
        
public static Record FindNextLevel(int currLevelID)
{
    var rec = FindConfigByid(currLevelID);
    return rec == null ? null : rec.next;
}

public static Record FindChapterFirstLevel(int chapterID)
{
    // First means first in Records order within the chapter, not lowest id; dungeon levels are
    // never searched here.
    if (s_chapterLevels.TryGetValue(chapterID, out var list) && list.Count > 0 )
        return list[0];
    return null;
}
public static Record FindChapterLastLevel(int chapterID)
{
    if (s_chapterLevels.TryGetValue(chapterID, out var list) && list.Count > 0 )
        return list[list.Count-1];
    return null;
}
public static List<Record> GetChapterLevels(int chapterID)
{
    // TryGetValue leaves list null for an unknown chapter, so callers get null, not an empty list.
    s_chapterLevels.TryGetValue(chapterID, out var list);
    return list;
}

        public static List<Record> GetDungeonLevels(int dungeonID)
        {
            s_dungeonLevels.TryGetValue(dungeonID, out var list);
            return list;
        }

		static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
		static Dictionary<int, Record> unlockDict = new Dictionary<int, Record>();
		public class Record
		{
			public int id;
			public string name;
			public string live_name;
			public string desc;
			public int viewer;
			public bool is_live;
			public int dialog;
			public int finish_dialog;
			public int vit_cost;
			public int dungeon_cost;
			public int dungeon_icon;
			public int restart_cost;
			public int reward;
			public List<int> star_reward;
			public int clear_reward;
			public int card_exp;
			public int unlock;
			public int rush;
			public int chapter;
			public bool is_end;
			public bool is_elite;
			public int comment;
			public LevelConfig_Favorite favorite;
			public float skill_factor;
			public float charm_factor;
			public float humor_factor;
			public float creative_factor;
			public int level_location;
			public List<LevelConfig_Location> role_location;
			public int type;
			public int subscribers;
            
            public Record next;
            public Record previous;

		}
	}
}
