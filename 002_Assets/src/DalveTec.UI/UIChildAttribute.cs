/*
 * Uses reflection to bind fields marked [UIChild] to objects found under a MonoBehaviour's
 * transform. BindUIChildren walks the type and its base types down to MonoBehaviour. For each
 * marked field, BindField finds the node by name, by "this", or for "*" by component. It then
 * takes or adds the component, assigns the field and, if asked, sets the node's active state.
 * Failures are logged and leave the field unassigned.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace DalveTec.UI
{
    /// <summary>
    /// 标记要从界面子节点绑定的字段
    /// name: 子节点名，"this" 为自身，"*" 为任意名字；index: 同名（或同组件）中的第几个；
    /// active: 绑定后设置子节点显隐；componentType: 要取（没有则添加）的组件
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIChildAttribute : Attribute
    {
        public string Name { get; private set; }
        public int Index { get; private set; }
        /// <summary>
        /// Null means the node's active state is left alone.
        /// </summary>
        public bool? Active { get; private set; }
        /// <summary>
        /// Null means the field's own type is looked up.
        /// </summary>
        public Type ComponentType { get; private set; }

        public UIChildAttribute(string name) : this(name, 0, null, null) { }
        /// <summary>
        /// The index-only form matches nodes by component, using the field's own type.
        /// </summary>
        public UIChildAttribute(int index) : this("*", index, null, null) { }
        public UIChildAttribute(string name, Type componentType) : this(name, 0, null, componentType) { }
        public UIChildAttribute(string name, bool active) : this(name, 0, active, null) { }
        public UIChildAttribute(string name, int index) : this(name, index, null, null) { }
        public UIChildAttribute(string name, int index, Type componentType) : this(name, index, null, componentType) { }
        /// <summary>
        /// The cast to bool? selects the private constructor instead of calling this one again.
        /// </summary>
        public UIChildAttribute(string name, int index, bool active, Type componentType) : this(name, index, (bool?)active, componentType) { }

        private UIChildAttribute(string name, int index, bool? active, Type componentType)
        {
            Name = name;
            Index = index;
            Active = active;
            ComponentType = componentType;
        }
    }

    public static class MonoBehaviourEx
    {
        /// <summary>
        /// 按 [UIChild] 绑定字段
        /// </summary>
        public static void BindUIChildren(this MonoBehaviour self)
        {
            // DeclaredOnly at each level picks up the private fields of base classes, which a
            // single GetFields call on the derived type would not return.
            for (Type type = self.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    UIChildAttribute attr = field.GetCustomAttribute<UIChildAttribute>();
                    if (attr != null)
                    {
                        BindField(self, field, attr);
                    }
                }
            }
        }

        private static void BindField(MonoBehaviour self, FieldInfo field, UIChildAttribute attr)
        {
            // ComponentType, when given, replaces the field's type as the component to fetch or
            // add.
            Type componentType = attr.ComponentType ?? field.FieldType;
            GameObject child = FindChild(self.transform, attr.Name, attr.Index, componentType);
            if (child == null)
            {
                Debug.LogError($"{self.GetType().Name}: 找不到子节点 '{attr.Name}'[{attr.Index}]");
                return;
            }

            object value = child;
            // GameObject fields receive the node itself.
            if (componentType != typeof(GameObject))
            {
                Component component = child.GetComponent(componentType);
                // Only MonoBehaviour types are added when missing. Built-in components such as
                // Image or Text must already be on the node.
                if (component == null && typeof(MonoBehaviour).IsAssignableFrom(componentType))
                {
                    component = child.AddComponent(componentType);
                }
                if (component == null)
                {
                    Debug.LogError($"{self.GetType().Name}: 子节点 '{attr.Name}' 没有组件 {componentType.Name}");
                    return;
                }
                value = component;
            }
            // A failed lookup returns before this line, so the active flag is applied only to
            // nodes that were bound.
            field.SetValue(self, value);

            if (attr.Active.HasValue)
            {
                child.SetActive(attr.Active.Value);
            }
        }

        private static GameObject FindChild(Transform root, string name, int index, Type componentType)
        {
            // "this" returns the owner's own object whatever the index.
            if (name == "this")
            {
                return root.gameObject;
            }
            bool anyName = name == "*";
            var found = new List<GameObject>();
            // With a name, nodes match by name; with "*", they match by having componentType.
            Collect(root, anyName ? null : name, anyName ? componentType : null, found);
            // The index counts matches in depth-first pre-order, starting with the root itself.
            // Example: with two nodes named "item", index 1 gives the second one met. An index
            // past the end returns null, which BindField logs.
            return index < found.Count ? found[index] : null;
        }

        private static void Collect(Transform node, string name, Type componentType, List<GameObject> found)
        {
            // The root is tested too, so it can match its own name.
            bool match = name != null ? node.name == name : node.GetComponent(componentType) != null;
            if (match)
            {
                found.Add(node.gameObject);
            }
            for (int i = 0; i < node.childCount; i++)
            {
                Collect(node.GetChild(i), name, componentType, found);
            }
        }
    }
}
