/*
 * Shows the daily task list. OnOpen takes TaskData, subscribes to task-state and award-reply
 * events, draws the rows and asks the server for the current status. OnClose unsubscribes and
 * returns every row to the pool. OnRefreshTaskData rebuilds the rows in DailyTaskConfig order,
 * keeping tasks that have a TaskState and pass their show condition. It reuses pooled TaskItem
 * rows and gives each new row a pooled copy of the UIPublicIconItem template. That template loads
 * asynchronously on the first refresh, and the refresh repeats once it arrives. A receive click
 * sends a request, and a successful reply queues reward notices and redraws.
 */
using System;
using System.Collections.Generic;
using Config;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Conditions;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Language;
using DalveTec.Task;
using DalveTec.UI.Common.Public;
using DalveTec.UI.Public;

namespace DalveTec.UI
{
    /// <summary>
    /// 每日任务（Assets/Prefabs/UI/UITask.prefab）
    /// 列出 TaskData 中今天的任务（DailyTaskConfig 顺序，满足 show_Condition 的）：描述、进度、奖励预览；
    /// 完成未领取的任务可点领取，发送 Task/confirmationOfTheAward，收到回复和任务状态更新后刷新
    /// </summary>
    public class UITask : UGuiForm
    {
        /// <summary>
        /// TaskState.isReceive：0 未完成，1 已完成可领取，2 已领取
        /// </summary>
        private const int TASK_FINISHED = 1;
        private const int TASK_RECEIVED = 2;
        /// <summary>
        /// The prefab is loaded once as the icon template in m_publicItem, and that template is
        /// released only in OnDestroy.
        /// </summary>
        private const string PUBLIC_ICON_ITEM = "Assets/Prefabs/UI/UIPublicIconItem.prefab";

        [UIChild("img_black")] public Image m_imgBlack;
        [UIChild("btn_close")] public Button m_btnClose;
        [UIChild("txt_day_active")] public Text m_txtDayActive;
        [UIChild("txt_week_active")] public Text m_txtWeekActive;
        [UIChild("scroll_task")] public ScrollRect m_scrollTask;
        [UIChild("content")] public GridLayoutGroup m_content;
        /// <summary>
        /// The template row is hidden on bind and given a TaskItem if it has none; visible rows are
        /// pooled copies of it.
        /// </summary>
        [UIChild("item", 0, false, typeof(TaskItem))] public TaskItem m_taskItem;

        private TaskData m_taskData;
        private UIPublicIconItem m_publicItem;
        /// <summary>
        /// This flag prevents a second load from starting while one is pending.
        /// </summary>
        private bool m_loadingPublicItem;
        private List<TaskItem> m_taskItemList;

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_taskItemList = new List<TaskItem>();
            m_scrollTask.content = m_content.transform as RectTransform;
            // The backdrop takes clicks, so tapping outside the panel closes the form.
            m_imgBlack.raycastTarget = true;
            m_imgBlack.AddClickListener(OnCloseForm);
            m_btnClose.onClick.AddListener(OnCloseForm);
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_taskData = GameEntry.Data.GetData<TaskData>();
            GameEntry.Event.Subscribe(UpdataTaskStateEventArgs.EventID, OnTaskStateChanged);
            GameEntry.Event.Subscribe(CommonEventArgs<ConfirmationOfTheAwardResponse>.EventId, OnAwardBack);
            // A value of 1 scrolls the list to the top.
            m_scrollTask.verticalNormalizedPosition = 1f;
            // The rows are drawn from the data already held before the status request goes out.
            OnRefreshTaskData();
            GameEntry.Net.Send(new QueryDailyTaskStatusRequest());
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(UpdataTaskStateEventArgs.EventID, OnTaskStateChanged);
            GameEntry.Event.Unsubscribe(CommonEventArgs<ConfirmationOfTheAwardResponse>.EventId, OnAwardBack);
            // Every row is released, but the icon template is kept for the next open.
            ReleaseTaskItems(0);
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
            if (m_publicItem != null)
            {
                GameEntry.GOPool.ReleaseObject(m_publicItem.gameObject);
                m_publicItem = null;
            }
        }

        private void OnRefreshTaskData()
        {
            // Concat with an empty string turns the number into text.
            m_txtDayActive.text = string.Concat(m_taskData.DayActiveValue, string.Empty);
            m_txtWeekActive.text = string.Concat(m_taskData.WeekActiveValue, string.Empty);

            // If there is no template yet, loading starts and nothing is drawn; the load callback
            // returns here.
            if (m_publicItem == null)
            {
                LoadPublicItem();
                return;
            }

            int count = 0;
            List<DailyTaskConfig.Record> records = DailyTaskConfig.Records;
            for (int i = 0; i < records.Count; i++)
            {
                TaskState taskState = m_taskData.FindTaskStateById(records[i].id);
                // Tasks with no state or with an unmet show condition get no row.
                if (taskState == null || !IsShow(records[i]))
                {
                    continue;
                }

                TaskItem taskItem;
                // Rows are reused by position. A new row comes from the pool with OnClickReceive
                // attached and its own copy of the icon template.
                if (count >= m_taskItemList.Count)
                {
                    taskItem = GameEntry.GOPool.GetGameObjectByPrefab<TaskItem>(m_taskItem);
                    taskItem.transform.SetParent(m_content.transform);
                    taskItem.transform.localPosition = Vector3.zero;
                    taskItem.transform.localScale = Vector3.one;
                    taskItem.SetActive(true);
                    taskItem.m_actionOnClickReceive = OnClickReceive;
                    taskItem.SetIconItem(GameEntry.GOPool.GetGameObjectByPrefab<UIPublicIconItem>(m_publicItem));
                    m_taskItemList.Add(taskItem);
                }
                else
                {
                    taskItem = m_taskItemList[count];
                }
                taskItem.SetData(records[i], taskState);
                count++;
            }
            // Leftover rows are dropped. Example: with 5 old rows and 3 tasks shown, rows 0 to 2
            // are refilled and rows 3 and 4 are released.
            ReleaseTaskItems(count);
        }

        /// <summary>
        /// 任务的显示条件（show_Condition）已达成
        /// </summary>
        private bool IsShow(DailyTaskConfig.Record record)
        {
            // A task with no show condition is always shown.
            if (record.show_Condition == null)
            {
                return true;
            }
            // The single condition is wrapped in a one-item list for IsConditionFinish.
            ConditionInfo info = new ConditionInfo(record.show_Condition.type, record.show_Condition.param1, record.show_Condition.param2);
            return GameEntry.Condition.IsConditionFinish(new List<ConditionInfo>() { info });
        }

        private void LoadPublicItem()
        {
            if (m_loadingPublicItem)
            {
                return;
            }
            m_loadingPublicItem = true;
            GameEntry.GOPool.GetGameObjectFromAsset(PUBLIC_ICON_ITEM, delegate(GameObject go)
            {
                m_loadingPublicItem = false;
                m_publicItem = go.GetOrAddComponent<UIPublicIconItem>();
                // The template itself stays hidden, and rows get copies of it.
                m_publicItem.SetActive(false);
                // When the form is no longer available, drawing is skipped, but the template is
                // kept for the next open.
                if (Available)
                {
                    OnRefreshTaskData();
                }
            });
        }

        /// <summary>
        /// 回收第 start 个之后的任务条
        /// </summary>
        private void ReleaseTaskItems(int start)
        {
            if (m_taskItemList == null)
            {
                return;
            }
            // The loop runs backwards so that RemoveAt never shifts an index still to be visited.
            for (int i = m_taskItemList.Count - 1; i >= start; i--)
            {
                TaskItem taskItem = m_taskItemList[i];
                taskItem.m_actionOnClickReceive = null;
                // The icon is detached and returned to the pool separately, after its OnClose
                // clears its data, stars and click callback.
                UIPublicIconItem iconItem = taskItem.SetIconItem(null);
                if (iconItem != null)
                {
                    iconItem.OnClose();
                    GameEntry.GOPool.ReleaseObject(iconItem.gameObject);
                }
                GameEntry.GOPool.ReleaseObject(taskItem.gameObject);
                m_taskItemList.RemoveAt(i);
            }
        }

        private void OnClickReceive(int taskId)
        {
            TaskState taskState = m_taskData.FindTaskStateById(taskId);
            // A request is sent only in state 1, meaning finished but not yet received. The rows
            // change only when the reply or a state event arrives.
            if (taskState == null || taskState.isReceive != TASK_FINISHED)
            {
                return;
            }
            GameEntry.Net.Send(new ConfirmationOfTheAwardRequest
            {
                taskId = taskId
            });
        }

        private void OnAwardBack(object sender, GameEventArgs e)
        {
            CommonEventArgs<ConfirmationOfTheAwardResponse> args = e as CommonEventArgs<ConfirmationOfTheAwardResponse>;
            // A failed reply changes nothing on screen.
            if (args == null || args.HasError())
            {
                return;
            }
            ShowRewardNotice(args.data.rewardList);
            OnRefreshTaskData();
        }

        private void OnTaskStateChanged(object sender, GameEventArgs e)
        {
            OnRefreshTaskData();
        }

        private void ShowRewardNotice(List<RewardInfo> rewardList)
        {
            if (rewardList == null)
            {
                return;
            }
            for (int i = 0; i < rewardList.Count; i++)
            {
                RewardInfo reward = rewardList[i];
                string name = null;
                switch (reward.type)
                {
                    // Type 1 is looked up in ItemConfig and type 2 in CardConfig. Other types,
                    // missing records and empty names add no notice.
                    case 1:
                        ItemConfig.Record itemRecord = ItemConfig.FindConfigByid(reward.id);
                        name = itemRecord == null ? null : LanguageManager.GetLanguage(itemRecord.name);
                        break;
                    case 2:
                        CardConfig.Record cardRecord = CardConfig.FindConfigByid(reward.id);
                        name = cardRecord == null ? null : LanguageManager.GetLanguage(cardRecord.name);
                        break;
                    default:
                        break;
                }
                if (!string.IsNullOrEmpty(name))
                {
                    // Each reward becomes its own PublicTip, such as "name x3", and GameNotice
                    // merges consecutive tips into one group.
                    GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, string.Concat(name, " x", reward.count));
                }
            }
        }

        private void OnCloseForm()
        {
            Close();
        }

        public class TaskItem : MonoBehaviour
        {
            [UIChild("txt_name")] public Text m_txtName;
            [UIChild("txt_progress")] public Text m_txtProgress;
            [UIChild("img_reward")] public Image m_imgReward;
            [UIChild("btn_receive")] public Button m_btnReceive;
            [UIChild("img_received")] public Image m_imgReceived;

            private DailyTaskConfig.Record m_taskConfig;
            private UIPublicIconItem m_iconItem;
            public Action<int> m_actionOnClickReceive;

            private void Awake()
            {
                this.BindUIChildren();
                // Only the Image is hidden; the icon parented under it still renders.
                m_imgReward.enabled = false;
                m_btnReceive.onClick.AddListener(OnClickReceive);
            }

            /// <summary>
            /// 放入奖励图标，返回原来的图标
            /// </summary>
            public UIPublicIconItem SetIconItem(UIPublicIconItem iconItem)
            {
                UIPublicIconItem oldItem = m_iconItem;
                m_iconItem = iconItem;
                if (m_iconItem != null)
                {
                    m_iconItem.transform.SetParent(m_imgReward.rectTransform);
                    m_iconItem.transform.localPosition = Vector3.zero;
                    m_iconItem.transform.localScale = Vector3.one;
                    // The icon is scaled uniformly to fit inside the reward image's rect.
                    m_iconItem.SetScale(m_imgReward.rectTransform.rect.size);
                }
                // The caller owns the returned icon and is responsible for releasing it, as
                // ReleaseTaskItems does.
                return oldItem;
            }

            public void SetData(DailyTaskConfig.Record taskConfig, TaskState taskState)
            {
                m_taskConfig = taskConfig;
                m_txtName.text = LanguageManager.GetLanguage("daily_task_" + taskConfig.id);

                // The target is param2 of the finish condition, or 0 when there is no condition.
                int target = taskConfig.finish_condition == null ? 0 : taskConfig.finish_condition.param2;
                // Progress is capped at the target. Example: num 7 with target 5 shows "5/5",
                // while a target of 0 leaves num uncapped, as in "7/0".
                int num = target > 0 ? Mathf.Min(taskState.num, target) : taskState.num;
                m_txtProgress.text = string.Concat(num, "/", target);

                // State 2 hides the button and shows the received stamp. Otherwise the button is
                // visible but can be clicked only in state 1.
                bool received = taskState.isReceive == TASK_RECEIVED;
                m_btnReceive.SetActive(!received);
                m_btnReceive.interactable = taskState.isReceive == TASK_FINISHED;
                m_imgReceived.SetActive(received);
                SetReward();
            }

            /// <summary>
            /// 奖励预览：奖励组里第一个可见的道具或卡牌
            /// </summary>
            private void SetReward()
            {
                // Rows without an icon skip the preview.
                if (m_iconItem == null)
                {
                    return;
                }
                DBObject data = null;
                RoleCardIconType iconType = RoleCardIconType.Items;
                List<RewardConfig.Record> rewardItems = RewardConfig.FindConfigBycollection(m_taskConfig.reward);
                // The loop stops at the first visible item or card reward and passes over visible
                // rewards of other types.
                for (int i = 0; i < rewardItems.Count && data == null; i++)
                {
                    RewardConfig.Record reward = rewardItems[i];
                    if (!reward.visiable)
                    {
                        continue;
                    }
                    if (reward.type == RewardConfig_Type.item)
                    {
                        // An item preview shows num.max as its count, or 0 when num is missing.
                        data = new ItemInfo { id = reward.parameter, count = reward.num == null ? 0 : reward.num.max };
                        iconType = RoleCardIconType.Items;
                    }
                    else if (reward.type == RewardConfig_Type.card)
                    {
                        // A card preview uses level, star and stage 1.
                        data = new CardInfo { id = reward.parameter, level = 1, star = 1, stage = 1 };
                        iconType = RoleCardIconType.Card;
                    }
                }
                m_iconItem.SetActive(data != null);
                // showTips is false, so clicking the preview opens no details. Null data clears
                // the icon and leaves it hidden.
                m_iconItem.SetDate(data, iconType, false);
            }

            private void OnClickReceive()
            {
                // Clicks that arrive before SetData are ignored.
                if (m_taskConfig != null)
                {
                    m_actionOnClickReceive?.Invoke(m_taskConfig.id);
                }
            }
        }
    }
}
