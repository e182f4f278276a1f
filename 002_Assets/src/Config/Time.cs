/*
 * Parses the time table from JSON into one static instance and indexes its records by id; each
 * record carries a time, a vit cost and an unlock condition. Load must run before the lookup,
 * Count or Records. TimeConfig_time is a plain holder with no logic here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Config
{
    public class TimeConfig : ConfigBase
    {
        private static TimeConfig s_instance;

        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        public class Record
        {
            public int id;
            public int time;
            public int vit_cost;
            public TimeConfig_Condition unlock;
        }

        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
        public static int Count { get { return s_instance.sequence.Count; } }
        public static List<Record> Records { get { return s_instance.sequence; } }

        public static Record FindConfigByid(int id)
        {
            try
            {
                // An unknown id throws KeyNotFoundException inside the try and comes back as null.
                return idDict[id];
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<TimeConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                // Records that repeat an id leave only the last one in the index.
                idDict[record.id] = record;

            }
        }
    }

    /// <summary>
    /// Unlock condition of a time record: a type and two parameters, read as given.
    /// </summary>
    public class TimeConfig_Condition : SubConfigBase
    {
        public int type;
        public string param1;
        public int param2;
    }

    public class TimeConfig_time : SubConfigBase
    {
        public int time;
        public int vit;
        public int type;
        public string param1;
        public int param2;
    }
}
