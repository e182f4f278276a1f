// Stand-in for UnityEngine (Unity engine): the scene, the MonoBehaviour messages (Awake, OnEnable, Start, Update,
// FixedUpdate, OnDisable, OnDestroy, OnApplicationPause), deferred destruction, Instantiate and the frame loop behind Host.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Only these seven messages come from the frame loop, and OnApplicationPause comes from Pause;
    /// LateUpdate, OnGUI and the physics and collision messages are never called in this stub,
    /// unlike Unity, which calls them.
    /// </summary>
    internal enum Message
    {
        Awake,
        OnEnable,
        Start,
        Update,
        FixedUpdate,
        OnDisable,
        OnDestroy,
    }

    // Finds the Unity messages a MonoBehaviour subclass declares, on any access level.
    internal static class Messages
    {
        private static readonly Dictionary<Type, MethodInfo[]> s_cache = new Dictionary<Type, MethodInfo[]>();
        private static readonly string[] s_names = Enum.GetNames(typeof(Message));

        internal static MethodInfo Find(Type type, string name, Type stopAt)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != stopAt; t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (method != null && !method.IsGenericMethodDefinition)
                {
                    return method;
                }
            }
            return null;
        }

        internal static void Send(MonoBehaviour target, Message message)
        {
            Type type = target.GetType();
            if (!s_cache.TryGetValue(type, out MethodInfo[] methods))
            {
                methods = new MethodInfo[s_names.Length];
                for (int i = 0; i < s_names.Length; i++)
                {
                    methods[i] = Find(type, s_names[i], typeof(MonoBehaviour));
                }
                s_cache[type] = methods;
            }
            MethodInfo method = methods[(int)message];
            if (method == null)
            {
                return;
            }
            object result = Engine.Invoke(method, target);
            if (message == Message.Start && result is IEnumerator routine)
            {
                target.StartCoroutine(routine);
            }
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> LiveObjects = new List<GameObject>();
        private static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        private static readonly List<Object> s_pendingDestroy = new List<Object>();
        internal static int FrameCount;

        internal static object Invoke(MethodInfo method, object target, params object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, $"{method.DeclaringType?.Name}.{method.Name}");
                return null;
            }
        }

        private static void Safe(Action action, Behaviour owner, string what)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e, $"{owner.GetType().Name}.{what}");
            }
        }

        // ---- scene membership and activation ----

        internal static void MakeLive(GameObject go)
        {
            if (go.m_live)
            {
                return;
            }
            go.m_live = true;
            LiveObjects.Add(go);
            foreach (Component component in go.m_components)
            {
                if (component is Behaviour behaviour)
                {
                    s_behaviours.Add(behaviour);
                }
            }
            foreach (Transform child in go.m_transform.m_children)
            {
                MakeLive(child.m_gameObject);
            }
        }

        internal static Component CreateComponent(Type type)
        {
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return (Component)RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        internal static void Attach(GameObject go, Component component)
        {
            component.m_gameObject = go;
            go.m_components.Add(component);
            if (go.m_live && component is Behaviour behaviour)
            {
                s_behaviours.Add(behaviour);
                if (go.activeInHierarchy)
                {
                    Wake(behaviour);
                }
            }
        }

        private static void Wake(Behaviour b)
        {
            GameObject go = b.m_gameObject;
            if (!b.m_awoken && !b.m_destroyed)
            {
                b.m_awoken = true;
                Safe(b.OnEngineAwake, b, "Awake");
                b.SendMessageInternal(Message.Awake);
            }
            if (b.m_enabled && !b.m_enabledState && !b.m_destroyed && go.activeInHierarchy)
            {
                b.m_enabledState = true;
                Safe(b.OnEngineEnable, b, "OnEnable");
                b.SendMessageInternal(Message.OnEnable);
            }
        }

        private static void Disable(Behaviour b)
        {
            if (!b.m_enabledState)
            {
                return;
            }
            b.m_enabledState = false;
            b.SendMessageInternal(Message.OnDisable);
            Safe(b.OnEngineDisable, b, "OnDisable");
        }

        // The object has just become active in hierarchy: Awake and OnEnable down its active subtree.
        internal static void Activate(GameObject go)
        {
            if (!go.m_live || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in go.m_components.ToArray())
            {
                if (component is Behaviour behaviour && !go.m_destroyed && go.activeInHierarchy)
                {
                    Wake(behaviour);
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                if (child.m_gameObject.m_activeSelf && ReferenceEquals(child.m_parent, go.m_transform))
                {
                    Activate(child.m_gameObject);
                }
            }
        }

        // The object has just become inactive in hierarchy: OnDisable and coroutines stopped down its subtree.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component component in go.m_components.ToArray())
            {
                if (component is Behaviour behaviour)
                {
                    Disable(behaviour);
                    if (behaviour is MonoBehaviour mono)
                    {
                        Coroutine.StopAll(mono);
                    }
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                Deactivate(child.m_gameObject);
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            GameObject go = b.m_gameObject;
            if (go is null || !go.m_live || !go.activeInHierarchy || !b.m_awoken)
            {
                return;
            }
            if (b.m_enabled)
            {
                Wake(b);
            }
            else
            {
                Disable(b);
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj)
        {
            if (!s_pendingDestroy.Contains(obj))
            {
                s_pendingDestroy.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform transform:
                    Debug.LogError($"Destroying the Transform of '{transform.name}' is not permitted; destroy the GameObject instead.");
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                default:
                    obj.m_destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (!(component.m_gameObject is null) && component.m_gameObject.m_destroying)
            {
                return;
            }
            if (component is Behaviour behaviour)
            {
                Disable(behaviour);
                SendDestroy(behaviour);
            }
            component.m_gameObject?.m_components.Remove(component);
            component.m_destroyed = true;
        }

        private static void SendDestroy(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour mono)
            {
                Coroutine.StopAll(mono);
            }
            if (behaviour.m_awoken && !behaviour.m_destroyed)
            {
                behaviour.SendMessageInternal(Message.OnDestroy);
                Safe(behaviour.OnEngineDestroy, behaviour, "OnDestroy");
            }
        }

        // OnDisable, then OnDestroy down the subtree while it is still alive; then everything reads as null.
        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroying)
            {
                return;
            }
            go.m_destroying = true;
            if (go.m_live && go.activeInHierarchy)
            {
                Deactivate(go);
            }
            Transform parent = go.m_transform.m_parent;
            parent?.m_children.Remove(go.m_transform);
            go.m_transform.m_parent = null;
            SendDestroyDown(go);
            MarkDestroyed(go);
        }

        private static void SendDestroyDown(GameObject go)
        {
            go.m_destroying = true;
            foreach (Component component in go.m_components.ToArray())
            {
                if (component is Behaviour behaviour)
                {
                    Disable(behaviour);
                    SendDestroy(behaviour);
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                SendDestroyDown(child.m_gameObject);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component component in go.m_components)
            {
                component.m_destroyed = true;
            }
            foreach (Transform child in go.m_transform.m_children)
            {
                MarkDestroyed(child.m_gameObject);
            }
        }

        private static void FlushDestroys()
        {
            while (s_pendingDestroy.Count > 0)
            {
                Object[] batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            s_behaviours.RemoveAll(b => b.m_destroyed);
            LiveObjects.RemoveAll(go => go.m_destroyed);
        }

        // ---- the frame ----

        internal static void Step(float deltaTime)
        {
            FrameCount++;
            Time.Advance(deltaTime);
            Input.BeginFrame();

            Behaviour[] behaviours = s_behaviours.ToArray();
            foreach (Behaviour b in behaviours)
            {
                if (!b.m_started && b.m_enabledState && !b.m_destroyed)
                {
                    b.m_started = true;
                    b.SendMessageInternal(Message.Start);
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.m_started && b.m_enabledState && !b.m_destroyed)
                {
                    // FixedUpdate runs exactly once per Step, before Update, whatever deltaTime
                    // is, unlike Unity, which runs it zero or more times per frame on its own
                    // fixed timestep.
                    b.SendMessageInternal(Message.FixedUpdate);
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.m_started && b.m_enabledState && !b.m_destroyed)
                {
                    b.SendMessageInternal(Message.Update);
                }
            }

            Coroutine.RunFrame();

            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (b is Animation animation && animation.m_enabledState && !animation.m_destroyed)
                {
                    animation.Tick(deltaTime);
                }
            }

            Coroutine.RunEndOfFrame();
            FlushDestroys();
            Input.EndFrame();
        }

        // The application goes to the background (true) or comes back (false): OnApplicationPause(bool) on enabled behaviours.
        internal static void Pause(bool paused)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                MethodInfo method = b.GetType().GetMethod("OnApplicationPause", flags, null, new[] { typeof(bool) }, null);
                if (method != null && b.m_enabledState && !b.m_destroyed)
                {
                    Invoke(method, b, paused);
                }
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in LiveObjects.ToArray())
            {
                if (!go.m_destroyed && go.m_transform.m_parent is null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in LiveObjects.ToArray())
            {
                DestroyNow(go);
            }
            LiveObjects.Clear();
            s_behaviours.Clear();
            s_pendingDestroy.Clear();
            Coroutine.Clear();
            FrameCount = 0;
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original)
        {
            switch (original)
            {
                case GameObject go:
                    return CloneLive(go, out _);
                case Component component:
                    CloneLive(component.m_gameObject, out Dictionary<object, object> map);
                    return (Object)map[component];
                default:
                    // This is a shallow MemberwiseClone, so reference fields such as arrays and
                    // lists stay shared with the original, unlike Unity, which gives the clone its
                    // own copies of the serialized fields.
                    var copy = (Object)original.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                    copy.name = original.name + "(Clone)";
                    return copy;
            }
        }

        private static GameObject CloneLive(GameObject source, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(source, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            clone.name = source.name + "(Clone)";
            MakeLive(clone);
            Activate(clone);
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var clone = new GameObject(source.name, false);
            clone.m_activeSelf = source.m_activeSelf;
            clone.layer = source.layer;
            clone.m_transform.CopyRectFrom(source.m_transform);
            map[source] = clone;
            map[source.m_transform] = clone.m_transform;
            foreach (Component component in source.m_components)
            {
                if (component is Transform || component.m_destroyed)
                {
                    continue;
                }
                Component copy = CreateComponent(component.GetType());
                copy.m_gameObject = clone;
                clone.m_components.Add(copy);
                map[component] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(component, copy));
            }
            foreach (Transform child in source.m_transform.m_children)
            {
                if (child.m_gameObject.m_destroyed)
                {
                    continue;
                }
                GameObject childClone = CloneTree(child.m_gameObject, map, pairs);
                childClone.m_transform.m_parent = clone.m_transform;
                clone.m_transform.m_children.Add(childClone.m_transform);
            }
            return clone;
        }

        // Copies every instance field declared below the stand-in's Object/Component/Behaviour/MonoBehaviour,
        // remapping references into the copied hierarchy. Arrays and List<T> become new containers; a RectOffset is
        // copied; UnityEvents keep the clone's own (listeners are not copied); delegates, [NonSerialized] fields and
        // other collections keep the clone's own constructor value; any other reference is shared.
        private static void CopyFields(Component source, Component clone, Dictionary<object, object> map)
        {
            if (source is Behaviour sourceBehaviour)
            {
                ((Behaviour)clone).m_enabled = sourceBehaviour.m_enabled;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // Private fields without [SerializeField] are copied here too, unlike Unity, which
            // copies only serialized fields and leaves the rest at the clone's initializer values;
            // Unity also deep-copies serializable class instances and the persistent listeners of
            // a UnityEvent, which this stub shares or leaves out.
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if (field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    object value = field.GetValue(source);
                    object own = field.GetValue(clone);
                    field.SetValue(clone, CloneValue(value, own, map));
                }
            }
        }

        private static object CloneValue(object value, object own, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case string _:
                    return value;
                case Object obj:
                    return map.TryGetValue(obj, out object mapped) ? mapped : obj;
                case Delegate _:
                    return own;
                case RectOffset offset:
                    // Only left reaches the copy, whereas Unity's Instantiate keeps all four sides
                    // of a serialized RectOffset.
                    return new RectOffset { left = offset.left };
                case Events.UnityEventBase _:
                    return own ?? Activator.CreateInstance(value.GetType(), true);
                case Array array when array.Rank == 1:
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(Remap(array.GetValue(i), map), i);
                    }
                    return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(Remap(item, map));
                }
                return list;
            }
            if (!type.IsValueType && own != null && value is IEnumerable)
            {
                return own;
            }
            return value;
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            return value is Object obj && map.TryGetValue(obj, out object mapped) ? mapped : value;
        }
    }
}
