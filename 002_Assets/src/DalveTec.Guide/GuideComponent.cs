/*
 * Runs tutorial guides from GuideConfig records through the condition system. Init subscribes to
 * two events, skips guides stored as done in GuideData, and registers trigger conditions for each
 * remaining record whose eventid is 1. When the conditions finish, OnConditionFinishCallBack finds
 * the record's UI form by type name and fires a trigger event with the form, or queues the record
 * if that form isn't open. A register-step event registers the next step's conditions, and a
 * stage-finish event re-registers one queued record. Clean unsubscribes and resets state so Init
 * can run again.
 */
using GameFramework.Event;

using GarviRio;
using System;
using System.Collections.Generic;
using UnityEngine;
using DalveTec.Conditions;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.UI;
using Config;

namespace DalveTec.Guide
{
    /// <summary>
    /// 游戏中整体引导的组件
    /// </summary>
    public class GuideComponent : UnityGameFramework.Runtime.GameFrameworkComponent
    {
        private GuideData m_guideProfile;
        public bool m_isHideGuide = false;
        /// <summary>
        /// Guards Init against subscribing and registering twice; Clean resets it.
        /// </summary>
        private bool m_isInit = false;

        /// <summary>
        /// 保存触发引导的队列
        /// </summary>
        private Queue<GuideConfig.Record> m_queue = new Queue<GuideConfig.Record>();

        /// <summary>
        /// 初始化引导
        /// </summary>
        public void Init()
        {
            if (m_isInit)
                return;

            GameEntry.Event.Subscribe(RegisterGuideStepEventArgs.EventID, OnRegisterGuideStepCallBack);

            GameEntry.Event.Subscribe(CurrentGuideStageFinishEventArgs.EventID, OnCurStageFinishCallBack);

            //把本地已经完成的引导信息取出
            m_guideProfile = GameEntry.Data.GetData<GuideData>();
           
            //把引导配置全部储存
            List<GuideConfig.Record> guideConfigsInfo = GuideConfig.Records;

            //加载引导当前进度（每次加载引导只加载第一步，结合事件绑定回调）
            for (int i = 0; i < guideConfigsInfo.Count; i++)
            {
                //已完成的引导跳过
                if (m_guideProfile.FindGuideInfoIsExistById(guideConfigsInfo[i].id))
                {
                    // The check uses the record id alone, so once a guide id is stored, every step
                    // record with that id is skipped.
                    Debug.Log($"已完成的引导: `{"id:" + guideConfigsInfo[i].id + "步骤id" + guideConfigsInfo[i].eventid}`".RichColor("white"));
                    continue;
                }

                //只注册第一步
                if (guideConfigsInfo[i].eventid == 1)
                {
                    // One ConditionInfo is built per entry of trigger_condition, keeping their
                    // order.
                    List<ConditionInfo> conditions = new List<ConditionInfo>();

                    for (int j = 0; j < guideConfigsInfo[i].trigger_condition.Count; j++)
                    {
                        ConditionInfo newCondition = new ConditionInfo(guideConfigsInfo[i].trigger_condition[j].type, guideConfigsInfo[i].trigger_condition[j].param1, guideConfigsInfo[i].trigger_condition[j].param2);
                        conditions.Add(newCondition);
                    }

                    // The record is copied to a local because the delegate runs later, and by then
                    // the loop index i would have moved to the end of the list.
                    GuideConfig.Record curGuide = guideConfigsInfo[i];

                    Debug.Log($"<color=\"green\">注册引导: `{"id:" + curGuide.id + "步骤id" + curGuide.eventid}`</color>");

                    GameEntry.Condition.RegisterEvent(conditions, delegate ()
                    {
                        //添加等待触发引导队列（等待显示）
                        OnConditionFinishCallBack(curGuide);
                    }, curGuide, false);   
                }
            }

            // Set only after all first steps are registered.
            m_isInit = true;
        }

        /// <summary>
        /// Unsubscribes the same handlers Init subscribed, so a later Init does not attach them
        /// twice.
        /// </summary>
        internal void Clean()
        {
            m_guideProfile = null;
            m_isInit = false;
            m_queue.Clear();
            GameEntry.Event.Unsubscribe(RegisterGuideStepEventArgs.EventID, OnRegisterGuideStepCallBack);
            GameEntry.Event.Unsubscribe(CurrentGuideStageFinishEventArgs.EventID, OnCurStageFinishCallBack);
        }

        /// <summary>
        /// The form type is found by name in the DalveTec.UI namespace, so a uiForm value of X
        /// resolves to DalveTec.UI.X. An unknown name logs an error and drops the record.
        /// </summary>
        private void OnConditionFinishCallBack(GuideConfig.Record record)
        {      
            //发送GuideTriggerEventArgs消息
            System.Type type = Type.GetType("DalveTec.UI."+record.uiForm);
            if (type == null)
            {
               
                    Debug.LogError($"引导界面找不到{record.uiForm}");
                

                return;
            }
            // The UIExt lookup maps the type name to a prefab path and returns null when that form
            // is not open.
            UGuiForm uiForm = GameEntry.UI.GetUIForm(type);
            if (uiForm == null)
            {
                Debug.Log($",界面{type.FullName}==null,先存储到队列中: `{"id:" + record.id + "步骤id" + record.eventid}`".RichColor("blue"));
                //添加等待触发引导队列（等待显示）
                m_queue.Enqueue(record);
                return;
            }
            GuideConfigInfo guideInfo = new GuideConfigInfo(uiForm, record);
            //触发可以显示引导，指示，提醒界面
            GameEntry.Event.Fire(GuideTriggerEventArgs.EventID, new GuideTriggerEventArgs(guideInfo));
        }

        /// <summary>
        /// Lets other code queue a record for replay on the next stage-finish event; null is
        /// ignored.
        /// </summary>
        public void AddTriggerGuided(GuideConfig.Record record)
        {
            if (record != null)
            {
                m_queue.Enqueue(record);
            }
        }

        /// <summary>
        /// 引导完成后，请求注册下一步引导回调
        /// </summary>
        private void OnRegisterGuideStepCallBack(object sender, GameEventArgs e)
        {
            RegisterGuideStepEventArgs args = e as RegisterGuideStepEventArgs;
            GuideConfig.Record nextConfig = args.NextGuide;

            // A null NextGuide ends the chain, and nothing is registered.
            if (nextConfig == null) { return; }

            List<ConditionInfo> conditions = new List<ConditionInfo>();

            for (int j = 0; j < nextConfig.trigger_condition.Count; j++)
            {
                ConditionInfo newCondition = new ConditionInfo(nextConfig.trigger_condition[j].type, nextConfig.trigger_condition[j].param1, nextConfig.trigger_condition[j].param2);
                conditions.Add(newCondition);
            }

            Debug.Log($"注册引导: `{"id:" + nextConfig.id + "步骤id" + nextConfig.eventid}`".RichColor("green"));

            GameEntry.Condition.RegisterEvent(conditions, delegate()
            {
                //添加等待触发引导队列（等待显示）
                OnConditionFinishCallBack(nextConfig);

            }, nextConfig, true);
        }

        /// <summary>
        /// Each stage-finish event takes out one queued record in FIFO order; the rest wait for
        /// later events.
        /// </summary>
        private void OnCurStageFinishCallBack(object sender, GameEventArgs e)
        {
            if (m_queue.Count > 0)
            {
                GuideConfig.Record config = m_queue.Dequeue();

                List<ConditionInfo> conditions = new List<ConditionInfo>();

                for (int j = 0; j < config.trigger_condition.Count; j++)
                {
                    ConditionInfo newCondition = new ConditionInfo(config.trigger_condition[j].type, config.trigger_condition[j].param1, config.trigger_condition[j].param2);
                    conditions.Add(newCondition);
                }

                Debug.Log($"<color=\"green\">注册引导: `{"id:" + config.id + "步骤id" + config.eventid}`</color>");

                GameEntry.Condition.RegisterEvent(conditions, delegate ()
                {
                    //添加等待触发引导队列（等待显示）
                    OnConditionFinishCallBack(config);
                }, config, true);
            }
        }        
    }

    /// <summary>
    /// Event payload pairing the open form with the guide record that targets it.
    /// </summary>
    public class GuideConfigInfo
    {
        public GuideConfigInfo(UGuiForm form, GuideConfig.Record record)
        {
            Form = form;
            GuideRecord = record;
        }

        public UGuiForm Form { get; private set; } = null;
        public GuideConfig.Record GuideRecord { get; private set; } = null;
    }
}
