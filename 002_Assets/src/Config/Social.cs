/*
 * Parses the social table from JSON into one static instance with two indexes: by id, and by the
 * pair of type and dialogue_id. Load fills both in one pass, so it must run before either lookup,
 * Count or Records. A missing key in either index gives null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Config
{
    public class SocialConfig : ConfigBase
    {
        private static SocialConfig s_instance;

        [JsonProperty("sequence")]
        private List<Record> sequence = new List<Record>();

        public class Record
        {
            public int id;
            public int type;
            public string name;
            public int dialogue_type;
            public int Intimacy_limit;
            public int role;
            public SocialConfig_Condition trigger_condition;
            public int dialogue_id;
        }

        private static Dictionary<int, Record> idDict = new Dictionary<int, Record>();
        /// <summary>
        /// Outer key is the record's type and inner key its dialogue_id: records (id 1, type 2,
        /// dialogue 10) and (id 4, type 2, dialogue 11) give {2: {10: 1, 11: 4}}.
        /// </summary>
        private static Dictionary<int,Dictionary< int, Record>> typedialogue_idDict=new Dictionary<int, Dictionary<int, Record>>();
        public static int Count { get { return s_instance.sequence.Count; } }
        public static List<Record> Records { get { return s_instance.sequence; } }

        public static Record FindConfigByid(int id)
        {
            try
            {
                return idDict[id];
            }
            catch (Exception)
            {
                return null;
            }
        }public static Record FindConfigBytypedialogue_id(int type,int dialogue_id)
        {
            try
            {
                // A missing type or a missing dialogue_id under it throws KeyNotFoundException,
                // and both cases return null.
                return typedialogue_idDict[type][dialogue_id];
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        public static void Load(string data)
        {
            s_instance = JsonConvert.DeserializeObject<SocialConfig>(data);
            for (int i = 0; i < s_instance.sequence.Count; ++i)
            {
                var record = s_instance.sequence[i];
                idDict[record.id] = record;
                Dictionary<int, Record> dic;
                // Creates the inner dictionary the first time a type appears, so the assignment
                // below always finds one.
                if (!typedialogue_idDict.TryGetValue(record.type,out dic))
                {
                    dic = new Dictionary<int, Record>();
                    typedialogue_idDict.Add(record.type, dic);
                }
                // A repeated type and dialogue_id pair keeps the last record read.
                typedialogue_idDict[record.type][record.dialogue_id] = record;

            }
        }
    }

    public class SocialConfig_Condition : SubConfigBase
    {
        public int type;
        public int id;
        public int num;
    }
}
