/*
 * Shows a window for timed tasks. On open it asks the server whether a task is running. The reply
 * either shows a chooser (group3), with duration toggles and star-level task toggles, or a
 * countdown (group5) for the running task. Picking one star task and one duration enables the
 * start button, which checks the player's vit against the duration's cost and sends an initiate
 * request. Server replies arrive through event subscriptions that OnOpen adds and OnClose removes.
 * After the countdown ends, clicking the timer box sends a claim request, and its reply replaces
 * the countdown with a list of received rewards (group6). Each nested MonoBehaviour binds its
 * children in Awake, fills from config records in SetData and clears in OnReset; reward entries
 * come from the shared object pool and go back to it.
 */
using System.Collections.Generic;
using GameFramework;
using UnityEngine;
using UnityEngine.UI;
using GarviRio;
using System;
using DG.Tweening;
using Config;
using DalveTec.Conditions;
using DalveTec.Language;
using DalveTec.Data;
using DalveTec.Task;
using Util;
using DalveTec.Schedule;
using DalveTec.UI.Common.Public;

namespace DalveTec.UI
{
    public class UIHangUp : UGuiForm
    {
        /// <summary>
        /// One duration choice. It shows its length in minutes or hours and its vit cost, sits
        /// behind a lock image when its unlock condition is not met, and raises
        /// OnToggleClickCallback with its record when switched on.
        /// </summary>
        public class TimeItem : MonoBehaviour
        {
            [UIChild("this")]
            public Toggle m_toggle;
            [UIChild("txt_min")]
            public Text m_txtMin;
            [UIChild("txt_time")]
            public Text m_txtTime;
            [UIChild("txt_add_hp")]
            public Text m_txtVit;
            [UIChild("img_time_lock", false)]
            public Image m_imgLock;

            /// <summary>
            /// Set by SetData and cleared by OnReset; while it is null, switching the toggle on
            /// reports nothing to the window.
            /// </summary>
            private TimeConfig.Record m_timeConfig;
            /// <summary>
            /// Unlock hint text, built only in SetData's locked branch and shown as a tip when the
            /// lock image is clicked.
            /// </summary>
            private string m_message;

            public event Action<TimeConfig.Record> OnToggleClickCallback;

            void Awake()
            {
                this.BindUIChildren();
                // The lock image must accept raycasts or its click listener never fires, and that
                // click is the only way a locked item explains its condition.
                m_imgLock.raycastTarget = true;
                m_imgLock.AddClickListener(() => { GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, m_message); });
                // onValueChanged fires for both on and off; OnToggleCallBack passes on only the
                // switch-on case.
                m_toggle.onValueChanged.AddListener(OnToggleCallBack);
            }

            private void OnToggleCallBack(bool isSelect)
            {
                // Switching off, or a switch-on after OnReset cleared the record, sends nothing,
                // so the window's chosen duration changes only when a filled item is selected.
                if (isSelect && m_timeConfig != null)
                {
                    OnToggleClickCallback?.Invoke(m_timeConfig);
                }
            }


            /// <summary>
            /// 更新任务时间
            /// </summary>
            /// <param name="timeConfig"></param>
            internal void SetData(TimeConfig.Record timeConfig)
            {
                // A null record leaves the item showing whatever it showed before.
                if (timeConfig == null)
                {
                    return;
                }

                this.m_timeConfig = timeConfig;

                // Config time is in minutes. At 60 or more it is shown in whole hours by integer
                // division, so 90 shows "1" with the hour label and 45 shows "45" with the minute
                // label.
                int num = m_timeConfig.time;
                string min = LanguageManager.GetLanguage("time_task_min");

                if (num >= 60)
                {
                    num = m_timeConfig.time / 60;
                    min = LanguageManager.GetLanguage("time_task_hour");
                }

                m_txtMin.text = min;
                // The unit label is already chosen from the real time at this point, so only the
                // number is replaced for record id 0.
                if (m_timeConfig.id == 0)
                {
                    //为测试用
                    num = 5;
                }
                // Concatenating with an empty string turns the int into its text.
                m_txtTime.text = string.Concat(num, string.Empty);
                m_txtVit.text = string.Concat(m_timeConfig.vit_cost, string.Empty);

                // The single unlock condition is wrapped in a one-element list because
                // IsConditionFinish takes a list.
                ConditionInfo info = new ConditionInfo(m_timeConfig.unlock.type, m_timeConfig.unlock.param1, m_timeConfig.unlock.param2);
                if (GameEntry.Condition.IsConditionFinish(new List<ConditionInfo>() { info }))
                {
                    // The toggle component and interactable are both restored, because the locked
                    // branch disables the component and OnReset clears interactable.
                    m_toggle.enabled = true;
                    m_imgLock.SetActive(false);
                    m_toggle.interactable = true;
                }
                else
                {
                    // Disabling the Toggle component, not just interactable, stops it from
                    // responding; the visible lock image then receives the clicks instead.
                    m_toggle.enabled = false;
                    m_imgLock.SetActive(true);
                    // The condition type selects a language key, which is formatted with param1 to
                    // produce the hint.
                    ConditionListConfig.Record conditionListConfig = ConditionListConfig.FindConfigBytype((ConditionListConfig_Type)timeConfig.unlock.type);
                    m_message = LanguageManager.GetLanguage(conditionListConfig.name, true, timeConfig.unlock.param1, string.Empty);
                }
            }

            /// <summary>
            /// Clearing the record first means the switch-off below cannot report a selection;
            /// OnClose re-enables the toggle component afterwards.
            /// </summary>
            internal void OnReset()
            {
                m_timeConfig = null;
                m_toggle.isOn = false;
                m_toggle.interactable = false;
            }
        }

        /// <summary>
        /// Preview of a star task's rewards. It lists the visible item rewards from the task's
        /// reward collection, unlocked ones first and locked ones last, in a five-column grid whose
        /// scroll content is sized to the rows, and it plays a pop-up animation when shown.
        /// </summary>
        public class RewardPanel : MonoBehaviour
        {
            [UIChild("goods1", 0, false, typeof(RewardItem))]
            public RewardItem m_prefabRewardItem;
            [UIChild("goods")]
            public GridLayoutGroup m_gridLayoutGroup;
            [UIChild("Content")]
            public RectTransform m_content;
            [UIChild("img_cover")]
            public Image m_mask;
            [UIChild("rewardbox1")]
            public Transform m_rewardBox1;
            [UIChild("this")]
            public Animation m_animation;

            /// <summary>
            /// Pooled items currently in the grid. CreateItem only appends, so OnClear must release
            /// them before a refill.
            /// </summary>
            private List<RewardItem> m_rewards = new List<RewardItem>();
            private string m_animationClip = "UIHangUpClickReward";

            void Awake()
            {
                this.BindUIChildren();
                // A Mask with its graphic hidden is added at runtime to img_cover, so rewardbox1,
                // moved under it, is clipped to the cover's bounds.
                m_mask.gameObject.AddComponent<Mask>().showMaskGraphic = false;
                m_rewardBox1.SetParent(m_mask.transform);
                // Anchors and pivot at the top-left plus a (30, -30) offset pin the grid's first
                // cell near the top-left corner, so new rows grow downward.
                m_gridLayoutGroup.transform.RectTransform().anchorMin = Vector2.up;
                m_gridLayoutGroup.transform.RectTransform().anchorMax = Vector2.one;
                m_gridLayoutGroup.transform.RectTransform().pivot = Vector2.up;
                m_gridLayoutGroup.transform.RectTransform().anchoredPosition = new Vector2(30, -30);
            }

            /// <summary>
            /// 更新时间任务数据
            /// </summary>
            internal void SetData(TimeTaskConfig.Record record)
            {
                // Nothing is cleared here; the reward button calls OnReset when it hides the
                // panel, so repeated show and hide does not stack items.
                CreateItem(record);
                PlayAnimation(true);
            }

            private void CreateItem(TimeTaskConfig.Record record)
            {
                // Records come back in collection order; that order is kept within the unlocked
                // group and within the locked group.
                List<RewardConfig.Record> recordlIst = RewardConfig.FindConfigBycollection(record.reward);
                List<RewardConfig.Record> conditionFalseList = new List<RewardConfig.Record>();
                for (int i = 0; i < recordlIst.Count; i++)
                {
                    // Only records flagged visible and of item type are shown; everything else is
                    // skipped.
                    if (recordlIst[i].visiable && recordlIst[i].type == RewardConfig_Type.item)
                    {
                        ConditionInfo info = new ConditionInfo(recordlIst[i].unlock.type, recordlIst[i].unlock.param1, recordlIst[i].unlock.param2);
                        bool condition = (GameEntry.Condition.IsConditionFinish(new List<ConditionInfo>() { info }));
                        if (condition)
                        {
                            Create(recordlIst[i], condition);
                        }
                        else
                        {
                            conditionFalseList.Add(recordlIst[i]);
                        }
                    }
                }
                // Locked rewards are created after all unlocked ones, so they fill the last cells
                // of the grid.
                for (int i = 0; i < conditionFalseList.Count; i++)
                {
                    Create(conditionFalseList[i], false);
                }

                // Five items per row. With 7 items, ceil(1.4) gives 2 rows and a height of 2 cells
                // plus 1 spacing; the extra 30 matches the grid's 30 offset from the top. With no
                // items the row count is 0 and the height is minus one spacing.
                int row = Mathf.CeilToInt(m_rewards.Count / 5f);
                int height = (row * (int)m_gridLayoutGroup.cellSize.y + (row - 1) * (int)m_gridLayoutGroup.spacing.y); ;

                m_content.sizeDelta = new Vector2(0, height + 30);
            }

            private void Create(RewardConfig.Record record, bool isCondition)
            {
                // Pooled objects may carry an old position or scale, so both are reset after
                // reparenting.
                RewardItem rewardItem = GameEntry.GOPool.GetGameObjectByPrefab<RewardItem>(m_prefabRewardItem);
                rewardItem.transform.SetParent(m_gridLayoutGroup.transform);
                rewardItem.transform.localPosition = Vector3.zero;
                rewardItem.transform.localScale = Vector3.one;
                rewardItem.SetActive(true);
                rewardItem.SetData(record, isCondition);
                m_rewards.Add(rewardItem);
            }

            /// <summary>
            /// 文本框弹出动画
            /// </summary>
            /// <param name="isPlay"></param>
            private void PlayAnimation(bool isPlay)
            {
                // The clip's speed sign picks the direction. Playing forward from a clip already
                // at its end first rewinds to 0, and playing backward from 0 first jumps to the
                // end, so either direction has frames to play.
                if (isPlay)
                {
                    if (m_animation[m_animationClip].time == m_animation[m_animationClip].length)
                    {
                        m_animation[m_animationClip].time = 0;
                    }
                    m_animation[m_animationClip].speed = 1;
                    m_animation.Play(m_animationClip);
                }
                else
                {
                    if (m_animation[m_animationClip].time == 0)
                    {
                        m_animation[m_animationClip].time = m_animation[m_animationClip].length;
                    }
                    m_animation[m_animationClip].speed = -1;
                    m_animation.Play(m_animationClip);
                }
            }


            internal void OnReset()
            {
                OnClear();
            }

            /// <summary>
            /// Each item's state is cleared before it returns to the pool, so a reused item does
            /// not keep another reward's record or hint.
            /// </summary>
            private void OnClear()
            {
                for (int i = 0; i < m_rewards.Count; i++)
                {
                    m_rewards[i].OnReset();
                    GameEntry.GOPool.ReleaseObject(m_rewards[i].gameObject);
                }
                m_rewards.Clear();
            }

            /// <summary>
            /// Rebuilds the grid for another star task without replaying the pop-up animation.
            /// </summary>
            internal void OnRefresh(TimeTaskConfig.Record m_timeTaskConfig)
            {
                OnClear();
                CreateItem(m_timeTaskConfig);
            }
        }

        /// <summary>
        /// One reward icon in the preview. Clicking it opens the item tip when the reward is
        /// unlocked, or shows the unlock hint when it is locked.
        /// </summary>
        public class RewardItem : MonoBehaviour
        {
            [UIChild("rewardbox_white")]
            public Image m_imgBg;
            [UIChild("img_goods")]
            public Image m_imgIcon;
            [UIChild("img_goods_black")]
            public Image m_imglock;

            private ItemConfig.Record m_itemConfig;
            private string m_message;
            /// <summary>
            /// Chooses the click action: true opens the item tip, false shows m_message.
            /// </summary>
            private bool m_isCondition;

            void Awake()
            {
                this.BindUIChildren();
                m_imgBg.raycastTarget = true;
                m_imgBg.AddClickListener(() =>
                {
                    if (m_isCondition)
                    {
                        if (m_itemConfig != null)
                        {
                            // When the player owns none of this item, a placeholder with count 0
                            // is built, so the tip window always receives an ItemInfo.
                            ItemInfo itemInfo = GameEntry.Data.GetData<ItemData>().FindItemInfoById(m_itemConfig.id);
                            if (itemInfo == null)
                            {
                                itemInfo = new ItemInfo() { id = m_itemConfig.id, count = 0 };
                            }
                            GameEntry.UI.OpenUIForm<UIGoodsTips>(UIGroup.Default, false, itemInfo);
                        }
                    }
                    else
                    {
                        GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, m_message);
                    }
                });
            }

            internal void SetData(RewardConfig.Record record, bool isCondition)
            {
                // Only the item type sets the icon, the quality colour and m_itemConfig; other
                // types keep whatever the item showed before.
                switch (record.type)
                {
                    case RewardConfig_Type.item:
                        {
                            this.m_itemConfig = ItemConfig.FindConfigByid(record.parameter);
                            m_imgBg.color = m_itemConfig.GetQualityColor();
                            UIExt.ChangeToItemIcon(m_imgIcon, m_itemConfig.id);
                        }
                        break;
                    default:
                        break;
                }

                // A reward with no unlock condition is always shown unlocked, whatever isCondition
                // says.
                if (record.unlock == null)
                {
                    m_imglock.SetActive(false);
                    m_isCondition = true;
                }
                else
                {
                    // The lock overlay is the inverse of the unlock state, and the hint is built
                    // even when the reward is unlocked.
                    this.m_isCondition = isCondition;
                    m_imglock.SetActive(!m_isCondition);
                    ConditionListConfig.Record conditionListConfig = ConditionListConfig.FindConfigBytype((ConditionListConfig_Type)record.unlock.type);
                    m_message = LanguageManager.GetLanguage(conditionListConfig.name, true, record.unlock.param1, string.Empty);
                }
            }

            /// <summary>
            /// Images are left alone here; the next SetData sets the icon, colour and lock overlay
            /// again.
            /// </summary>
            internal void OnReset()
            {
                m_itemConfig = null;
                m_message = null;
                m_isCondition = false;
            }
        }

        /// <summary>
        /// One star-level task choice. It uses the same lock pattern as the duration items and also
        /// records whether its condition is met, so the window can select it automatically.
        /// </summary>
        public class StarItem : MonoBehaviour
        {
            [UIChild("this")]
            public Toggle m_toggle;
            [UIChild("img_resource")]
            public Image m_imgIcon;
            [UIChild("img_star_cock", false)]
            public Image m_imgLock;

            private TimeTaskConfig.Record m_timeTaskConfig;
            private string m_message;
            /// <summary>
            /// Set in SetData; OnSelect does nothing while it is false.
            /// </summary>
            private bool m_conditionMeet;

            public event Action<TimeTaskConfig.Record> OnToggleClickCallback;

            void Awake()
            {
                this.BindUIChildren();
                m_imgLock.raycastTarget = true;
                m_imgLock.AddClickListener(() =>
                {
                    // The hint is null when the item is unlocked or reset, and a click then shows
                    // no tip.
                    if (m_message == null)
                    {
                        return;
                    }
                    GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, m_message);
                });
                m_toggle.onValueChanged.AddListener(OnToggleCallBack);
            }

            private void OnToggleCallBack(bool isSelect)
            {
                if (isSelect && m_timeTaskConfig != null)
                {
                    OnToggleClickCallback?.Invoke(m_timeTaskConfig);
                }
            }

            /// <summary>
            /// Forces a selection report. If the toggle is already on, setting isOn to true again
            /// would not fire onValueChanged, so the event is invoked directly; otherwise setting
            /// isOn fires it. A locked item is never selected this way.
            /// </summary>
            internal void OnSelect()
            {
                if (m_conditionMeet)
                {
                    if (m_toggle.isOn)
                    {
                        m_toggle.onValueChanged.Invoke(true);
                    }
                    else
                    {
                        m_toggle.isOn = true;
                    }
                }
            }

            internal void SetData(TimeTaskConfig.Record config)
            {
                if (config == null)
                {
                    return;
                }

                this.m_timeTaskConfig = config;

                //判断是否解锁
                ConditionInfo info = new ConditionInfo(
                                m_timeTaskConfig.unlock.type,
                                m_timeTaskConfig.unlock.param1,
                                m_timeTaskConfig.unlock.param2);
                // When the condition is met, both the component and interactable are turned back
                // on, undoing a previous locked state or an OnReset.
                if (GameEntry.Condition.IsConditionFinish(new List<ConditionInfo>() { info }))
                {
                    m_conditionMeet = true;
                    m_toggle.enabled = true;
                    m_imgLock.SetActive(false);
                    m_toggle.interactable = true;
                }
                else
                {
                    // m_message is only written in this locked branch; the unlocked branch keeps
                    // the null set by OnReset, so clicking the hidden lock shows nothing.
                    m_conditionMeet = false;
                    //锁住
                    m_toggle.enabled = false;
                    m_imgLock.SetActive(true);
                    ConditionListConfig.Record conditionListConfig = ConditionListConfig.FindConfigBytype((ConditionListConfig_Type)config.unlock.type);
                    m_message = LanguageManager.GetLanguage(conditionListConfig.name, true, config.unlock.param1, string.Empty);
                }
            }

            /// <summary>
            /// Clears the record before switching off, so the switch-off reports nothing; the hint
            /// and condition flag are also cleared, so OnSelect does nothing until the next
            /// SetData.
            /// </summary>
            internal void OnReset()
            {
                m_timeTaskConfig = null;
                m_toggle.isOn = false;
                m_toggle.interactable = false;
                m_message = null;
                m_conditionMeet = false;
            }
        }

        /// <summary>
        /// Countdown for a running task. It works out the local end time, updates a fill bar and a
        /// timer text on each scheduler tick, stops once the end time has passed, and then lets a
        /// click on the timer box claim the rewards.
        /// </summary>
        public class ClockInfo : MonoBehaviour
        {
            [UIChild("img_black")]
            public Image m_imgBg;
            [UIChild("img_time_box")]
            public Image m_imgBg1;
            [UIChild("img_time_blue")]
            public Image m_imgBar;
            [UIChild("txt_countdown_time")]
            public Text m_txtTimer;
            [UIChild("img_resource")]
            public Image m_imgIcon;
            [UIChild("img_star_one")]
            public Image m_imgStar1;
            [UIChild("img_star_two")]
            public Image m_imgStar2;
            [UIChild("img_star_three")]
            public Image m_imgStar3;
            [UIChild("img_star_four")]
            public Image m_imgStar4;
            [UIChild("img_star_five")]
            public Image m_imgStar5;

            private TimeTaskConfig.Record m_timeTaskConfig;
            private TimeConfig.Record m_timeConfig;
            /// <summary>
            /// Total duration in seconds, used as the denominator of the fill bar.
            /// </summary>
            private float m_allNum;
            /// <summary>
            /// Scheduler handle. It is null when no timer is running, and SetData starts one only
            /// then, so repeated SetData calls do not stack timers.
            /// </summary>
            private Scheduler m_timer;
            /// <summary>
            /// Set by UpdateTime once the remaining time is negative; the claim click does nothing
            /// until it is true.
            /// </summary>
            private bool m_isFinish;
            public event Action<List<RewardInfo>> OnGetRewardInfoCallback;

            private DateTime m_curTaskTime = new DateTime();
            private UserData m_userData;

            void Awake()
            {
                this.BindUIChildren();
                // Both background images need raycasts for their click listeners to fire.
                m_imgBg.raycastTarget = true;
                m_imgBg1.raycastTarget = true;
                m_imgBg.AddClickListener(OnBgClickCallback);
                m_imgBg1.AddClickListener(OnBg1ClickCallback);
                m_txtTimer.text = "00:00";
            }

            /// <summary>
            /// 更新挂机数据
            /// </summary>
            /// <param name="taskId"></param>
            /// <param name="timeId"></param>
            /// <param name="endTime"></param>
            internal void SetData(int taskId, int timeId, long endTime)
            {
                // The text and finished flag are reset before the first tick, so a reused clock
                // does not start out claimable.
                m_txtTimer.text = "00:00";
                m_isFinish = false;
                m_userData = GameEntry.Data.GetData<UserData>();
                this.m_timeTaskConfig = TimeTaskConfig.FindConfigByid(taskId);
                this.m_timeConfig = TimeConfig.FindConfigByid(timeId);
                // The server timestamp becomes local time. For a non-zero timeId the duration's
                // minutes are then added, so a 30-minute duration moves the end 1800 seconds
                // later; timeId 0 uses endTime as given.
                this.m_curTaskTime = UserData.ConvertTimeStampToLocalTime(endTime);
                if (timeId != 0)
                {
                    //为了测试1
                    m_curTaskTime = m_curTaskTime.AddSeconds(m_timeConfig.time * 60);
                }

                // Exactly one star image is shown for taskId 1 to 5; any other taskId shows none.
                m_imgStar1.enabled = taskId == 1;
                m_imgStar2.enabled = taskId == 2;
                m_imgStar3.enabled = taskId == 3;
                m_imgStar4.enabled = taskId == 4;
                m_imgStar5.enabled = taskId == 5;

                // Minutes to seconds: 30 gives 1800.
                m_allNum = m_timeConfig.time * 60;
                m_imgBar.fillAmount = 0;
                if (m_timer == null)
                {
                    // UpdateTime is the scheduled callback; the handle is kept so OnReset and the
                    // finish check can stop it.
                    m_timer = GameEntry.Schedule.StartNew(1, UpdateTime);
                }
            }

            private void UpdateTime(bool isFirst)
            {
                // Remaining time is measured against the user data's server time for the current
                // zone, not the device clock.
                TimeSpan timeSpan = m_curTaskTime - m_userData.CurrentZoneServerTime;
                m_isFinish = timeSpan.Ticks < 0;
                // Uses the hour, minute and second parts, without days. With 1800 seconds in total
                // and 900 left, the fill is 1 - 900/1800 = 0.5; Unity clamps fillAmount to 0..1,
                // so the negative parts after the end leave the bar full.
                int curTime = timeSpan.Hours * 3600 + timeSpan.Minutes * 60 + timeSpan.Seconds;
                this.m_imgBar.fillAmount = (1 - curTime / m_allNum);
                // Hours appear only from one hour up: 1h05m09s shows "01:05:09" and 5m09s shows
                // "05:09"; a finished task shows "00:00".
                this.m_txtTimer.text = m_isFinish ? "00:00" : (timeSpan.TotalHours >= 1 ? ((int)timeSpan.TotalHours).ToString("00") + ":" : string.Empty) + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
                // The timer stops on the first negative tick, while m_isFinish stays true so the
                // timer box can claim.
                if (m_isFinish)
                {
                    if (m_timer != null)
                    {
                        GameEntry.Schedule.Stop(m_timer);
                    }
                    m_timer = null;
                }
            }

            /// <summary>
            /// Stops the scheduler so no tick runs after the window closes or the rewards are
            /// claimed, and drops the handle so the next SetData starts a new one.
            /// </summary>
            internal void OnReset()
            {
                m_timeTaskConfig = null;
                m_timeConfig = null;
                m_allNum = 0;
                if (m_timer != null)
                {
                    GameEntry.Schedule.Stop(m_timer);
                }
                m_timer = null;
                m_isFinish = false;
            }

            private void OnBgClickCallback()
            {
                // Clicking the dark background closes the whole window, not only the countdown.
                GameEntry.UI.GetUIForm<UIHangUp>().Close();
            }

            private void OnBg1ClickCallback()
            {
                // The claim is sent only after the countdown has ended; the window's
                // OnGetTaskRewardsCallback handles the reply.
                if (m_isFinish)
                {
                    GameEntry.Net.Send<ConfirmReceiveRequest>(new DalveTec.Task.ConfirmReceiveRequest());
                }
            }
        }


        /// <summary>
        /// List of rewards received after a claim, each with its count, laid out in the same
        /// top-anchored five-column grid as the preview; clicking the background closes the window.
        /// </summary>
        public class GetRewardPanel : MonoBehaviour
        {
            [UIChild("rewardgoods1", 0, false, typeof(GetRewardItem))]
            public GetRewardItem m_prefabGetRewardItem;
            [UIChild("img_black")]
            public Image m_imgBg;
            [UIChild("Content")]
            public RectTransform m_content;
            [UIChild("rewardgoods")]
            public GridLayoutGroup m_gridLayoutGroup;
            [UIChild("txt_reaard")]
            public Text m_title;

            private List<GetRewardItem> m_rewards = new List<GetRewardItem>();

            void Awake()
            {
                this.BindUIChildren();
                m_imgBg.raycastTarget = true;
                m_gridLayoutGroup.transform.RectTransform().anchorMin = Vector2.up;
                m_gridLayoutGroup.transform.RectTransform().anchorMax = Vector2.one;
                m_gridLayoutGroup.transform.RectTransform().pivot = Vector2.up;
                m_gridLayoutGroup.transform.RectTransform().anchoredPosition = new Vector2(30, -30);
                m_imgBg.AddClickListener(OnBgClickCallback);
            }

            internal void SetData(List<RewardInfo> list)
            {
                // The title is set to this literal on every fill.
                m_title.text = "Items";
                for (int i = 0; i < list.Count; i++)
                {
                    // Null entries are skipped, so the row count below comes from the non-null
                    // rewards only.
                    if (list[i] == null)
                    {
                        continue;
                    }
                    GetRewardItem rewardItem = GameEntry.GOPool.GetGameObjectByPrefab<GetRewardItem>(m_prefabGetRewardItem);
                    rewardItem.transform.SetParent(m_gridLayoutGroup.transform);
                    rewardItem.transform.localScale = Vector3.one;
                    rewardItem.transform.localPosition = Vector3.zero;
                    rewardItem.SetActive(true);
                    rewardItem.SetData(list[i]);
                    m_rewards.Add(rewardItem);
                }

                // Same sizing as the preview: 6 rewards give 2 rows, so the height is 2 cells plus
                // 1 spacing, plus 30 padding.
                int row = Mathf.CeilToInt(m_rewards.Count / 5f);
                int height = (row * (int)m_gridLayoutGroup.cellSize.y + (row - 1) * (int)m_gridLayoutGroup.spacing.y); ;

                m_content.sizeDelta = new Vector2(0, height + 30);
            }

            /// <summary>
            /// Returns every entry to the pool and hides the panel, so the next claim starts from
            /// an empty grid.
            /// </summary>
            internal void OnReset()
            {
                for (int i = 0; i < m_rewards.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_rewards[i].gameObject);
                }
                m_rewards.Clear();
                this.gameObject.SetActive(false);
            }

            private void OnBgClickCallback()
            {
                GameEntry.UI.GetUIForm<UIHangUp>().Close();
            }
        }

        /// <summary>
        /// One received reward. Type 1 is treated as an item id for the icon and quality colour;
        /// the count is written for every type.
        /// </summary>
        public class GetRewardItem : MonoBehaviour
        {
            [UIChild("rewardbox_white")]
            public Image m_imgBg;
            [UIChild("img_goods")]
            public Image m_imgIcon;
            [UIChild("txt_number")]
            public Text m_txtNum;

            void Awake()
            {
                this.BindUIChildren();
            }

            internal void SetData(RewardInfo record)
            {
                // Any other type keeps the background colour and icon from the entry's previous
                // use in the pool.
                switch (record.type)
                {
                    case 1:
                        {
                            ItemConfig.Record itemConfig = ItemConfig.FindConfigByid(record.id);
                            m_imgBg.color = itemConfig.GetQualityColor();
                            UIExt.ChangeToItemIcon(m_imgIcon, itemConfig.id);
                        }
                        break;
                    default:
                        break;
                }
                m_txtNum.text = string.Concat(record.count, string.Empty);
            }
        }

        [UIChild("group3")]
        public Transform m_group3;

        [UIChild("img_black")]
        public Image m_imgBg;

        [UIChild("img_gray_box")]
        public Image m_imgBg1;

        [UIChild("img_blue_box")]
        public Image m_imgBg2;

        [UIChild("time")]
        public Transform m_timeTransform;

        [UIChild("time1", typeof(TimeItem))]
        public TimeItem m_timeItem1;

        [UIChild("time2", typeof(TimeItem))]
        public TimeItem m_timeItem2;

        [UIChild("time3", typeof(TimeItem))]
        public TimeItem m_timeItem3;

        [UIChild("time4", typeof(TimeItem))]
        public TimeItem m_timeItem4;

        [UIChild("time5", typeof(TimeItem))]
        public TimeItem m_timeItem5;

        [UIChild("time6", typeof(TimeItem))]
        public TimeItem m_timeItem6;

        [UIChild("star")]
        public Transform m_starTransform;

        [UIChild("star1", typeof(StarItem))]
        public StarItem m_starItem1;

        [UIChild("star2", typeof(StarItem))]
        public StarItem m_starItem2;

        [UIChild("star3", typeof(StarItem))]
        public StarItem m_starItem3;

        [UIChild("star4", typeof(StarItem))]
        public StarItem m_starItem4;

        [UIChild("star5", typeof(StarItem))]
        public StarItem m_starItem5;

        [UIChild("reward")]
        public Button m_btnReward; //预览

        [UIChild("rewardbox", typeof(RewardPanel))]
        public RewardPanel m_rewardPanel;

        [UIChild("btn_start")]
        public Button m_btnStart;

        [UIChild("btn_hp")]
        public Button m_btnHp;

        [UIChild("txt_hp")]
        public Text m_txtVit;

        [UIChild("rewardbox", false)]
        public Transform m_rewardbox;  //预览框

        [UIChild("group5", typeof(ClockInfo))]
        public ClockInfo m_group5; //倒计时

        [UIChild("group6", typeof(GetRewardPanel))]
        public GetRewardPanel m_group6; //获得界面

        /// <summary>
        /// Built in OnInit in slot order, so slot i is filled from TimeTaskConfig id i + 1.
        /// </summary>
        public StarItem[] m_starItems;

        /// <summary>
        /// Built in OnInit in slot order; SetData decides which TimeConfig id goes into each slot.
        /// </summary>
        public TimeItem[] m_timeItems;

        /// <summary>
        /// Duration chosen by the last switched-on duration toggle; the start button needs it and
        /// the selected task, and OnClose clears it.
        /// </summary>
        private TimeConfig.Record m_timeConfig;

        /// <summary>
        /// Star task chosen by the last switched-on star toggle; it feeds both the start request
        /// and the reward preview.
        /// </summary>
        private TimeTaskConfig.Record m_timeTaskConfig;

        private GuideData m_guideData;

        /// <summary>
        /// Tracks whether the reward preview is shown, so the reward button alternates between
        /// showing and hiding it.
        /// </summary>
        private bool m_isOpenReward;


        /// <summary>
        /// One-time wiring: click targets, button listeners, event hookups and the fixed slot
        /// arrays. OnOpen and OnClose then handle each opening of the window.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_imgBg1.raycastTarget = true;
            m_imgBg2.raycastTarget = true;
            m_imgBg.raycastTarget = true;
            m_imgBg.AddClickListener(OnBgClickCallback);

            // The buy-vit button is hidden from the start; its handler only logs.
            m_btnHp.SetActive(false);
            m_btnReward.onClick.AddListener(OnRewardBtnClickCallBack);
            m_btnStart.onClick.AddListener(OnStartClickCallback);
            m_btnHp.onClick.AddListener(OnBuyHpCallback);

            m_group5.OnGetRewardInfoCallback += OnGetRewardInfoCallback;

            m_starItems = new StarItem[] { m_starItem1, m_starItem2, m_starItem3, m_starItem4, m_starItem5 };
            m_timeItems = new TimeItem[] { m_timeItem1, m_timeItem2, m_timeItem3, m_timeItem4, m_timeItem5, m_timeItem6 };

            // Every star item and duration item reports its selection into this window, which
            // keeps the latest choice of each kind.
            for (int i = 0; i < m_starItems.Length; i++)
            {
                m_starItems[i].OnToggleClickCallback += OnTimeTaskToggleClickCallback;
            }

            for (int i = 0; i < m_timeItems.Length; i++)
            {
                m_timeItems[i].OnToggleClickCallback += OnTimeToggleClickCallback;
            }

            // Sets the base form's NeedDiamondParam to the Vit entry shown to the left.
            NeedDiamondParam = new UIDiamondParam()
            {
                m_ViewDirection = UIDiamondDirection.Left,
                m_ViewItemList = new List<UIDiamondItem>() { UIDiamondItem.Vit }
            };

        }

        /// <summary>
        /// Server replies are subscribed here and unsubscribed in OnClose, so a closed window does
        /// not react to them.
        /// </summary>
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            GameEntry.Event.Subscribe(CommonEventArgs<InitiatingTimedTaskResponse>.EventId, OnTimeTaskCallback);
            GameEntry.Event.Subscribe(CommonEventArgs<QueryTimedTaskResponse>.EventId, OnQueryTaskCallback);
            GameEntry.Event.Subscribe(CommonEventArgs<ConfirmReceiveResponse>.EventId, OnGetTaskRewardsCallback);
            this.m_guideData = GameEntry.Data.GetData<GuideData>();
            m_txtVit.text = string.Empty;
            // All three groups stay hidden until the query reply decides between the chooser and
            // the countdown.
            m_group3.SetActive(false);
            m_group5.SetActive(false);
            m_group6.SetActive(false);
            // The reply arrives in OnQueryTaskCallback.
            GameEntry.Net.Send<QueryTimedTaskRequest>(new DalveTec.Task.QueryTimedTaskRequest());
        }

        protected internal override void OnResume()
        {
            base.OnResume();
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        /// <summary>
        /// Mirrors OnOpen's subscriptions and clears every selection. Toggle components are
        /// re-enabled because locked items disabled them, so the next opening starts with enabled
        /// toggles until SetData locks them again.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(CommonEventArgs<InitiatingTimedTaskResponse>.EventId, OnTimeTaskCallback);
            GameEntry.Event.Unsubscribe(CommonEventArgs<QueryTimedTaskResponse>.EventId, OnQueryTaskCallback);
            GameEntry.Event.Unsubscribe(CommonEventArgs<ConfirmReceiveResponse>.EventId, OnGetTaskRewardsCallback);
            for (int i = 0; i < m_starItems.Length; i++)
            {
                m_starItems[i].OnReset();
                m_starItems[i].m_toggle.enabled = true;
            }
            for (int i = 0; i < m_timeItems.Length; i++)
            {
                m_timeItems[i].OnReset();
                m_timeItems[i].m_toggle.enabled = true;
            }
            this.m_isOpenReward = false;
            this.m_timeConfig = null;
            this.m_timeTaskConfig = null;
            m_rewardPanel.OnReset();
            m_rewardPanel.SetActive(false);
            this.m_group5.OnReset();
            this.m_group6.OnReset();
        }

        private void OnBuyHpCallback()
        {
            Debug.Log("购买体力");
        }

        private void OnTimeTaskCallback(object sender, GameFramework.Event.GameEventArgs e)
        {
            CommonEventArgs<InitiatingTimedTaskResponse> args = e as CommonEventArgs<InitiatingTimedTaskResponse>;
            // Both the framework error number and the payload's own error are checked; either one
            // aborts with a log entry and leaves the window open.
            if (args.data.err != null || args.errno != 0)
            {
                Debug.LogWarning("task/initiatingTimedTask错误码:" + args.data.err?.errno + "错误信息：" + args.data.err?.msg + "框架错误码:" + args.errno);
                return;
            }

            //timeId == 0，则为清空临时任务
            if (args.data.request.timeId == 0)
            {
                GameEntry.Net.Send<QueryTimedTaskRequest>(new QueryTimedTaskRequest());
            }
            Close();
        }

        private void OnQueryTaskCallback(object sender, GameFramework.Event.GameEventArgs e)
        {
            CommonEventArgs<QueryTimedTaskResponse> args = e as CommonEventArgs<QueryTimedTaskResponse>;
            if (args.data.err != null || args.errno != 0)
            {
                Debug.LogWarning("task/initiatingTimedTask错误码:" + args.data.err?.errno + "错误信息：" + args.data.err?.msg + "框架错误码:" + args.errno);
                return;
            }
            // A taskId of 0 from the server means no task is running, so the chooser is filled;
            // otherwise the countdown is started from the returned ids and end time.
            if (args.data.taskId == 0)
            {
                //空闲状态
                m_group3.SetActive(true);
                SetData();
            }
            else
            {
                m_group5.SetActive(true);
                m_group5.SetData(args.data.taskId, args.data.timeId, args.data.endTime);
            }
        }

        private void OnGetTaskRewardsCallback(object sender, GameFramework.Event.GameEventArgs e)
        {
            CommonEventArgs<ConfirmReceiveResponse> args = e as CommonEventArgs<ConfirmReceiveResponse>;
            if (args.data.err != null || args.errno != 0)
            {
                Debug.LogWarning("Task/confirmReceive错误码:" + args.data.err?.errno + "错误信息：" + args.data.err?.msg + "框架错误码:" + args.errno);
                return;
            }
            // On a successful claim the countdown's timer is stopped and hidden, and the received
            // rewards replace it.
            m_group5.OnReset();
            m_group5.SetActive(false);
            m_group6.SetActive(true);
            m_group6.SetData(args.data.rewardList);
        }

        /// <summary>
        /// Fills the chooser. The start button stays disabled until both a duration and a star task
        /// have been selected.
        /// </summary>
        private void SetData()
        {
            m_btnStart.interactable = false;

            // The guide id comes from CommonConfig id 1. If the player has no record of that
            // guide, slot 0 uses TimeConfig id 0 and the other slots use ids 2 to 6, skipping id
            // 1.
            CommonConfig.Record conmmConfig = CommonConfig.FindConfigByid(1);
            if (!m_guideData.FindGuideInfoIsExistById(conmmConfig.guide_id))
            {
                //解锁
                TimeConfig.Record record = TimeConfig.FindConfigByid(0);
                m_timeItems[0].SetData(record);

                for (int i = 1; i < m_timeItems.Length; i++)
                {
                    TimeConfig.Record timeConfig = TimeConfig.FindConfigByid(i + 1);
                    m_timeItems[i].SetData(timeConfig);
                }
            }
            else
            {
                // Otherwise slot i uses id i + 1, so the fourth slot gets id 4.
                for (int i = 0; i < m_timeItems.Length; i++)
                {
                    TimeConfig.Record timeConfig = TimeConfig.FindConfigByid(i + 1);
                    m_timeItems[i].SetData(timeConfig);
                }
            }

            for (int i = 0; i < m_starItems.Length; i++)
            {
                TimeTaskConfig.Record timeTaskConfig = TimeTaskConfig.FindConfigByid(i + 1);
                m_starItems[i].SetData(timeTaskConfig);
            }
            // The first star is selected automatically when it is unlocked. That sets
            // m_timeTaskConfig without a click, so the preview works at once.
            m_starItems[0].OnSelect();
        }

        /// <summary>
        /// Does nothing until a star task is chosen. Hiding resets the preview so its pooled items
        /// are released; showing fills it from the current task.
        /// </summary>
        private void OnRewardBtnClickCallBack()
        {
            if (m_timeTaskConfig == null)
            {
                return;
            }
            if (this.m_isOpenReward)
            {
                m_rewardPanel.OnReset();
                m_rewardPanel.SetActive(false);
                this.m_isOpenReward = false;
            }
            else
            {
                m_rewardPanel.SetActive(true);
                m_rewardPanel.SetData(m_timeTaskConfig);
                this.m_isOpenReward = true;
            }
        }

        private void OnStartClickCallback()
        {
            Debug.Log("发起挂机");
            // Depends on both selections being set, which is what makes the start button
            // interactable. When the current vit is below the duration's cost, a confirm dialog
            // opens and no request is sent.
            if (GameEntry.Data.GetData<UserData>().CurrentVit < m_timeConfig.vit_cost)
            {
                GameEntry.UI.OpenUIForm<UIDialogOkCancle>(UIGroup.Popup, false, new UIDialogOkCancle.DialogData("200003")
                {
                    onOK = () =>
                    {
                        Debug.Log("购买体力");
                    }
                });
                return;
            }
            // The request carries the two record ids; the reply arrives in OnTimeTaskCallback.
            InitiatingTimedTaskRequest req = new DalveTec.Task.InitiatingTimedTaskRequest();
            req.taskId = m_timeTaskConfig.id;
            req.timeId = m_timeConfig.id;
            Debug.Log("发起挂机timetaskId" + m_timeTaskConfig.id + "timeId" + m_timeConfig.id);
            GameEntry.Net.Send<InitiatingTimedTaskRequest>(req);
        }

        /// <summary>
        /// Shows the received rewards list for a list passed to it through the countdown's event.
        /// </summary>
        private void OnGetRewardInfoCallback(List<RewardInfo> list)
        {
            this.m_group6.SetActive(true);
            this.m_group6.SetData(list);
        }

        private void OnBgClickCallback()
        {
            Close();
        }

        /// <summary>
        /// A null record is ignored. Otherwise it becomes the chosen duration, and the start button
        /// is enabled if a star task is already chosen.
        /// </summary>
        private void OnTimeToggleClickCallback(TimeConfig.Record config)
        {
            if (config == null)
            {
                return;
            }

            this.m_timeConfig = config;

            Debug.Log("点击");

            if (m_timeConfig != null && m_timeTaskConfig != null)
            {
                m_btnStart.interactable = true;
            }
        }

        /// <summary>
        /// A new star task refreshes the preview if it is visible, so the preview always matches
        /// the chosen task.
        /// </summary>
        private void OnTimeTaskToggleClickCallback(TimeTaskConfig.Record config)
        {
            Debug.Log("点击");
            if (config == null)
            {
                return;
            }
            this.m_timeTaskConfig = config;

            if (m_rewardPanel.isActiveAndEnabled)
            {
                m_rewardPanel.OnRefresh(m_timeTaskConfig);
            }

            if (m_timeConfig != null && m_timeTaskConfig != null)
            { 
                m_btnStart.interactable = true;
            }
        }
    }

}
