/*
 * Extension helpers on the UI component and on Image and RawImage. They build fixed asset paths
 * from a form type's name or a sprite name, then look up, open, close or refocus forms, or load
 * sprites asynchronously through the resource system. Form lookups build the path from the type's
 * Name, so a form class must share its prefab's file name. Icon helpers go from item id to icon id
 * through ItemConfig, from icon id to a resource name through IconConfig, and from that name to a
 * sprite path, then apply the sprite in the load callback.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Resource;
using UnityGameFramework.Runtime;

namespace GarviRio
{
    using DalveTec.UI;
    using Config;

    public static class UIExt
    {
        static LoadAssetFailureCallback OnLoadFailure;

        /// <summary>
        /// For example, "Foo" becomes "Assets/Prefabs/UI/Foo.prefab".
        /// </summary>
        public static string GetUIAssetPath(string name)
        {
            return $"Assets/Prefabs/UI/{name}.prefab";
        }

        public static string GetSpriteAssetPath(string name)
        {
            // For example, "Foo" becomes "Assets/Art/Sprite/Foo.png".
            return $"Assets/Art/Sprite/{name}.png";
        }

        /// <summary>
        /// Queries GameEntry.UI, not the ui argument, and returns the form's Logic as T, or null
        /// when the form is not found or Logic is not a T.
        /// </summary>
        public static T GetUIForm<T>(this UIComponent ui) where T : UGuiForm
        {
            var path = GetUIAssetPath(typeof(T).Name);
            return GameEntry.UI.GetUIForm(path)?.Logic as T;
        }

        public static UGuiForm GetUIForm(this UIComponent ui, Type t)
        {
            var path = GetUIAssetPath(t.Name);
            return GameEntry.UI.GetUIForm(path)?.Logic as UGuiForm;
        }

        public static bool IsUIOpened(this UIComponent ui, Type t)
        {
            var path = GetUIAssetPath(t.Name);
            // Returns false when no form exists at the path; otherwise it tells whether the Logic
            // component is active and enabled.
            return GameEntry.UI.GetUIForm(path)?.Logic.isActiveAndEnabled ?? false;
        }

        public static bool IsUIOpened<T>(this UIComponent ui) where T : UGuiForm
        {
            var path = GetUIAssetPath(typeof(T).Name);
            return GameEntry.UI.GetUIForm(path)?.Logic.isActiveAndEnabled ?? false;
        }

        public static bool AddUIGroup(this UIComponent ui, UIGroup uiGroup)
        {
            // Uses the enum's name as the group name and its integer value as the depth.
            return ui.AddUIGroup(uiGroup.ToString(), (int)uiGroup);
        }

        public static void OpenUIForm<T>(this UIComponent ui)
        {
            // The shorter overloads fill in UIGroup.Default, pauseCovered true and userData null
            // wherever an argument is missing.
            ui.OpenUIForm<T>(UIGroup.Default);
        }

        public static void OpenUIForm<T>(this UIComponent ui, UIGroup group)
        {
            ui.OpenUIForm<T>(group, true, null);
        }

        public static void OpenUIForm<T>(this UIComponent ui, UIGroup group, bool pauseCovered)
        {
            ui.OpenUIForm<T>(group, pauseCovered, null);
        }

        public static void OpenUIForm<T>(this UIComponent ui, UIGroup group, object userData)
        {
            ui.OpenUIForm<T>(group, true, userData);
        }

        public static void OpenUIForm<T>(this UIComponent ui, object userData)
        {
            ui.OpenUIForm<T>(UIGroup.Default, true, userData);
        }

        public static void CloseUIForm<T>(this UIComponent ui) where T : UGuiForm
        {
            // Does nothing when the form is not open.
            T uiForm = ui.GetUIForm<T>();
            if (uiForm == null)
                return;
            uiForm.Close();
        }

        public static void RefocusUIForm<T>(this UIComponent ui) where T : UGuiForm
        {
            T uiForm = GetUIForm<T>(GameEntry.UI);
            if (uiForm != null)
            {
                ui.RefocusUIForm(uiForm.UIForm);
            }
        }

        /// <summary>
        /// Loads the prefab at the UI path and gives the callback a new, active, unparented
        /// instance, not the prefab itself. Each call makes another instance.
        /// </summary>
        public static void LoadUIPrefab(this UIComponent ui,string _name, Action<string, GameObject, float, object>_loadResult=null)
        {
            GameEntry.Resource.LoadAsset(GetUIAssetPath(_name), typeof(object), new LoadAssetCallbacks((assetName, asset, duration, userData) =>
            {
                GameObject go=GameObject.Instantiate(asset as GameObject);
                go.SetActive(true);
                _loadResult?.Invoke(assetName,go, duration, userData);
            }));
        }

        public static void OpenUIForm<T>(this UIComponent ui, UIGroup group, bool pauseCovered, object userData)
        {
            string path = GetUIAssetPath(typeof(T).Name);
            // A form already loading or open is left as is, and this call's group, pauseCovered
            // and userData are dropped, so repeated opens create no duplicates.
            if(ui.IsLoadingUIForm(path))
            {
                return;
            }

            if (ui.HasUIForm(path))
            {
                return;
            }
            ui.OpenUIForm($"{path}", group.ToString(), pauseCovered, userData, typeof(T));
        }

        /// <summary>
        /// Loads the form's prefab without opening it. Only a success callback is supplied, so
        /// onFinish runs only after a successful load.
        /// </summary>
        public static void LoadUIForm(this UIComponent ui, Type uiType, Action onFinish)
        {
            string path = GetUIAssetPath(uiType.Name);
            GameEntry.Resource.LoadAsset(path, new LoadAssetCallbacks((assetName, asset, duration, userData) =>
            {
                onFinish?.Invoke();
            }));
        }

        public static void ChangeToItemIcon(this Image image, int itemID)
        {
            ItemConfig.Record itemLineData = ItemConfig.FindConfigByid(itemID);
            // An icon id of 0 leaves the image unchanged.
            if (itemLineData.icon == 0)
                return;

            var iconData = IconConfig.FindConfigByid(itemLineData.icon);
            if (iconData == null)
            {
                Debug.LogError($"Item\'{itemLineData.id}\'的icon\'{itemLineData.icon}\'在Icon表中找不到");
                return;
            }

            if (string.IsNullOrEmpty(iconData.resource))
            {
                Debug.LogError($"IconConfig\'{iconData.id}\'的resource为空");
                return;
            }

            // Goes through the name-based overload, so the sprite is applied later, in the load
            // callback.
            image.ChangeSprite(iconData.resource);
        }

        public static void ChangeSprite(this RawImage image, int iconId, Action callback = null)
        {
            IconConfig.Record configData = IconConfig.FindConfigByid(iconId);
            if (configData == null)
            {
                Debug.LogError($"ChangeSprite失败,IconConfig找不到:{iconId}");
                return;
            }

            if (string.IsNullOrEmpty(configData.resource))
            {
                Debug.LogError($"IconConfig\'{configData.id}\'的resource为空");
                return;
            }

            // The callback is passed on and runs only after the asynchronous load, never when the
            // config checks above return early.
            image.ChangeSprite(configData.resource, callback);
        }

        public static void ChangeSprite(this Image image, int iconId, Action callback = null)
        {
            IconConfig.Record configData = IconConfig.FindConfigByid(iconId);
            if (configData == null)
            {
                Debug.LogError($"ChangeSprite失败,IconConfig找不到:{iconId}");
                return;
            }

            if (string.IsNullOrEmpty(configData.resource))
            {
                Debug.LogError($"IconConfig\'{configData.id}\'的resource为空");
                return;
            }

            image.ChangeSprite(configData.resource, callback);
        }

        public static void ChangeSprite(this RawImage image, string spriteName, Action callback = null)
        {
            string path = $"{GetSpriteAssetPath(spriteName)}";
            GameEntry.Resource.LoadAsset(path, typeof(Sprite), new LoadAssetCallbacks((assetName, asset, duration, ud) =>
            {
                // The image may be destroyed before the load finishes; then nothing is applied and
                // the callback is skipped. A failed sprite cast still runs the callback.
                if (image != null)
                {
                    var sprite = asset as Sprite;
                    if (sprite == null)
                    {
                        Debug.LogError($"加载图片失败:{spriteName}");
                    }
                    else
                    {
                        // RawImage takes the sprite's whole texture, so the image shows the full
                        // texture, not just the sprite's rect.
                        image.texture = sprite.texture;
                    }
                    callback?.Invoke();
                }
            }));
        }

        public static void ChangeSprite(this Image image, string spriteName, Action callback = null)
        {
            string path = $"{GetSpriteAssetPath(spriteName)}";
            GameEntry.Resource.LoadAsset(path, typeof(Sprite), new LoadAssetCallbacks((assetName, asset, duration, ud) =>
            {
                if (image != null)
                {
                    var sprite = asset as Sprite;
                    if (sprite == null)
                    {
                        Debug.LogError($"加载图片失败:{spriteName}");
                    }
                    else
                    {
                        // Same flow as the RawImage version, except the Sprite is assigned
                        // directly.
                        image.sprite = sprite;
                    }
                    callback?.Invoke();
                }
            }));
        }

        /// <summary>
        /// Unlike ChangeToItemIcon, this sets overrideSprite, which Image draws instead of sprite
        /// while leaving sprite itself unchanged.
        /// </summary>
        public static void OverrideToItemIcon(this Image image, int itemID)
        {
            ItemConfig.Record itemConfig = ItemConfig.FindConfigByid(itemID);
            if (itemConfig.icon == 0)
                return;

            var iconData = IconConfig.FindConfigByid(itemConfig.icon);
            if (iconData == null)
            {
                Debug.LogError($"Item\'{itemConfig.id}\'的icon\'{itemConfig.icon}\'在Icon表中找不到");
                return;
            }
            image.OverrideSprite(iconData.resource);
        }

        public static void OverrideSprite(this Image image, string spriteName)
        {
            string path = $"{GetSpriteAssetPath(spriteName)}";
            // This loader also passes a failure callback, which logs the load status.
            GameEntry.Resource.LoadAsset(path, typeof(Sprite), new LoadAssetCallbacks((assetName, asset, duration, ud) =>
            {
                if (image != null)
                {
                    var sprite = asset as Sprite;
                    if (sprite == null)
                    {
                        Debug.LogError($"加载图片失败:{assetName}");
                    }
                    else
                    {
                        image.overrideSprite = sprite;
                    }
                }
            }, (string assetName, LoadResourceStatus status, string errorMessage, object userData) =>
            {
                Debug.LogError($"加载图片失败:{assetName},status:{status}");
            }));
        }
    }
}
