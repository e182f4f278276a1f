/*
 * Plain data holder bundling a live type, required cards, dungeon, chapter and level config
 * records, and level info, with no behavior of its own.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Config;
using GameFramework;
using TGame;
using DG.DOTweenUtility;
using DarkTonic.MasterAudio;

namespace DalveTec.UI
{
    public class UILiveParam
    {
        public UILiveType m_curLiveType;
        public List<CardInfo> m_liveNeedCardInfo;
        public DungeonConfig.Record m_dungeonConfig;
        public ChapterConfig.Record m_levelChapterConfig;
        public LevelConfig.Record m_levelConfig;
        public LevelInfo m_levelInfo;
        /// <summary>
        /// Untyped extra value; readers must cast it to whatever type was stored.
        /// </summary>
        public object param;
    }
}
