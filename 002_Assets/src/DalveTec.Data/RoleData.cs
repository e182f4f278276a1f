/*
 * Keeps the client's role records in memory, keyed by role id, and updates them from server lists,
 * single updates, reward lists and star grants. An incoming record either refreshes the fields of
 * an existing entry in place or is stored as given, so references held elsewhere to a stored
 * RoleInfo keep seeing current values. Favor gains go through AddFavorInfoByRoleIdAndAddNum. It
 * raises the grade against FavorConfig thresholds and posts GameNotice entries that carry a
 * RoleInfoGroup of the state before and after. Star gains fire refresh events.
 */
using UnityEngine;
using System.Collections.Generic;
using DalveTec.Events;
using Config;
using GarviRio;
using GarviRio.Manager.Data;
using DalveTec.UI.Common.Public;
using DalveTec.UI.Common;

namespace DalveTec.Data
{
    public class RoleData : BaseData
    {
        /// <summary>
        /// Maps role id to record; once added, an entry is changed in place and never replaced.
        /// </summary>
        Dictionary<int, RoleInfo> m_roleInfos;

        public RoleData()
        {
            m_roleInfos = new Dictionary<int, RoleInfo>();
        }

        public override void Clear()
        {
            m_roleInfos.Clear();
        }

        #region 外部方法

        /// <summary>
        /// For a known id, favorData, fileData and fileStar are copied onto the stored object; for
        /// an unknown id, the list's own object is stored. If the list repeats an id, the later
        /// item overwrites the fields of the earlier one.
        /// </summary>
        internal void InitData(List<RoleInfo> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                RoleInfo info;
                if (m_roleInfos.TryGetValue(list[i].id, out info))
                {
                    info.favorData = list[i].favorData;
                    info.fileData = list[i].fileData;
                    info.fileStar = list[i].fileStar;
                }
                else
                {
                    info = list[i];
                    m_roleInfos.Add(info.id, info);
                }
            }
        }

        /// <summary>
        /// Applies the same merge as InitData to a single record; null is ignored.
        /// </summary>
        internal void UpdataData(RoleInfo roleInfo)
        {
            if (roleInfo == null)
            {
                return;
            }
            RoleInfo info;
            if (m_roleInfos.TryGetValue(roleInfo.id, out info))
            {
                info.favorData = roleInfo.favorData;
                info.fileData = roleInfo.fileData;
                info.fileStar = roleInfo.fileStar;
            }
            else
            {
                info = roleInfo;
                m_roleInfos.Add(info.id, info);
            }
        }

        internal void AddFavorInfoByRewardInfos(List<RewardInfo> rewardInfos)
        {
            if (rewardInfos == null)
            {
                Debug.LogWarning("添加亲密度列表为空");
                return;
            }
            if (rewardInfos.Count > 0)
            {
                int roleId = 0;
                int roleAddNum = 0;
                // Counts from every entry with type 5 are summed, but roleId keeps the id of the
                // last such entry. Example: (type 5, id 3, count 10) followed by (type 5, id 4,
                // count 5) adds 15 to role 4.
                for (int i = 0; i < rewardInfos.Count; i++)
                {
                    if (rewardInfos[i].type == 5)
                    {
                        roleId = rewardInfos[i].id;
                        roleAddNum += rewardInfos[i].count;
                    }
                }
                // When the total is zero, including when there is no type-5 entry, nothing changes
                // and no notice is posted.
                if (roleAddNum != 0)
                {
                    AddFavorInfoByRoleIdAndAddNum(roleId, roleAddNum);
                }
            }
        }


        /// <summary>
        /// 添加亲密度
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="addNum"></param>
        internal void AddFavorInfoByRoleIdAndAddNum(int roleId, int addNum)
        {
            RoleInfo _oldInfo = null;
            RoleInfo _newInfo;
            // An unknown role id does nothing: no change and no notice.
            if (m_roleInfos.TryGetValue(roleId, out _newInfo))
            {
                // The snapshot is taken before any change. Favor is copied into a new object, so
                // later writes to _newInfo.favorData don't reach it, while fileData stays shared.
                RoleFavorInfo favor = new RoleFavorInfo() { grade = _newInfo.favorData.grade, exp = _newInfo.favorData.exp };
                _oldInfo = new RoleInfo() { id = _newInfo.id, favorData = favor, fileStar = _newInfo.fileStar, fileData = _newInfo.fileData };
                int grade = _newInfo.favorData.grade;
                int exp = _newInfo.favorData.exp + addNum;
                bool isUpState = false;
                // Exp is cumulative and is never reduced on a level-up; each pass compares it with
                // the threshold for the current grade. The loop ends at a grade with no
                // FavorConfig record or when exp falls below the threshold. Example: grade 1, exp
                // 80, addNum 50, with thresholds of 100 for grade 1 and 200 for grade 2. The new
                // exp of 130 reaches grade 2, then the loop stops because 130 < 200.
                while (true)
                {
                    FavorConfig.Record record = FavorConfig.FindConfigByid(grade);
                    if (record == null)
                    {
                        break;
                    }
                    if (exp < record.GetFavorExpRoleId(roleId))
                    {
                        break;
                    }
                    grade++;
                    isUpState = true;
                    Debug.Log(string.Format("角色id亲密度id{0}亲密度升级:当前等级:{1}", _newInfo.id, grade));
                }
                _newInfo.favorData.grade = grade;
                _newInfo.favorData.exp = exp;
                Debug.Log(string.Format("角色id亲密度id{0}亲密度:当前等级:{1}当前经验{2}", _newInfo.id, _newInfo.favorData.grade, _newInfo.favorData.exp));
                // NewInfo is the live stored object, so the group also reflects any later change
                // to that role.
                RoleInfoGroup infoGroup = new RoleInfoGroup(_oldInfo, _newInfo, addNum);
                DalveTec.UI.Common.Public.GameNotice.Instance.AddNotice(DalveTec.UI.Common.Public.GameNotice.NoticeType.Intimacy, infoGroup);
                // Intimacy is posted on every gain; IntimacyUp is added, with the same group, only
                // when at least one grade was gained.
                if (isUpState)
                {
                    GameNotice.Instance.AddNotice(GameNotice.NoticeType.IntimacyUp, infoGroup);
                }
            }
        }

        public void AddRoleFileExp(int _roleId, int _exp)
        {
        }

        /// <summary>
        /// Stars are added only to a known role, but both events fire whenever _star is positive,
        /// even for an unknown role. Zero or negative values change the count without firing any
        /// event.
        /// </summary>
        public void AddRoleStar(int _roleId, int _star)
        {
            RoleInfo info = FindRoleInfoByRoleId(_roleId);
            if (info != null)
            {
                info.fileStar += _star;
            }
            if (_star > 0)
            {
                GameEntry.Event.Fire(LevelRedPointRefreshEventArgs.EventID, new LevelRedPointRefreshEventArgs());
                GameEntry.Event.Fire(RoleInfoAddStarEventArgs.EventID, new RoleInfoAddStarEventArgs());
            }
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        internal RoleInfo FindRoleInfoByRoleId(int roleId)
        {
            RoleInfo roleInfo;
            m_roleInfos.TryGetValue(roleId, out roleInfo);
            return roleInfo;
        }
        #endregion
    }

    /// <summary>
    /// Payload for favor notices: the snapshot taken before the gain, the updated stored record,
    /// and the amount added.
    /// </summary>
    public class RoleInfoGroup
    {
        public RoleInfoGroup(RoleInfo oldInfo, RoleInfo newInfo, int num)
        {
            this.OldInfo = oldInfo;
            this.NewInfo = newInfo;
            this.AddSorce = num;
        }

        public RoleInfo OldInfo { get; private set; }
        public RoleInfo NewInfo { get; private set; }
        public int AddSorce { get; private set; }
    }
}
