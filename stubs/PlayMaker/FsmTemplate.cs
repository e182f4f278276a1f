// Stand-in for PlayMaker's FsmTemplate: a ScriptableObject read with Newtonsoft.Json from plain JSON, in this format:
//
// {
//   "startState": "Start",                     optional; the first state when absent
//   "states": [                                in order: PlayMakerFSM.FsmStates keeps it
//     {
//       "name": "Start",
//       "description": "...",                  optional; FsmState.Description (actions may add to it in Awake)
//       "actions": [
//         { "type": "DalveTec.Story.Actions.NpcTalkAction",
//           "fields": { "dialogID": "key_1", "type": "OutOfSight", "npc": 3,
//                       "mouthAction": { "name": "mouth", "arg": "true" } } }
//       ],
//       "transitions": { "FINISHED": "Next", "SELECT_1": "Other" }   event name -> state name
//     }
//   ]
// }
//
// "type" is an FsmStateAction's full name (Namespace.Class, Namespace.Outer+Inner), looked up in every loaded assembly.
// "fields" sets the action's public fields by name: numbers, booleans and strings; an enum by name or number;
// Vector2/Vector3 as {"x":..,"y":..}; a plain class as an object of its public fields; an array as a JSON array;
// an FsmArray as a JSON array whose values become int or string after the field's [ArrayEditor] type.
// Each PlayMakerFSM gets its own actions: Reset() first, then the fields, then public fields still null are filled
// as Unity's serializer leaves them (strings "", arrays empty, FsmArray empty, plain classes new), then Awake().
using System;
using System.Collections.Generic;
using System.Reflection;
using HutongGames.PlayMaker;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class FsmTemplate : ScriptableObject
{
    private static readonly Dictionary<string, Type> s_ActionTypes = new Dictionary<string, Type>();

    [JsonProperty("startState")]
    internal string m_StartState;

    [JsonProperty("states")]
    internal List<TemplateState> m_States = new List<TemplateState>();

    internal class TemplateState
    {
        [JsonProperty("name")]
        public string Name;

        [JsonProperty("description")]
        public string Description;

        [JsonProperty("actions")]
        public List<TemplateAction> Actions = new List<TemplateAction>();

        [JsonProperty("transitions")]
        public Dictionary<string, string> Transitions = new Dictionary<string, string>();
    }

    internal class TemplateAction
    {
        [JsonProperty("type")]
        public string Type;

        [JsonProperty("fields")]
        public JObject Fields;
    }

    // Builds a fresh Fsm with its own action instances, each awoken once.
    internal Fsm CreateFsm(string ownerName)
    {
        Fsm fsm = new Fsm();
        fsm.m_OwnerName = ownerName ?? string.Empty;
        List<FsmState> states = new List<FsmState>();
        foreach (TemplateState data in m_States ?? new List<TemplateState>())
        {
            List<FsmStateAction> actions = new List<FsmStateAction>();
            foreach (TemplateAction actionData in data.Actions ?? new List<TemplateAction>())
            {
                FsmStateAction action = CreateAction(actionData, fsm);
                if (action != null)
                {
                    actions.Add(action);
                }
            }
            FsmState state = new FsmState(data.Name ?? string.Empty, data.Description ?? string.Empty, actions.ToArray(),
                data.Transitions != null ? new Dictionary<string, string>(data.Transitions) : null);
            foreach (FsmStateAction action in actions)
            {
                action.Fsm = fsm;
                action.State = state;
            }
            states.Add(state);
        }
        fsm.m_States = states.ToArray();
        fsm.StartState = !string.IsNullOrEmpty(m_StartState) ? m_StartState : states.Count > 0 ? states[0].Name : null;
        foreach (FsmState state in fsm.m_States)
        {
            foreach (FsmStateAction action in state.Actions)
            {
                fsm.Call(action, action.Awake, "Awake");
            }
        }
        return fsm;
    }

    private static FsmStateAction CreateAction(TemplateAction data, Fsm fsm)
    {
        Type type = FindActionType(data.Type);
        if (type == null)
        {
            Debug.LogError(string.Format("FsmTemplate: no FsmStateAction type '{0}'", data.Type));
            return null;
        }
        FsmStateAction action = (FsmStateAction)Activator.CreateInstance(type);
        fsm.Call(action, action.Reset, "Reset");
        if (data.Fields != null)
        {
            foreach (JProperty property in data.Fields.Properties())
            {
                FieldInfo field = type.GetField(property.Name, BindingFlags.Public | BindingFlags.Instance);
                if (field == null)
                {
                    Debug.LogWarning(string.Format("FsmTemplate: {0} has no public field '{1}'", type.FullName, property.Name));
                    continue;
                }
                try
                {
                    field.SetValue(action, ConvertValue(property.Value, field));
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("FsmTemplate: cannot set {0}.{1} from {2}: {3}", type.FullName, property.Name, property.Value, e.Message));
                }
            }
        }
        foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.GetValue(action) == null)
            {
                object value = DefaultValue(field.FieldType);
                if (value != null)
                {
                    field.SetValue(action, value);
                }
            }
        }
        return action;
    }

    private static Type FindActionType(string typeName)
    {
        Type type;
        if (string.IsNullOrEmpty(typeName))
        {
            return null;
        }
        if (s_ActionTypes.TryGetValue(typeName, out type))
        {
            return type;
        }
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            type = assembly.GetType(typeName, false);
            if (type != null && typeof(FsmStateAction).IsAssignableFrom(type) && !type.IsAbstract)
            {
                s_ActionTypes[typeName] = type;
                return type;
            }
        }
        return null;
    }

    private static object ConvertValue(JToken token, FieldInfo field)
    {
        if (token.Type == JTokenType.Null)
        {
            return null;
        }
        if (field.FieldType != typeof(FsmArray))
        {
            return token.ToObject(field.FieldType);
        }
        ArrayEditorAttribute editor = field.GetCustomAttribute<ArrayEditorAttribute>();
        JArray array = token as JArray ?? new JArray(token);
        object[] values = new object[array.Count];
        for (int i = 0; i < values.Length; i++)
        {
            JToken item = array[i];
            if (editor != null && editor.m_VariableType == VariableType.Int)
            {
                values[i] = item.ToObject<int>();
            }
            else if (editor != null && editor.m_VariableType == VariableType.String)
            {
                values[i] = item.ToObject<string>();
            }
            else
            {
                values[i] = item is JValue value ? value.Value : item.ToString();
            }
        }
        return new FsmArray(values);
    }

    private static object DefaultValue(Type type)
    {
        if (type == typeof(string))
        {
            return string.Empty;
        }
        if (type == typeof(FsmArray))
        {
            return new FsmArray(null);
        }
        if (type.IsArray)
        {
            return Array.CreateInstance(type.GetElementType(), 0);
        }
        if (type.IsClass && !type.IsAbstract && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
            && type.GetConstructor(Type.EmptyTypes) != null)
        {
            return Activator.CreateInstance(type);
        }
        return null;
    }
}
