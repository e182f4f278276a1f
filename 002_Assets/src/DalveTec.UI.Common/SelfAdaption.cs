/*
 * Resizes a background, such as a dialogue bubble, to follow a text driven by a
 * SelfAdaptionContentSizeFitter. Bind records the gap between the background's sizeDelta and the
 * text's size, subscribes to OnSizeChanged and sizes the background once. After that, each size
 * change sets the fitted axes to the text size plus that gap plus the padding on both sides.
 * Rebinding or OnDestroy unsubscribes from the old fitter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalveTec.UI.Common
{
    /// <summary>
    /// 自适应背景（对话气泡等）：跟随绑定文本的尺寸变化调整自身大小。
    /// 只调整文本的 ContentSizeFitter 控制的轴，保持绑定时背景比文本多出的边距，再在两侧各加 padding
    /// </summary>
    public class SelfAdaption : MonoBehaviour
    {
        private SelfAdaptionContentSizeFitter m_fitter;
        private Vector2 m_margin;
        private float m_padding;

        public void Bind(SelfAdaptionContentSizeFitter fitter, float padding = 0f)
        {
            // The previous fitter is unhooked first so that a rebind does not leave two handlers
            // calling Adapt.
            if (m_fitter != null)
            {
                m_fitter.OnSizeChanged -= OnFitterSizeChanged;
            }

            m_fitter = fitter;
            m_padding = padding;
            // Passing null only unbinds, and the current size is kept.
            if (m_fitter == null)
            {
                return;
            }

            var self = transform as RectTransform;
            // Example: a 220x60 background over a 200x40 text gives a margin of 20x20. With
            // padding 5, the background becomes 230x70 right after binding, and 330 wide once the
            // text grows to 300 wide.
            m_margin = self.sizeDelta - m_fitter.Size;
            m_fitter.OnSizeChanged += OnFitterSizeChanged;
            Adapt(m_fitter.Size);
        }

        /// <summary>
        /// Unsubscribing here stops a fitter that outlives this object from calling into it after
        /// it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (m_fitter != null)
            {
                m_fitter.OnSizeChanged -= OnFitterSizeChanged;
                m_fitter = null;
            }
        }

        private void OnFitterSizeChanged(Vector2 size)
        {
            Adapt(size);
        }

        private void Adapt(Vector2 contentSize)
        {
            var self = transform as RectTransform;
            if (self == null)
            {
                return;
            }

            // An axis that the fitter leaves Unconstrained keeps whatever size the background
            // already has.
            if (m_fitter.horizontalFit != ContentSizeFitter.FitMode.Unconstrained)
            {
                self.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentSize.x + m_margin.x + m_padding * 2);
            }
            if (m_fitter.verticalFit != ContentSizeFitter.FitMode.Unconstrained)
            {
                self.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentSize.y + m_margin.y + m_padding * 2);
            }
        }
    }
}
