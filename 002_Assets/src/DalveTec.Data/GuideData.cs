/*
 * Tracks which tutorial guide stages the player has reached and holds the config record of the
 * current step. SyncUserData seeds the stage map once from the user info. SetGuideStep records a
 * new stage and sends it to the server when its config asks for that. Clear resets both the map
 * and the seeding flag, so the next sync seeds again.
 */
using System.Collections.Generic;
using UnityEngine;
using GarviRio;
using Config;
using DalveTec.Events;
using DalveTec.User;

namespace DalveTec.Data
{
    public class GuideData : BaseData
    {
        Dictionary<int, GuideInfo> m_guideInfos;
        GuideConfig.Record m_record;
        /// <summary>
        /// Guards SyncUserData so later user syncs do not re-add stages; only Clear resets it.
        /// </summary>
        bool m_isFirst = true;

        public GuideData()
        {
            m_guideInfos = new Dictionary<int, GuideInfo>();
        }

        public bool GuideFinish
        {
            get
            {
                return false;
            }
        }

        public bool GuideNewPlayer
        {
            get
            {
                return m_guideInfos.Count == 0;
            }
        }

        internal void SyncUserData(UserInfo userData)
        {
            if (m_isFirst)
            {
                // Each listed guide id is stored at step 1; a duplicate id in guideList makes
                // Dictionary.Add throw.
                for (int i = 0; i < userData.guideList.Count; i++)
                {
                    var guide = new GuideInfo(userData.guideList[i], 1);
                    m_guideInfos.Add(guide.StageId, guide);
                }
                m_isFirst = false;
            }
        }

        internal Config.GuideConfig.Record GetCurGuideConfig()
        {
            return m_record;
        }

        public bool FindGuideInfoIsExistById(int stageId)
        {
            if (m_guideInfos.ContainsKey(stageId))
                return true;

            return false;
        }

        /// <summary>
        /// Only swaps the current record, with no local recording and no server request.
        /// </summary>
        internal void SetCurrentGuideStep(int id,int v)
        {
            m_record = GuideConfig.FindConfigByideventid(id, v);
        }

        //设置当前引导id
        internal void SetGuideStep(int id,int eventId)
        {
            m_record = GuideConfig.FindConfigByideventid(id, eventId);
            if (m_record == null)
            {
                return;
            }
            // Only steps whose config has net 1 are saved, and only once per stage: a stage
            // already recorded returns before any request is sent.
            if (m_record.net == 1)
            {
                GuideInfo guideInfo;
                if (m_guideInfos.TryGetValue(id, out guideInfo))
                {
                    return;
                }
                guideInfo = new GuideInfo(id, 1);
                m_guideInfos.Add(guideInfo.StageId, guideInfo);
                PushGuideStepRequest request = new PushGuideStepRequest()
                {
                    guideId = guideInfo.StageId,
                    stepId = guideInfo.StepId,
                };
                GameEntry.Net.Send(request);
                Debug.Log("保存当前步骤 Id:" + id + " eventId:" + eventId);
            }  
        }

        public override void Clear()
        {
            m_isFirst = true;
            m_guideInfos.Clear();
        }
    }
}
