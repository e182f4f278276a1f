/*
 * Base for custom data objects: each subclass must reset itself in ClearData and can be written to
 * JSON.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace DalveTec.CustomData
{
    public abstract class BaseCustomData
    {
        public abstract void ClearData();

        public string Serialize()
        {
            // SerializeObject(this) uses the runtime type, so subclass members are written too.
            return JsonConvert.SerializeObject(this);
        }
    }
}
