// Stand-in for UnityGameFramework.Runtime (the Game Framework fork): the resource component, reading assets from a folder.
using System;
using System.Collections.Generic;
using System.IO;
using GameFramework.Resource;
using Newtonsoft.Json;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class ResourceComponent : GameFrameworkComponent
    {
        private const string LayoutFolder = "Assets/Prefabs/UI/";

        private readonly Queue<LoadRequest> m_Requests = new Queue<LoadRequest>();
        private readonly Dictionary<string, GameObject> m_Layouts = new Dictionary<string, GameObject>(StringComparer.Ordinal);
        private readonly Dictionary<string, UnityEngine.Object> m_Placeholders = new Dictionary<string, UnityEngine.Object>(StringComparer.Ordinal);
        private string m_RootPath;

        // Folder that asset names such as "Assets/Data/Configs/X.json" are relative to.
        public string RootPath
        {
            get { return string.IsNullOrEmpty(m_RootPath) ? Directory.GetCurrentDirectory() : m_RootPath; }
            set { m_RootPath = value; }
        }

        /// <summary>
        /// This stub always returns 0, whatever is loaded, while the library's component reports
        /// the internal resource version of its resource manager.
        /// </summary>
        public int InternalResourceVersion
        {
            get { return 0; }
        }

        public string GameServerUrl { get; set; }

        public string ChangeName { get; set; }

        public void LoadAsset(string assetName, LoadAssetCallbacks loadAssetCallbacks)
        {
            LoadAsset(assetName, null, loadAssetCallbacks);
        }

        public void LoadAsset(string assetName, Type assetType, LoadAssetCallbacks loadAssetCallbacks)
        {
            // This stub throws ArgumentException and ArgumentNullException, while the library's
            // resource manager throws a GameFrameworkException for an empty name or null
            // callbacks.
            if (string.IsNullOrEmpty(assetName))
            {
                throw new ArgumentException("Asset name is invalid.", nameof(assetName));
            }

            if (loadAssetCallbacks == null)
            {
                throw new ArgumentNullException(nameof(loadAssetCallbacks));
            }

            m_Requests.Enqueue(new LoadRequest(assetName, assetType, loadAssetCallbacks));
        }

        public void UnloadAsset(object asset)
        {
        }

        private void Update()
        {
            int count = m_Requests.Count;
            for (int i = 0; i < count; i++)
            {
                Answer(m_Requests.Dequeue());
            }
        }

        private void Answer(LoadRequest request)
        {
            string path = Path.Combine(RootPath, request.AssetName);
            string extension = Path.GetExtension(request.AssetName).ToLowerInvariant();
            bool layout = extension == ".prefab";
            bool json = extension == ".asset" || (request.AssetType != null && typeof(ScriptableObject).IsAssignableFrom(request.AssetType));
            bool text = extension == ".json" || extension == ".txt" || request.AssetType == typeof(TextAsset);
            bool exists = File.Exists(path);

            // Form and item layouts are data; other prefabs (VFX, character models) are art when they are not shipped.
            bool art = (!layout && !json && !text) || (layout && !exists && !request.AssetName.Replace('\\', '/').StartsWith(LayoutFolder, StringComparison.OrdinalIgnoreCase));
            object asset;
            if (art)
            {
                asset = GetPlaceholder(request.AssetName, request.AssetType);
            }
            else if (!exists)
            {
                Fail(request, LoadResourceStatus.NotExist, "Can not find asset '" + request.AssetName + "' at '" + path + "'.");
                return;
            }
            else
            {
                try
                {
                    asset = layout ? LoadLayout(path) : json ? ReadJson(path, request.AssetType) : new TextAsset(File.ReadAllText(path));
                }
                catch (Exception exception)
                {
                    Fail(request, LoadResourceStatus.AssetError, "Can not read asset '" + request.AssetName + "': " + exception.Message);
                    return;
                }
            }

            try
            {
                // This stub always reports a duration of 0 and null user data, while the library
                // passes the measured load time and the caller's user data.
                request.Callbacks.LoadAssetSuccessCallback?.Invoke(request.AssetName, asset, 0f, null);
            }
            catch (Exception exception)
            {
                Debug.LogError("Load asset '" + request.AssetName + "' success callback failed: " + exception);
            }
        }

        private GameObject LoadLayout(string path)
        {
            string key = Path.GetFullPath(path);
            GameObject layout;
            if (!m_Layouts.TryGetValue(key, out layout) || layout == null)
            {
                layout = Host.LoadLayout(key);
                m_Layouts[key] = layout;
            }

            return layout;
        }

        private static object ReadJson(string path, Type assetType)
        {
            string text = File.ReadAllText(path);
            if (assetType != null && typeof(ScriptableObject).IsAssignableFrom(assetType))
            {
                ScriptableObject instance = ScriptableObject.CreateInstance(assetType);
                JsonConvert.PopulateObject(text, instance);
                return instance;
            }

            return JsonConvert.DeserializeObject(text, assetType ?? typeof(object));
        }

        private object GetPlaceholder(string assetName, Type assetType)
        {
            string key = (assetType == typeof(Sprite) ? "sprite:" : "object:") + assetName;
            UnityEngine.Object placeholder;
            if (!m_Placeholders.TryGetValue(key, out placeholder) || placeholder == null)
            {
                string name = Path.GetFileNameWithoutExtension(assetName);
                if (assetType == typeof(Sprite))
                {
                    placeholder = Host.CreateBlankSprite(name);
                }
                else
                {
                    placeholder = Host.CreatePrefab(name);
                }

                m_Placeholders[key] = placeholder;
            }

            return placeholder;
        }

        private static void Fail(LoadRequest request, LoadResourceStatus status, string errorMessage)
        {
            if (request.Callbacks.LoadAssetFailureCallback == null)
            {
                Debug.LogError(errorMessage);
                return;
            }

            try
            {
                request.Callbacks.LoadAssetFailureCallback(request.AssetName, status, errorMessage, null);
            }
            catch (Exception exception)
            {
                Debug.LogError("Load asset '" + request.AssetName + "' failure callback failed: " + exception);
            }
        }

        private struct LoadRequest
        {
            public LoadRequest(string assetName, Type assetType, LoadAssetCallbacks callbacks)
            {
                AssetName = assetName;
                AssetType = assetType;
                Callbacks = callbacks;
            }

            public string AssetName { get; }

            public Type AssetType { get; }

            public LoadAssetCallbacks Callbacks { get; }
        }
    }
}
