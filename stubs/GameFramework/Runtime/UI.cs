// Stand-in for UnityGameFramework.Runtime (the Game Framework fork): UI component, UI groups, UIForm and UIFormLogic.
using System;
using System.Collections.Generic;
using System.IO;
using GameFramework.Resource;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityGameFramework.Runtime
{
    public sealed class UIComponent : GameFrameworkComponent
    {
        private readonly List<Group> m_Groups = new List<Group>();
        private readonly Dictionary<int, string> m_Loading = new Dictionary<int, string>();
        private readonly HashSet<int> m_ReleaseOnLoad = new HashSet<int>();
        private readonly Dictionary<string, List<UIForm>> m_Closed = new Dictionary<string, List<UIForm>>(StringComparer.Ordinal);
        private Transform m_InstanceRoot;
        private int m_Serial;

        public EventSystem EventSystem { get; set; }

        // The fork's switch for input on forms; the host's input respects it.
        public bool UIEventEnabled { get; private set; } = true;

        public void EnableUIEvent()
        {
            UIEventEnabled = true;
        }

        public void DisableUIEvent()
        {
            UIEventEnabled = false;
        }

        public bool AddUIGroup(string uiGroupName, int depth)
        {
            if (string.IsNullOrEmpty(uiGroupName) || FindGroup(uiGroupName) != null)
            {
                return false;
            }

            if (m_InstanceRoot == null)
            {
                m_InstanceRoot = new GameObject("UI Form Instances").transform;
                m_InstanceRoot.SetParent(transform);
            }

            GameObject root = new GameObject("UI Group - " + uiGroupName);
            root.transform.SetParent(m_InstanceRoot);
            m_Groups.Add(new Group(uiGroupName, depth, root.transform));
            return true;
        }

        public int OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm, object userData, Type uiFormLogicType)
        {
            Group group = FindGroup(uiGroupName);
            if (group == null)
            {
                // This stub logs and returns -1, while the library throws a GameFrameworkException
                // when the UI group does not exist.
                Debug.LogError("UI group '" + uiGroupName + "' does not exist; can not open '" + uiFormAssetName + "'.");
                return -1;
            }

            int serialId = ++m_Serial;
            List<UIForm> closed;
            if (m_Closed.TryGetValue(uiFormAssetName, out closed))
            {
                while (closed.Count > 0)
                {
                    UIForm reused = closed[closed.Count - 1];
                    closed.RemoveAt(closed.Count - 1);
                    if (reused != null)
                    {
                        InternalOpen(serialId, uiFormAssetName, group, pauseCoveredUIForm, userData, uiFormLogicType, reused.gameObject, false);
                        return serialId;
                    }
                }
            }

            ResourceComponent resource = GetComponent<ResourceComponent>();
            if (resource == null)
            {
                Debug.LogError("No ResourceComponent beside the UIComponent; can not open '" + uiFormAssetName + "'.");
                return -1;
            }

            m_Loading.Add(serialId, uiFormAssetName);
            resource.LoadAsset(uiFormAssetName, typeof(GameObject), new LoadAssetCallbacks(
                (assetName, asset, duration, ud) =>
                {
                    if (m_ReleaseOnLoad.Remove(serialId))
                    {
                        return;
                    }

                    m_Loading.Remove(serialId);
                    GameObject prefab = asset as GameObject;
                    if (prefab == null)
                    {
                        Debug.LogError("UI form asset '" + assetName + "' is not a GameObject.");
                        return;
                    }

                    // The prefab is instantiated directly, with no object pool or UI form helper.
                    // Closed forms are kept in m_Closed for reuse, where the library's component
                    // keeps them in an object pool.
                    GameObject instance = UnityEngine.Object.Instantiate(prefab);
                    instance.name = Path.GetFileNameWithoutExtension(assetName);
                    // This stub fires no event on success, while the library's component by
                    // default fires an OpenUIFormSuccess event through the event component.
                    InternalOpen(serialId, assetName, group, pauseCoveredUIForm, userData, uiFormLogicType, instance, true);
                },
                (assetName, status, errorMessage, ud) =>
                {
                    if (m_ReleaseOnLoad.Remove(serialId))
                    {
                        return;
                    }

                    m_Loading.Remove(serialId);
                    // This stub only logs the failure, while the library's component by default
                    // fires an OpenUIFormFailure event through the event component.
                    Debug.LogError("Open UI form '" + assetName + "' failed (" + status + "): " + errorMessage);
                }));
            return serialId;
        }

        public UIForm GetUIForm(string uiFormAssetName)
        {
            foreach (Group group in m_Groups)
            {
                foreach (UIForm form in group.Forms)
                {
                    if (form.UIFormAssetName == uiFormAssetName)
                    {
                        return form;
                    }
                }
            }

            return null;
        }

        public bool HasUIForm(string uiFormAssetName)
        {
            return GetUIForm(uiFormAssetName) != null;
        }

        public bool IsLoadingUIForm(string uiFormAssetName)
        {
            return m_Loading.ContainsValue(uiFormAssetName);
        }

        public UIForm[] GetAllLoadedUIForms()
        {
            List<UIForm> forms = new List<UIForm>();
            foreach (Group group in m_Groups)
            {
                forms.AddRange(group.Forms);
            }

            return forms.ToArray();
        }

        public void CloseUIForm(UIForm uiForm)
        {
            CloseUIForm(uiForm, null);
        }

        public void CloseUIForm(UIForm uiForm, object userData)
        {
            Group group = uiForm == null ? null : FindGroup(uiForm.UIGroupName);
            if (group == null || !group.Forms.Contains(uiForm))
            {
                // This stub logs a warning and returns, while the library throws a
                // GameFrameworkException for a null form or for one that its group does not hold.
                Debug.LogWarning("Can not close UI form '" + (uiForm == null ? "null" : uiForm.UIFormAssetName) + "': it is not open.");
                return;
            }

            if (!uiForm.Covered)
            {
                uiForm.Covered = true;
                uiForm.Logic.OnCover();
            }

            if (!uiForm.Paused)
            {
                uiForm.Paused = true;
                uiForm.Logic.OnPause();
            }

            group.Forms.Remove(uiForm);
            uiForm.Logic.OnClose(userData);
            Refresh(group);

            List<UIForm> closed;
            if (!m_Closed.TryGetValue(uiForm.UIFormAssetName, out closed))
            {
                closed = new List<UIForm>();
                m_Closed.Add(uiForm.UIFormAssetName, closed);
            }

            closed.Add(uiForm);
        }

        public void CloseAllLoadedUIForms()
        {
            foreach (UIForm form in GetAllLoadedUIForms())
            {
                CloseUIForm(form, null);
            }
        }

        public void CloseAllLoadingUIForms()
        {
            foreach (int serialId in m_Loading.Keys)
            {
                m_ReleaseOnLoad.Add(serialId);
            }

            m_Loading.Clear();
        }

        public void RefocusUIForm(UIForm uiForm)
        {
            RefocusUIForm(uiForm, null);
        }

        public void RefocusUIForm(UIForm uiForm, object userData)
        {
            Group group = uiForm == null ? null : FindGroup(uiForm.UIGroupName);
            if (group == null || !group.Forms.Contains(uiForm))
            {
                // This stub logs a warning and returns, while the library throws a
                // GameFrameworkException for a null form or for one that its group cannot find.
                Debug.LogWarning("Can not refocus UI form '" + (uiForm == null ? "null" : uiForm.UIFormAssetName) + "': it is not open.");
                return;
            }

            group.Forms.Remove(uiForm);
            group.Forms.Insert(0, uiForm);
            Refresh(group);
            uiForm.Logic.OnRefocus(userData);
        }

        private void Update()
        {
            float elapseSeconds = Time.deltaTime;
            float realElapseSeconds = Time.unscaledDeltaTime;
            foreach (Group group in m_Groups.ToArray())
            {
                foreach (UIForm form in group.Forms.ToArray())
                {
                    if (form == null)
                    {
                        group.Forms.Remove(form);
                        continue;
                    }

                    if (form.Paused || !group.Forms.Contains(form))
                    {
                        continue;
                    }

                    form.Logic.OnUpdate(elapseSeconds, realElapseSeconds);
                }
            }
        }

        private void InternalOpen(int serialId, string assetName, Group group, bool pauseCoveredUIForm, object userData, Type logicType, GameObject instance, bool isNewInstance)
        {
            Component component = instance.GetComponent(logicType);
            if (component == null)
            {
                component = instance.AddComponent(logicType);
            }

            UIFormLogic logic = component as UIFormLogic;
            if (logic == null)
            {
                Debug.LogError("UI form logic type '" + logicType + "' is not a UIFormLogic.");
                return;
            }

            UIForm form = instance.GetComponent<UIForm>();
            if (form == null)
            {
                form = instance.AddComponent<UIForm>();
            }

            instance.transform.SetParent(group.Root);
            form.Setup(serialId, assetName, group.Name, pauseCoveredUIForm, logic);
            if (isNewInstance)
            {
                logic.OnInit(userData);
            }

            form.Paused = true;
            form.Covered = true;
            group.Forms.Insert(0, form);
            logic.OnBeforeOpen(userData);
            logic.OnOpen(userData);
            Refresh(group);
        }

        // As upstream UIGroup.Refresh: from the top down, the first form is revealed, the ones below are covered,
        // and every form below one that pauses covered forms is paused.
        private static void Refresh(Group group)
        {
            bool pause = false;
            bool cover = false;
            int depth = group.Forms.Count;
            foreach (UIForm form in group.Forms.ToArray())
            {
                if (!group.Forms.Contains(form))
                {
                    continue;
                }

                form.ChangeDepth(group.Depth, depth--);
                if (pause)
                {
                    if (!form.Covered)
                    {
                        form.Covered = true;
                        form.Logic.OnCover();
                    }

                    if (!form.Paused)
                    {
                        form.Paused = true;
                        form.Logic.OnPause();
                    }

                    continue;
                }

                if (form.Paused)
                {
                    form.Paused = false;
                    form.Logic.OnResume();
                }

                if (form.PauseCoveredUIForm)
                {
                    pause = true;
                }

                if (cover)
                {
                    if (!form.Covered)
                    {
                        form.Covered = true;
                        form.Logic.OnCover();
                    }
                }
                else
                {
                    if (form.Covered)
                    {
                        form.Covered = false;
                        form.Logic.OnReveal();
                    }

                    cover = true;
                }
            }
        }

        private Group FindGroup(string name)
        {
            foreach (Group group in m_Groups)
            {
                if (group.Name == name)
                {
                    return group;
                }
            }

            return null;
        }

        private sealed class Group
        {
            public Group(string name, int depth, Transform root)
            {
                Name = name;
                Depth = depth;
                Root = root;
            }

            public string Name { get; }

            public int Depth { get; }

            public Transform Root { get; }

            // Index 0 is the top of the group.
            public List<UIForm> Forms { get; } = new List<UIForm>();
        }
    }

    public sealed class UIForm : MonoBehaviour
    {
        public UIFormLogic Logic { get; private set; }

        public int SerialId { get; private set; }

        public string UIFormAssetName { get; private set; }

        public string UIGroupName { get; private set; }

        public int DepthInUIGroup { get; private set; }

        public bool PauseCoveredUIForm { get; private set; }

        internal bool Paused { get; set; }

        internal bool Covered { get; set; }

        internal void Setup(int serialId, string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm, UIFormLogic logic)
        {
            SerialId = serialId;
            UIFormAssetName = uiFormAssetName;
            UIGroupName = uiGroupName;
            PauseCoveredUIForm = pauseCoveredUIForm;
            Logic = logic;
        }

        internal void ChangeDepth(int uiGroupDepth, int depthInUIGroup)
        {
            DepthInUIGroup = depthInUIGroup;
            Logic.OnDepthChanged(uiGroupDepth, depthInUIGroup);
        }
    }

    public abstract class UIFormLogic : MonoBehaviour
    {
        private bool m_Visible;

        public UIForm UIForm
        {
            get { return GetComponent<UIForm>(); }
        }

        public bool Available { get; private set; }

        public bool Visible
        {
            get
            {
                return m_Visible;
            }
            // This stub sets the flag and the GameObject's active state on every call. The
            // library's setter ignores the change with a warning when the form is not available,
            // and does nothing when the value is unchanged.
            set
            {
                m_Visible = value;
                gameObject.SetActive(value);
            }
        }

        protected internal virtual void OnInit(object userData)
        {
        }

        // The fork's hook: called right before OnOpen, whether or not the form's OnOpen calls base.OnOpen.
        protected internal virtual void OnBeforeOpen(object userData)
        {
        }

        protected internal virtual void OnOpen(object userData)
        {
            Available = true;
            Visible = true;
        }

        protected internal virtual void OnClose(object userData)
        {
            Visible = false;
            Available = false;
        }

        protected internal virtual void OnPause()
        {
            Visible = false;
        }

        protected internal virtual void OnResume()
        {
            Visible = true;
        }

        protected internal virtual void OnCover()
        {
        }

        protected internal virtual void OnReveal()
        {
        }

        protected internal virtual void OnRefocus(object userData)
        {
        }

        protected internal virtual void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
        }

        protected internal virtual void OnDepthChanged(int uiGroupDepth, int depthInUIGroup)
        {
        }
    }
}
