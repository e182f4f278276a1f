/*
 * Base for UGUI forms that adds lifecycle steps and events on top of the framework's UIFormLogic.
 * Opening fires an open event, then defers OnOpened until every BeginLoadAsset has been balanced
 * by EndLoadAsset, checked in each OnUpdate. Pause and resume reuse the close and open event
 * shapes through the derived Cover and Resume types, and a resume event fires only after a real
 * pause. OnDepthChanged folds group depth and in-group depth into one sortable Depth.
 */
using GameFramework.Event;
using UnityEngine;
using UnityGameFramework.Runtime;
using DalveTec.UI;

namespace GarviRio
{
    /// <summary>
    /// 所有 UGUI 界面的基类
    /// </summary>
    public abstract class UGuiForm : UIFormLogic
    {
        public class OpenUIFormEventArgs : GameEventArgs
        {
            /// <summary>
            /// Id is the hash code of the Type object, computed once when the class initialises.
            /// </summary>
            public static readonly int EventId = typeof(OpenUIFormEventArgs).GetHashCode();
            public override int Id => EventId;
            public UGuiForm UIForm { get; private set; }

            public OpenUIFormEventArgs(UGuiForm uiForm)
            {
                UIForm = uiForm;
            }

            public override void Clear()
            {
                UIForm = null;
            }
        }

        public class CloseUIFormEventArgs : GameEventArgs
        {
            public static readonly int EventId = typeof(CloseUIFormEventArgs).GetHashCode();
            public override int Id => EventId;
            public UGuiForm UIForm { get; private set; }

            public CloseUIFormEventArgs(UGuiForm uiForm)
            {
                UIForm = uiForm;
            }

            public override void Clear()
            {
                UIForm = null;
            }
        }

        /// <summary>
        /// 恢复与打开同样处理
        /// </summary>
        public class ResumeUIFormEventArgs : OpenUIFormEventArgs
        {
            /// <summary>
            /// Hiding EventId with new and overriding Id gives resume events their own id, so a
            /// handler registered only for open events doesn't receive them.
            /// </summary>
            public static new readonly int EventId = typeof(ResumeUIFormEventArgs).GetHashCode();
            public override int Id => EventId;

            public ResumeUIFormEventArgs(UGuiForm uiForm) : base(uiForm) { }
        }

        /// <summary>
        /// 被暂停（被 pauseCoveredUIForm 的界面盖住而隐藏）与关闭同样处理
        /// </summary>
        public class CoverUIFormEventArgs : CloseUIFormEventArgs
        {
            public static new readonly int EventId = typeof(CoverUIFormEventArgs).GetHashCode();
            public override int Id => EventId;

            public CoverUIFormEventArgs(UGuiForm uiForm) : base(uiForm) { }
        }

        /// <summary>
        /// Group depth 2 and in-group depth 5 give Depth 205; the ordering holds only while the
        /// in-group depth stays below 100.
        /// </summary>
        private const int DepthFactor = 100;
        /// <summary>
        /// Balance of BeginLoadAsset minus EndLoadAsset since the last open; a negative count also
        /// counts as loaded, because the check is &lt;= 0.
        /// </summary>
        private int m_loadingAssetCount;
        /// <summary>
        /// True from OnBeforeOpen until OnOpened runs or the form closes, whichever comes first.
        /// </summary>
        private bool m_waitOpened;
        private bool m_paused;
        /// <summary>
        /// Kept so the deferred OnOpened gets the same userData that OnBeforeOpen received.
        /// </summary>
        private object m_openUserData;

        /// <summary>
        /// 需要显示的货币栏，为空则不显示
        /// </summary>
        public UIDiamondParam NeedDiamondParam { get; set; }

        public int Depth { get; private set; }

        public void Close()
        {
            GameEntry.UI.CloseUIForm(UIForm);
        }

        /// <summary>
        /// 开始加载界面资源，全部加载完成后才调用 OnOpened
        /// </summary>
        public void BeginLoadAsset()
        {
            m_loadingAssetCount++;
        }

        public void EndLoadAsset()
        {
            m_loadingAssetCount--;
        }

        /// <summary>
        /// 在本界面的节点下播放特效
        /// </summary>
        /// <param name="vfxId">AnimationConfig id</param>
        /// <param name="parent">挂点</param>
        /// <param name="delay">延迟播放的秒数</param>
        public UIVfxPlayer PlayVfx(int vfxId, Transform parent, float delay = 0f)
        {
            return UIVfxPlayer.Play(vfxId, this, parent, delay);
        }

        public void RefocusHudUI()
        {
            // Only forms that asked for a currency bar bring the UIDiamond form forward.
            if (NeedDiamondParam != null)
            {
                GameEntry.UI.RefocusUIForm<UIDiamond>();
            }
        }

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            this.BindUIChildren();
        }

        protected internal override void OnBeforeOpen(object userData)
        {
            base.OnBeforeOpen(userData);
            // Resetting here drops any BeginLoadAsset calls made before the open began.
            m_loadingAssetCount = 0;
            m_waitOpened = true;
            m_openUserData = userData;
            // Fires before assets have loaded, so listeners see the form ahead of OnOpened.
            GameEntry.Event.Fire(this, new OpenUIFormEventArgs(this));
        }

        /// <summary>
        /// 打开且资源加载完成
        /// </summary>
        protected internal virtual void OnOpened(object userData)
        {
        }

        protected internal virtual void OnRefresh(object userData)
        {
        }

        protected internal override void OnClose(object userData)
        {
            // Cleared before base.OnClose, so closing during loading cancels the pending OnOpened,
            // and a form closed while covered won't fire a resume event after reopening.
            m_waitOpened = false;
            m_paused = false;
            base.OnClose(userData);
            GameEntry.Event.Fire(this, new CloseUIFormEventArgs(this));
        }

        protected internal override void OnPause()
        {
            base.OnPause();
            m_paused = true;
            GameEntry.Event.Fire(this, new CoverUIFormEventArgs(this));
        }

        /// <summary>
        /// 打开时框架也会调一次恢复，只有真正暂停过才算恢复
        /// </summary>
        protected internal override void OnResume()
        {
            base.OnResume();
            if (m_paused)
            {
                m_paused = false;
                GameEntry.Event.Fire(this, new ResumeUIFormEventArgs(this));
            }
        }

        protected internal override void OnRefocus(object userData)
        {
            base.OnRefocus(userData);
            // Refocus reuses the subclass's OnRefresh hook with the new userData.
            OnRefresh(userData);
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // With no BeginLoadAsset calls the count is 0, so OnOpened runs on the first OnUpdate
            // after opening.
            if (m_waitOpened && m_loadingAssetCount <= 0)
            {
                m_waitOpened = false;
                OnOpened(m_openUserData);
            }
        }

        protected internal override void OnDepthChanged(int uiGroupDepth, int depthInUIGroup)
        {
            base.OnDepthChanged(uiGroupDepth, depthInUIGroup);
            Depth = uiGroupDepth * DepthFactor + depthInUIGroup;
        }

        protected internal virtual void OnDestroy()
        {
        }
    }
}
