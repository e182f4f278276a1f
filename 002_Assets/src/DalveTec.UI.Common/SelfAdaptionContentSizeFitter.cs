/*
 * A ContentSizeFitter that reports its own size changes. On every Update it compares sizeDelta
 * with the last value it saw. When they differ it raises OnSizeChanged, which SelfAdaption uses to
 * resize a background.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DalveTec.UI.Common
{
    /// <summary>
    /// 会通知尺寸变化的 ContentSizeFitter，供 SelfAdaption 跟随
    /// </summary>
    public class SelfAdaptionContentSizeFitter : ContentSizeFitter
    {
        private Vector2 m_lastSize;
        /// <summary>
        /// This flag makes the first check fire even when the size equals the zero default of
        /// m_lastSize.
        /// </summary>
        private bool m_hasSize;

        /// <summary>
        /// 自身尺寸变化后发出，参数为新尺寸
        /// </summary>
        public event Action<Vector2> OnSizeChanged;

        public RectTransform RectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>
        /// 当前尺寸（受 Fit 控制的轴为首选尺寸）
        /// </summary>
        public Vector2 Size
        {
            // sizeDelta equals the rect size only when the anchors coincide.
            get { return RectTransform.sizeDelta; }
        }

        private void Update()
        {
            CheckSize();
        }

        /// <summary>
        /// 尺寸变了就通知
        /// </summary>
        public void CheckSize()
        {
            Vector2 size = Size;
            if (m_hasSize && size == m_lastSize)
            {
                return;
            }

            m_hasSize = true;
            m_lastSize = size;
            OnSizeChanged?.Invoke(size);
        }
    }
}
