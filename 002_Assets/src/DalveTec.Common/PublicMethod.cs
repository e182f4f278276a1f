/*
 * UI helpers: one reads a rect's fitted size straight after its content changes, and one formats a
 * count of seconds as a day and clock string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalveTec.Common
{
    /// <summary>
    /// 公共方法类
    /// </summary>
    public static class PublicMethod
    {
        /// <summary>
        /// 强制立即刷新
        /// </summary>
        public static Vector2 GetPreferredSize(RectTransform _rect, ContentSizeFitter _fit)
        {
            // Rebuilds the layout now, so LayoutUtility reads sizes from the current content
            // instead of waiting for the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rect);
            return new Vector2(HandleSelfFittingAlongAxis(0, _rect, _fit), HandleSelfFittingAlongAxis(1, _rect, _fit));
        }
        static float HandleSelfFittingAlongAxis(int axis, RectTransform _rect, ContentSizeFitter _fit)
        {
            ContentSizeFitter.FitMode fitting = (axis == 0 ? _fit.horizontalFit : _fit.verticalFit);
            // MinSize reads the minimum size, while PreferredSize and Unconstrained both read the
            // preferred size.
            if (fitting == ContentSizeFitter.FitMode.MinSize)
                return LayoutUtility.GetMinSize(_rect, axis);
            else
                return LayoutUtility.GetPreferredSize(_rect, axis);
        }


        /// <summary>
        /// 工具 计算秒数 转成 t天h时m分s秒
        /// </summary>
        public static string GetViewTime(long _second)
        {
            string res = string.Empty;
            // For example, 90061 seconds gives day 1, hour 1, minute 1 and second 1, printed as "1
            // 1:1:1". Fields are not zero-padded, and the day part appears only for at least one
            // full day.
            int day = (int)(_second / (24 * 60 * 60));
            int hour = (int)((_second % (24 * 60 * 60)) / (60 * 60));
            int minute = (int)((_second % (60 * 60)) / (60));
            int second = (int)(_second % (60));
            if (day > 0)
            {
                res = day + " " + hour + ":" + minute + ":" + second;
            }
            else
            {
                res = hour + ":" + minute + ":" + second;
            }
            return res;
        }
    }
}
