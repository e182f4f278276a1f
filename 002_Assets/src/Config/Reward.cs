/*
 * Turns the reward table JSON into one static instance and indexes its records two ways: by
 * collection, giving every record of that collection in file order, and by id. Load has to run
 * before any lookup, Count or Records, because all of them read what Load builds. A missing key
 * gives an empty list or null rather than an exception.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Config
{
    public class RewardConfig : ConfigBase
    {
        private static RewardConfig s_instance;

        /// <summary>
        /// Json.NET fills this private field because of the attribute, so the JSON root must hold
        /// the records under "sequence".
        /// </summary>
        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        public class Record
        {
            public int id;
            public int collection;
            public RewardConfig_Type type;
            public int parameter;
            public RewardConfig_Number num;
            public RewardConfig_Probability probability;
            public bool visiable;
            public RewardConfig_Condition unlock;
        }

        /// <summary>
        /// Lists keep the order of sequence: collections 3, 5, 3 on ids 1, 2, 4 give {3: [1, 4], 5:
        /// [2]}.
        /// </summary>
        private static Dictionary<int, List<Record>> collectionDict = new Dictionary<int, List<Record>>();
        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
        /// <summary>
        /// Before Load, s_instance is null, so reading Count or Records throws a
        /// NullReferenceException.
        /// </summary>
        public static int Count { get { return s_instance.sequence.Count; } }
        public static List<Record> Records { get { return s_instance.sequence; } }

        public static List<Record> FindConfigBycollection(int collection)
        {
            try
            {
                // Returns the cached list itself, so a caller that changes it also changes later
                // lookups.
                return collectionDict[collection];
            }
            catch (Exception)
            {
                // An unknown collection gets a new empty list on each call, never null.
                return new List<Record>();
            }
        }public static Record FindConfigByid(int id)
        {
            try
            {
                return idDict[id];
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<RewardConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                if (!collectionDict.ContainsKey(record.collection))
                {
                    collectionDict.Add(record.collection, new List<Record>());
                }
                collectionDict[record.collection].Add(record);
                // Indexer assignment means that when an id repeats, the last record read wins.
                idDict[record.id] = record;

            }
        }
    }

    public class RewardConfig_Condition : SubConfigBase
    {
        public int type;
        public string param1;
        public int param2;
    }

    public class RewardConfig_Number : SubConfigBase
    {
        public int min;
        public int max;
    }
}
