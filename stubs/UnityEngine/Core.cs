// Stand-in for UnityEngine (Unity engine): Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string m_name = string.Empty;
        internal bool m_destroyed;

        public string name
        {
            get => GetObjectName();
            set => SetObjectName(value);
        }

        internal virtual string GetObjectName() => m_name;

        internal virtual void SetObjectName(string value) => m_name = value ?? string.Empty;

        // A destroyed object compares equal to null, like Unity's native objects.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null;
            bool yNull = y is null;
            if (xNull && yNull)
            {
                return true;
            }
            if (yNull)
            {
                return x.m_destroyed;
            }
            if (xNull)
            {
                return y.m_destroyed;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !(exists is null) && !exists.m_destroyed;

        /// <summary>
        /// Compares references only, so a destroyed object's Equals(null) is false here while the
        /// == operator above says true; Unity's Equals gives the same answer as ==.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => m_destroyed ? "null" : $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is null || original.m_destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            return (T)Engine.Instantiate(original);
        }

        // Deferred to the end of the current frame (Host.Step).
        public static void Destroy(Object obj)
        {
            if (!(obj is null) && !obj.m_destroyed)
            {
                Engine.QueueDestroy(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!(obj is null) && !obj.m_destroyed)
            {
                Engine.DestroyNow(obj);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal readonly RectTransform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_live;
        internal bool m_destroying;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            if (components != null)
            {
                foreach (Type type in components)
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            // Every GameObject gets a RectTransform, so GetComponent<RectTransform>() never comes
            // back null here, whereas a plain new GameObject in Unity has only a Transform.
            m_transform = new RectTransform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (live)
            {
                Engine.MakeLive(this);
            }
        }

        public GameObject gameObject => this;

        public Transform transform => m_transform;

        public int layer { get; set; }

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf)
                {
                    return false;
                }
                Transform parent = m_transform.m_parent;
                return parent is null || parent.m_gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value)
            {
                return;
            }
            bool wasActive = m_live && activeInHierarchy;
            m_activeSelf = value;
            bool isActive = m_live && activeInHierarchy;
            if (!wasActive && isActive)
            {
                Engine.Activate(this);
            }
            else if (wasActive && !isActive)
            {
                Engine.Deactivate(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError($"AddComponent: {componentType} is not a concrete Component type (on '{name}').");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return m_transform;
            }
            Component component = Engine.CreateComponent(componentType);
            Engine.Attach(this, component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
            {
                if (component is T match)
                {
                    return match;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component component in m_components)
            {
                if (component is T match)
                {
                    result.Add(match);
                }
            }
            return result.ToArray();
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        // Like Unity's default (includeInactive false): only objects active in hierarchy, depth first.
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in m_transform.m_children)
            {
                found = child.m_gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; !(t is null); t = t.m_parent)
            {
                if (!t.m_gameObject.activeInHierarchy)
                {
                    continue;
                }
                T found = t.m_gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var result = new List<T>();
            if (activeInHierarchy)
            {
                CollectInChildren(result);
            }
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result)
        {
            foreach (Component component in m_components)
            {
                if (component is T match)
                {
                    result.Add(match);
                }
            }
            foreach (Transform child in m_transform.m_children)
            {
                if (child.m_gameObject.m_activeSelf)
                {
                    child.m_gameObject.CollectInChildren(result);
                }
            }
        }

        // Active objects of the live scene only, like Unity.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.LiveObjects)
            {
                // Names are compared whole, whereas Unity treats a name containing '/' as a path
                // down the hierarchy, which this loop does not.
                if (!go.m_destroyed && go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;

        public Transform transform => m_gameObject?.m_transform;

        internal override string GetObjectName() => m_gameObject is null ? base.GetObjectName() : m_gameObject.name;

        internal override void SetObjectName(string value)
        {
            if (!(m_gameObject is null))
            {
                m_gameObject.name = value;
            }
            else
            {
                base.SetObjectName(value);
            }
        }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);

        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();

        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        internal bool m_awoken;
        internal bool m_enabledState;
        internal bool m_started;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                Engine.OnEnabledChanged(this);
            }
        }

        // True between OnEnable and OnDisable of a live object.
        public bool isActiveAndEnabled => m_enabledState && !m_destroyed;

        // Engine-side hooks of the stand-in's own built-in behaviours.
        internal virtual void OnEngineAwake()
        {
        }

        internal virtual void OnEngineEnable()
        {
        }

        internal virtual void OnEngineDisable()
        {
        }

        internal virtual void OnEngineDestroy()
        {
        }

        // MonoBehaviour sends the message to the user's method found by reflection.
        internal virtual void SendMessageInternal(Message message)
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_owner == this)
            {
                routine.m_done = true;
            }
        }

        public void StopCoroutine(IEnumerator routine) => Coroutine.Stop(this, routine);

        public void StopAllCoroutines() => Coroutine.StopAll(this);

        internal override void SendMessageInternal(Message message) => Messages.Send(this, message);
    }
}
