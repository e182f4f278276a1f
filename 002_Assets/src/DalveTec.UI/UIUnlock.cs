/*
 * Plays an unlock presentation for a newly unlocked place or role. The data comes either as the
 * form's open parameter or later through an Unlock notice event, and both paths go through
 * RefreshUnlockInfo, which fills the icon and name and plays the animation and a UI effect. When
 * the effect finishes, the window hides itself, the function is taken off the new-unlock list, an
 * UnlockEndEventArgs carrying the same data is fired, and GameNotice is told the notice is done.
 */
using System;
using DG.Tweening;
using GameFramework.Event;
using GameFramework.UI;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Common;
using Config;
using Config;
using DalveTec.Language;
using DalveTec.UI.Common.Public;

namespace DalveTec.UI
{
    public class UIUnlock : UGuiForm
    {
        [UIChild("img_black")]
        public Image m_imagBk;
        [UIChild("img_common")]
        public Image m_unlockIcon;
        [UIChild("img_petal")]
        public Image m_imagFlower;
        [UIChild("txt_npc_name")]
        public Text m_unlockRoleName;
        [UIChild("txt_npc")]
        public Text m_unlockNpc;
        [UIChild("txt_place_name")]
        public Text m_imagPlaceName;
        [UIChild("group2")]
        public RectTransform m_unlockTr;
        [UIChild("group1")]
        public RectTransform m_unlockBgTr;
        /// <summary>
        /// Same child as m_unlockTr, taken as its Animation component.
        /// </summary>
        [UIChild("group2")]
        public Animation m_unlockAnimaition;

        /// <summary>
        /// Data of the unlock being shown, kept so the effect's finish callback can report it.
        /// </summary>
        private UILevel1.LevelFunctionUnlockData functionUnlockData;

        private int m_effectId;
        /// <summary>
        /// Empty anchor under m_unlockTr where the effect plays; it is moved onto the name text
        /// being shown.
        /// </summary>
        private Transform m_effectTr;

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The black background takes raycasts, which blocks clicks on whatever lies behind it.
            m_imagBk.raycastTarget = true;
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            GameEntry.Event.Subscribe(NoticeAddArg.EventId, AddNotice);
            m_unlockTr.SetActive(false);
            m_unlockBgTr.SetActive(false);

            // The anchor is created on the first open and kept for later opens.
            if (m_effectTr == null)
            {
                GameObject g = new GameObject();
                g.transform.SetParent(m_unlockTr);
                g.transform.localPosition = Vector3.zero;
                g.transform.localScale = Vector3.one;
                m_effectTr = g.transform;
            }
            // With no open parameter, the window stays hidden until an Unlock notice arrives.
            if (userData == null)
            {
                return;
            }
            RefreshUnlockInfo(userData as UILevel1.LevelFunctionUnlockData);
        }

        /// <summary>
        /// UI events are disabled before anything else. The role name and NPC text are enabled only
        /// for role unlocks, and the place name only for position unlocks. For any other type, the
        /// icon and texts stay as they were and m_effectId keeps its previous value.
        /// </summary>
        private void RefreshUnlockInfo(UILevel1.LevelFunctionUnlockData userData)
        {
            GameEntry.UI.DisableUIEvent();
            functionUnlockData = userData;

            if (functionUnlockData != null)
            {
                m_unlockTr.SetActive(true);
                m_unlockBgTr.SetActive(true);
                m_unlockRoleName.enabled = functionUnlockData._type == UILevelFunctionUnlockType.role;
                m_imagPlaceName.enabled = functionUnlockData._type == UILevelFunctionUnlockType.position;
                m_unlockNpc.enabled = functionUnlockData._type == UILevelFunctionUnlockType.role;

                if (functionUnlockData._type == UILevelFunctionUnlockType.position)//解锁地点
                {
                    SceneConfig.Record sceneRecord = functionUnlockData.m_sceneUnlock;
                    UIExt.ChangeSprite(m_unlockIcon, sceneRecord.icon_unlock);
                    m_imagPlaceName.text = LanguageManager.GetLanguage(sceneRecord.name + string.Empty);
                    m_effectId = 29;
                    m_effectTr.localPosition = m_imagPlaceName.rectTransform.localPosition;
                }
                else if (functionUnlockData._type == UILevelFunctionUnlockType.role)//解锁角色
                {
                    RoleConfig.Record roleRecord = functionUnlockData.m_roleUnlock;
                    UIExt.ChangeSprite(m_unlockIcon, roleRecord.icon_unlock);
                    m_unlockRoleName.text = LanguageManager.GetLanguage(roleRecord.name);
                    m_effectId = 31;
                    m_effectTr.localPosition = m_unlockNpc.rectTransform.localPosition;
                }

                m_unlockAnimaition.Play();
                UIVfxPlayer v = UIVfxPlayer.Play(m_effectId, this, m_effectTr, 0);
                // Everything after the presentation waits for the effect to finish, so NoticeDone
                // releases the next notice only at that point.
                v.OnFinished += (a) =>
                {
                    ResetWindow();
                    GameEntry.CustomData.GetCustomData<CustomData.FunctionData>();
                    GameEntry.Function.RemoveNewUnlock(functionUnlockData._functionType);
                    GameEntry.Event.Fire(UnlockEndEventArgs.EventId, new UnlockEndEventArgs() { m_levelFunctionUnlockData = functionUnlockData });
                    GameNotice.Instance.NoticeDone();
                };
            }
        }

        /// <summary>
        /// Only Unlock notices are handled; a param of another type becomes null, and then nothing
        /// is shown.
        /// </summary>
        private void AddNotice(object sender, GameFramework.Event.GameEventArgs e)
        {
            var arg = e as NoticeAddArg;
            if (arg.noticeContent.m_NnoticeType == GameNotice.NoticeType.Unlock)
            {
                RefreshUnlockInfo(arg.noticeContent.m_param as UILevel1.LevelFunctionUnlockData);
            }
        }

        private void ResetWindow()
        {
            m_unlockTr.SetActive(false);
            m_unlockBgTr.SetActive(false);
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(NoticeAddArg.EventId, AddNotice);
        }
    }

    public class UnlockEndEventArgs : GameEventArgs
    {

        /// <summary>
        /// The id is the hash code of this type, the same for every instance, so Fire and
        /// subscribers agree on it.
        /// </summary>
        public static int EventId => typeof(UnlockEndEventArgs).GetHashCode();

        public override int Id => EventId;

        public UILevel1.LevelFunctionUnlockData m_levelFunctionUnlockData { get; set; }

        public override void Clear()
        {

        }
    }

}
