using System;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace GarviRio
{
    public static class UIComponentSpriteExt
    {
        /// <summary>
        /// 把 IconConfig 里的图标加载到 image 上，加载完回调 callback
        /// </summary>
        public static void ChangeSprite(this UIComponent ui, Image image, int iconId, Action callback = null)
        {
            UIExt.ChangeSprite(image, iconId, callback);
        }
    }
}
