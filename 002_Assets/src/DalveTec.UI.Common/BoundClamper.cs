/*
 * Limits how far a child graphic that is larger than its parent may move. RebuildLayout works out,
 * for each axis, half of how much the scaled child overhangs the parent. Update clamps
 * localPosition to plus or minus that amount every frame. Start computes the bound once; call
 * RebuildLayout again after the child's size or scale, or the parent's size, changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DalveTec.UI.Common
{
    /// <summary>
    /// 把比父节点大的图（剧情场景图）限制在父节点范围内：图的边不会移进父节点里面。
    /// 启用时每帧把本地坐标夹在 [-ClampBound, ClampBound] 内
    /// </summary>
    public class BoundClamper : MonoBehaviour
    {
        /// <summary>
        /// 各轴允许偏离中心的最大距离（本地坐标），图比父节点小的轴为 0
        /// </summary>
        public Vector2 ClampBound { get; private set; }

        private void Start()
        {
            RebuildLayout();
        }

        /// <summary>
        /// 图或父节点尺寸变化后（如换图后 SetNativeSize）重新计算 ClampBound
        /// </summary>
        public void RebuildLayout()
        {
            var self = transform as RectTransform;
            var area = transform.parent as RectTransform;
            // Without a RectTransform on both self and parent the bound is zero, which pins the
            // object at local 0,0.
            if (self == null || area == null)
            {
                ClampBound = Vector2.zero;
                return;
            }

            // The layout is forced first so rect.size reflects the current content rather than the
            // last layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(self);
            Vector2 size = self.rect.size;
            Vector3 scale = self.localScale;
            Vector2 areaSize = area.rect.size;
            // Example: a 1200-wide image at scale 1 in a 1000-wide parent gives (1200 - 1000) / 2
            // = 100, so x stays within [-100, 100]. An image narrower than its parent gives 0.
            ClampBound = new Vector2(
                Math.Max(0f, (size.x * Math.Abs(scale.x) - areaSize.x) / 2f),
                Math.Max(0f, (size.y * Math.Abs(scale.y) - areaSize.y) / 2f));
        }

        private void Update()
        {
            Vector3 position = transform.localPosition;
            Vector2 bound = ClampBound;
            float x = Math.Min(Math.Max(position.x, -bound.x), bound.x);
            float y = Math.Min(Math.Max(position.y, -bound.y), bound.y);
            // The position is written back only when it was actually clamped.
            if (x != position.x || y != position.y)
            {
                transform.localPosition = new Vector3(x, y, position.z);
            }
        }
    }
}
