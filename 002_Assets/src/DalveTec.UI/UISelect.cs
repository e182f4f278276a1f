/*
 * Shows the task name and description of a level passed in as a UILiveParam when the form opens,
 * and lets the player either back out or start. Back does not close the form directly: it fires
 * CloseLiveEventArgs, which this form also subscribes to for as long as it is open, so it closes
 * together with any other listener. Ready fires StartLiveEventArgs and closes. For the level live
 * type, Ready first requires the previous level to have been cleared.
 */
using GameFramework;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Language;
using DalveTec.UI.Common.Public;


namespace DalveTec.UI
{
    public class UISelect : UGuiForm
    {
        [UIChild("txt_taskname1")] public Text m_taskName;
        [UIChild("txt_task")] public Text m_desc;
        [UIChild("back")] public Button m_btnBack;
        [UIChild("btn_ready")] public Button m_btnReady;

        private Config.ChapterConfig.Record m_chapterConfig;
        private Config.DungeonConfig.Record m_dungeonConfig;
        private Config.LevelConfig.Record m_levelConfig;
        private UILiveParam m_param;
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_btnBack.onClick.AddListener(OnBackCallback);
            m_btnReady.onClick.AddListener(OnReadyCallback);
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
			GameEntry.Event.Subscribe(CloseLiveEventArgs.EventID, OnCloseLive);
            // userData must be a UILiveParam. The direct cast throws on any other type, and a null
            // leads to a NullReferenceException on the next line.
            m_param = (UILiveParam) userData;
            m_chapterConfig = m_param.m_levelChapterConfig;
            m_dungeonConfig = m_param.m_dungeonConfig;
            m_levelConfig = m_param.m_levelConfig;
            m_taskName.text = LanguageManager.GetLanguage(m_levelConfig.live_name);
            m_desc.text = LanguageManager.GetLanguage(m_levelConfig.desc);
			// Fired only after both texts are set, so listeners see a filled form.
			GameEntry.Event.Fire(UISelectOpenedEventArgs.EventID, new UISelectOpenedEventArgs());
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
			GameEntry.Event.Unsubscribe(CloseLiveEventArgs.EventID, OnCloseLive);
            m_dungeonConfig = null;
            m_chapterConfig = null;
            m_levelConfig = null;
        }

        private void OnCloseLive(object sender, GameFramework.Event.GameEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Closing happens through the event, so every form subscribed to CloseLiveEventArgs reacts
        /// to the same click, this one included through OnCloseLive.
        /// </summary>
        private void OnBackCallback()
        {
            GameEntry.Event.Fire(CloseLiveEventArgs.EventID, new CloseLiveEventArgs());
        }

        private void OnReadyCallback()
        {
            if (m_param.m_curLiveType == UILiveType.level)
            {
                //检查上一关是否通关
                var preLevel = GameEntry.Data.GetData<LevelData>().FindPreviousLevel(m_levelConfig.id);
                // A null previous level (no predecessor) lets the start go ahead. A historyStar of
                // 0 blocks it. The error is only logged and the method returns, so the form stays
                // open and no start event fires.
                if (preLevel != null && preLevel.historyStar == 0)
                {
                    Debug.LogError($"上一关未通关,当前关卡id:{m_levelConfig.id},上一关卡id:{Config.LevelConfig.FindPreviousLevel(m_levelConfig.id).id}, 服务器:{GameEntry.Data.GetData<UserData>().CurrentServerInfo.gameServerCode}-{GameEntry.Data.GetData<UserData>().CurrentServerInfo.gameServerName}");
                    return;
                }
            }

       
            // The start event is fired before Close so that its listeners run while this form's
            // data is still set.
            GameEntry.Event.Fire(StartLiveEventArgs.EventID, new StartLiveEventArgs());
            Close();
        }
    }
}
