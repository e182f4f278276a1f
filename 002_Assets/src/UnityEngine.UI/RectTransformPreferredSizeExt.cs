/*
 * Extension that exposes PublicMethod.GetPreferredSize as a RectTransform call; the result comes
 * entirely from that method.
 */
using DalveTec.Common;

namespace UnityEngine.UI
{
    public static class RectTransformPreferredSizeExt
    {
        /// <summary>
        /// 立即刷新布局并取 ContentSizeFitter 控制下的首选尺寸
        /// </summary>
        public static Vector2 GetPreferredSize(this RectTransform rectTransform, ContentSizeFitter fitter)
        {
            return PublicMethod.GetPreferredSize(rectTransform, fitter);
        }
    }
}
