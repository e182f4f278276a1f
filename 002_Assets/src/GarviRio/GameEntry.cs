/*
 * Gives the rest of the game static access to the framework components that sit on the same
 * GameObject as this MonoBehaviour. Awake fetches each one with GetComponent and stores it in a
 * static property, so the properties stay null until this Awake has run, and a component absent
 * from the object leaves its property null. Awake also resets the shared AllowSkipStory flag to
 * false. When the application leaves a pause, it fires BeginSyncTimeEventArgs through the Event
 * component stored here, so Awake must have run before then.
 */
using UnityEngine;
using UnityGameFramework.Runtime;
using DalveTec.Audio;
using DalveTec.Buy;
using DalveTec.Character;
using DalveTec.Conditions;
using DalveTec.CustomData;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Function;
using DalveTec.GOPool;
using DalveTec.Guide;
using DalveTec.InputVfx;
using DalveTec.Schedule;
using DalveTec.Social;

namespace GarviRio
{
    /// <summary>
    /// 游戏入口：挂在启动对象上，各组件都从这里取
    /// </summary>
    public class GameEntry : MonoBehaviour
    {
        /// <summary>
        /// Only Awake assigns these; a second GameEntry's Awake would replace every value with its
        /// own object's components.
        /// </summary>
        public static BaseComponent Base { get; private set; }
        public static EventComponent Event { get; private set; }
        public static ProcedureComponent Procedure { get; private set; }
        public static ResourceComponent Resource { get; private set; }
        public static UIComponent UI { get; private set; }
        public static NetworkComponent Net { get; private set; }
        public static DataComponent Data { get; private set; }
        public static CustomDataComponent CustomData { get; private set; }
        public static ConditionComponent Condition { get; private set; }
        public static GuideComponent Guide { get; private set; }
        public static FunctionComponent Function { get; private set; }
        public static BuyComponent Buy { get; private set; }
        public static GOPoolComponent GOPool { get; private set; }
        public static CharacterComponent Character { get; private set; }
        public static InputVfxComponent InputVfx { get; private set; }
        public static ScheduleComponent Schedule { get; private set; }
        public static AudioComponent Audio { get; private set; }
        public static SocialComponent Social { get; private set; }

        /// <summary>
        /// Readable and writable from any code; each GameEntry Awake sets it back to false.
        /// </summary>
        public static bool AllowSkipStory { get; set; }

        private void Awake()
        {
            Base = GetComponent<BaseComponent>();
            Event = GetComponent<EventComponent>();
            Procedure = GetComponent<ProcedureComponent>();
            Resource = GetComponent<ResourceComponent>();
            UI = GetComponent<UIComponent>();
            Net = GetComponent<NetworkComponent>();
            Data = GetComponent<DataComponent>();
            CustomData = GetComponent<CustomDataComponent>();
            Condition = GetComponent<ConditionComponent>();
            Guide = GetComponent<GuideComponent>();
            Function = GetComponent<FunctionComponent>();
            Buy = GetComponent<BuyComponent>();
            GOPool = GetComponent<GOPoolComponent>();
            Character = GetComponent<CharacterComponent>();
            InputVfx = GetComponent<InputVfxComponent>();
            Schedule = GetComponent<ScheduleComponent>();
            Audio = GetComponent<AudioComponent>();
            Social = GetComponent<SocialComponent>();
            AllowSkipStory = false;
        }

        // 回到前台时重新同步服务器时间
        private void OnApplicationPause(bool pause)
        {
            // Unity passes true when the app goes to the background and false on return; only the
            // return fires the event.
            if (!pause)
            {
                Event.Fire(BeginSyncTimeEventArgs.EventID, new BeginSyncTimeEventArgs());
            }
        }
    }
}
