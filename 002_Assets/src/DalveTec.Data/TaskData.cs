/*
 * Caches daily task states, the weekly and daily activity totals, received vit ids and the current
 * timed task. A server status response replaces the whole task set and both activity values. It
 * then fires UpdataTaskStateEventArgs so listeners can refresh. The query methods filter the
 * cached states by DailyTaskConfig fields. Received vit ids build up from server lists and single
 * claims until Clear.
 */
using System.Collections.Generic;
using UnityEngine;
using DalveTec.Events;
using Config;
using GarviRio;
using GarviRio.Manager.Data;
using DalveTec.Task;

namespace DalveTec.Data
{
    public class TaskData : BaseData
    {
        Dictionary<int, TaskState> m_tasks;
        /// <summary>
        /// Ids of vit rewards already received; they are checked with Contains, so order and
        /// duplicates don't affect results.
        /// </summary>
        List<int> m_vitIds;

        public int WeekActiveValue { get; private set; }
        public int DayActiveValue { get; private set; }
        public TimeTaskInfo CurTimeTask { get; private set; }
        public TaskData()
        {
            m_tasks = new Dictionary<int, TaskState>();
            m_vitIds = new List<int>();
        }

        internal void UpdataTimeTask(TimeTaskInfo info)
        {
            this.CurTimeTask = info;
        }

        #region 外部方法

        /// <summary>
        /// A null response changes nothing and fires no event. Otherwise the old tasks are dropped
        /// first, so AddTask's merge branch only applies when the response repeats an id.
        /// </summary>
        internal void UpdateTaskData(DalveTec.Task.QueryDailyTaskStatusResponse data)
        {
            if (data == null)
            {
                return;
            }
            m_tasks.Clear();
            this.WeekActiveValue = data.cycleActivity;
            this.DayActiveValue = data.diurnalActivity;
            for (int i = 0; i < data.taskStates.Count; i++)
            {
                AddTask(data.taskStates[i]);
            }
            GameEntry.Event.Fire(UpdataTaskStateEventArgs.EventID, new UpdataTaskStateEventArgs());
        }

        public bool CheckVitReceiveById(int id)
        {
            if (m_vitIds.Contains(id))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends without clearing or skipping duplicates; a repeated id only makes the list
        /// longer.
        /// </summary>
        internal void UpdateReceiveVit(QueryReceiveVitResponse data)
        {
            for (int i = 0; i < data.dailyVitList.Count; i++)
            {
                m_vitIds.Add(data.dailyVitList[i]);
            }
        }

        /// <summary>
        /// Records one claim, skipping an id that is already present.
        /// </summary>
        internal void GetVitReward(int id)
        {
            if (!m_vitIds.Contains(id))
            {
                m_vitIds.Add(id);
            }
        }

        private void AddTask(DalveTec.TaskState taskState)
        {
            TaskState state;
            if (m_tasks.TryGetValue(taskState.id, out state))
            {
                state.num = taskState.num;
                state.isReceive = taskState.isReceive;
            }
            else
            {
                state = taskState;
                m_tasks.Add(state.id, state);
            }
        }

        /// <summary>
        /// An unknown id is ignored. A task set to 2 no longer counts for IsReceiveTaskReward,
        /// which looks for 1.
        /// </summary>
        internal void ChangedTaskState(int taskId)
        {
            TaskState taskState;
            if (m_tasks.TryGetValue(taskId, out taskState))
            {
                taskState.isReceive = 2;
            }
        }
        #endregion

        #region 内部方法
        internal TaskState FindTaskStateById(int id)
        {
            TaskState taskState;
            m_tasks.TryGetValue(id, out taskState);
            return taskState;
        }
        /// <summary>
        /// Compares against the weekly value only; the daily value is not consulted.
        /// </summary>
        internal bool CheckActiveValueByNum(int num)
        {
            return WeekActiveValue >= num;
        }

        /// <summary>
        /// WeekActiveValue and DayActiveValue keep their values until the next UpdateTaskData.
        /// </summary>
        public override void Clear()
        {
            m_tasks.Clear();
            m_vitIds.Clear();
            CurTimeTask = null;
        }

        internal bool IsReceiveTaskReward()
        {
            foreach (var item in m_tasks.Values)
            {
                if (item.isReceive == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up each task's DailyTaskConfig record by id, and keeps the task only when both
        /// type and refresh_time match.
        /// </summary>
        internal List<TaskState> FindTaskStatesByTypeTime(int type, int timeType)
        {
            List<TaskState> taskStates = new List<TaskState>();
            foreach (var item in m_tasks.Values)
            {
                var info = DailyTaskConfig.FindConfigByid(item.id);
                if (info.type == type && info.refresh_time == timeType)
                {
                    taskStates.Add(item);
                }
            }
            return taskStates;
        }

        internal List<TaskState> FindTaskStatesByType(int type)
        {
            List<TaskState> taskStates = new List<TaskState>();
            foreach (var item in m_tasks.Values)
            {
                var info = DailyTaskConfig.FindConfigByid(item.id);
                if (info.type == type)
                {
                    taskStates.Add(item);
                }
            }
            return taskStates;
        }
        #endregion
    }

    /// <summary>
    /// Immutable pair held as CurTimeTask; UpdataTimeTask replaces it whole, and Clear sets it to
    /// null.
    /// </summary>
    public class TimeTaskInfo
    {
        public TimeTaskInfo(int timeTaskId, int timeId)
        {
            TimeTaskId = timeTaskId;
            TimeId = timeId;
        }

        public int TimeTaskId { get; private set; }

        public int TimeId { get; private set; }

    }
}
