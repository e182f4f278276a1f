// Stand-in for the Unity player's launch scene: the GameEntry object with the framework's and the
// game's components, the UI groups and the procedures, as the scene's inspector would set them.
using System;
using System.IO;
using GarviRio;
using DalveTec.Audio;
using DalveTec.Buy;
using DalveTec.Character;
using DalveTec.Conditions;
using DalveTec.CustomData;
using DalveTec.Data;
using DalveTec.Function;
using DalveTec.GOPool;
using DalveTec.Guide;
using DalveTec.InputVfx;
using DalveTec.Procedures;
using DalveTec.Schedule;
using DalveTec.Social;
using DalveTec.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGameFramework.Runtime;

namespace UnityPlayer
{
    public static class Launcher
    {
        /// <summary>The repo folder that holds Assets/, found upwards from the program.</summary>
        public static string FindDataRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Data", "Configs")))
                {
                    return dir.FullName;
                }
            }
            return Directory.GetCurrentDirectory();
        }

        public static GameObject Launch(string serverUrl, string dataRoot)
        {
            // Both flags are read-only in Unity, but this stub's Debug and Application let them be
            // set. Here the game is made to run as a development player build rather than in the
            // editor.
            Debug.isDebugBuild = true;
            Application.isEditor = false;
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("SZSDK", typeof(SZSDKInit));

            var root = new GameObject("GameEntry");
            root.AddComponent<BaseComponent>();
            root.AddComponent<EventComponent>();
            var resource = root.AddComponent<ResourceComponent>();
            resource.RootPath = dataRoot;
            resource.GameServerUrl = serverUrl;
            resource.ChangeName = "local";
            var ui = root.AddComponent<UIComponent>();
            foreach (UIGroup group in Enum.GetValues(typeof(UIGroup)))
            {
                ui.AddUIGroup(group);
            }
            root.AddComponent<SoundComponent>();
            root.AddComponent<NetworkComponent>();
            root.AddComponent<DataComponent>();
            root.AddComponent<CustomDataComponent>();
            root.AddComponent<ConditionComponent>();
            root.AddComponent<GuideComponent>();
            root.AddComponent<FunctionComponent>();
            root.AddComponent<BuyComponent>();
            root.AddComponent<GOPoolComponent>();
            root.AddComponent<CharacterComponent>();
            root.AddComponent<InputVfxComponent>();
            root.AddComponent<ScheduleComponent>();
            root.AddComponent<AudioComponent>();
            root.AddComponent<SocialComponent>();
            var procedure = root.AddComponent<ProcedureComponent>();
            procedure.AvailableProcedureTypeNames = new[]
            {
                typeof(ProcedureLaunch).FullName, typeof(ProcedureStart).FullName, typeof(ProcedurePreload).FullName,
                typeof(ProcedureForeword).FullName, typeof(ProcedureMain).FullName
            };
            procedure.EntranceProcedureTypeName = typeof(ProcedureLaunch).FullName;
            root.AddComponent<GameEntry>();
            return root;
        }
    }
}
