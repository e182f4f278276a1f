/*
 * Runs the home screen form. It hooks three buttons to open other forms and sets which top-bar
 * items show. Each time it opens or resumes, it shows or hides those buttons by unlock state and
 * refreshes their red dots. On resume it also asks the server about timed tasks, and the reply
 * handler passes any nonzero task on as a reward event. The two event subscriptions made on open
 * are removed on close.
 */
using System;
using System.Collections.Generic;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.CustomData;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Task;

namespace DalveTec.UI
{
    public class UIHome:UGuiForm
    {
        [UIChild("btn_diary")]
        private Button m_btnDiary;

        [UIChild("btn_bios")]
        private Button m_btnBios;

        [UIChild("btn_event")]
        private Button m_btnEvent;

        /// <summary>
        /// All three dots share one child name with different second arguments; index 2 is bound to
        /// the diary button's dot.
        /// </summary>
        [UIChild("img_red_dot", 2)]
        private Image m_btnDiaryDot;
        
        [UIChild("img_red_dot", 0)]
        private Image m_btnBiosDot;
        
        [UIChild("img_red_dot", 1)]
        private Image m_btnEventDot;

        /// <summary>
        /// Cached in OnOpen and read by RefreshRedDot, which therefore depends on OnOpen having run
        /// first.
        /// </summary>
        private LevelData m_levelData;
        
        public UIHome()
        {
        
        }

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);

            m_btnEvent.AddClickListener(() =>
            {
                UIExt.OpenUIForm<UIChapter1>(GameEntry.UI,UIGroup.Default,false);
            });
            
            m_btnBios.onClick.AddListener(() =>
            {
                UIExt.OpenUIForm<UIHangUp>(GameEntry.UI,UIGroup.Default,false);
            });
            
            m_btnDiary.AddClickListener(() =>
            {
                UIExt.OpenUIForm<UIlottery>(GameEntry.UI,UIGroup.Default,false,false);
            });

            // Set once at init: the top bar opens downward and lists Vit then Diamond.
            NeedDiamondParam = new UIDiamondParam()
            {
                m_ViewDirection = UIDiamondDirection.Down,
                m_ViewItemList = new List<UIDiamondItem>()
                {
                    UIDiamondItem.Vit,
                    UIDiamondItem.Diamond
                }
            };
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // Both subscriptions are undone in OnClose, so these handlers only fire while the form
            // is open.
            GameEntry.Event.Subscribe(CommonEventArgs<QueryTimedTaskResponse>.EventId, OnFindTimeTask);
            GameEntry.Event.Subscribe(HomeRefreshRedPointEventArgs.EventId,OnRefreshPoint);
            m_levelData = GameEntry.Data.GetData<LevelData>();
            // OnResume repeats these three checks, so an unlock gained while another form covered
            // this one shows up on return.
            m_btnEvent.SetActive(GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(Config.FunctionUnlockConfig_Type.open_review_story));
            m_btnDiary.SetActive(GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(Config.FunctionUnlockConfig_Type.draw_card));
            m_btnBios.SetActive(GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(Config.FunctionUnlockConfig_Type.open_time_task));
            // If the event button was just hidden, isActiveAndEnabled is false and its dot is left
            // as it was.
            if (m_btnEvent.isActiveAndEnabled)
            {
                m_btnEventDot.enabled =  m_levelData.IsExistNoMeetThreeStar();
            }
        }

        private void OnFindTimeTask(object sender, GameEventArgs e)
        {
            CommonEventArgs<QueryTimedTaskResponse> ne = e as CommonEventArgs<QueryTimedTaskResponse>;
            
            // Aborts if the reply carries an error object or the framework reports a nonzero error
            // number; both are logged.
            if (ne.data.err != null || ne.errno != 0)
            {
                Debug.LogWarning("task/initiatingTimedTask错误码:" + ne.data.err?.errno + "错误信息：" +  ne.data.err?.msg + "框架错误码:" + ne.errno);
                return;
            }

            //taskId为0代表无需处理
            if (ne.data.taskId == 0)
            {
                return;
            }

            // Passes the task and time ids from the reply to listeners of the reward event.
            GameEntry.Event.Fire(ObtainTimeTaskRewadsEventArgs.EventId, new ObtainTimeTaskRewadsEventArgs(ne.data.taskId, ne.data.timeId));
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            
            GameEntry.Event.Fire(UIHomeRefreshEventArgs.EventId, new UIHomeRefreshEventArgs());
            m_btnEvent.SetActive(GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(Config.FunctionUnlockConfig_Type.open_review_story));
            m_btnDiary.SetActive(GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(Config.FunctionUnlockConfig_Type.draw_card));
            m_btnBios.SetActive(GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(Config.FunctionUnlockConfig_Type.open_time_task));
            RefreshRedDot();
            // The reply is handled by OnFindTimeTask, which is only subscribed between OnOpen and
            // OnClose.
            GameEntry.Net.Send(new QueryTimedTaskRequest());
        }

        private void RefreshRedDot()
        {
            UserData userData = GameEntry.Data.GetData<UserData>();
            Config.MemoryConfig.Record freeDrawCardConfig = Config.MemoryConfig.FindConfigByid(1);
            // The next free draw is the last free draw time plus free_time minutes. With free_time
            // 10 and a last draw at 12:00, the target is 12:10. The dot shows only once server
            // time passes 12:10, when the span turns negative; at exactly 12:10 the span is zero
            // and the dot stays hidden.
            DateTime updateTime = UserData.ConvertTimeStampToLocalTime(userData.lastTimeFreeDrawCard);
            updateTime = updateTime.AddSeconds(freeDrawCardConfig.free_time * 60);
            TimeSpan span = updateTime - userData.CurrentZoneServerTime;
            m_btnDiaryDot.enabled = span.Ticks < 0;
            // The bios dot is always hidden here, whatever the task state.
            m_btnBiosDot.enabled = false;
            if (m_btnEvent.isActiveAndEnabled)
            {
                m_btnEventDot.enabled =  m_levelData.IsExistNoMeetThreeStar();
            }
        }
        
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(HomeRefreshRedPointEventArgs.EventId,OnRefreshPoint);
            GameEntry.Event.Unsubscribe(CommonEventArgs<QueryTimedTaskResponse>.EventId, OnFindTimeTask);
        }

        private void OnRefreshPoint(object sender, GameEventArgs e)
        {
            // Another part of the game fires this event to make the home screen recompute all
            // three dots while it is open.
            RefreshRedDot();
        }
    }
}
