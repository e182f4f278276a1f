// Stand-in for UnityEngine (Unity engine): reads the plain layout files that replace Unity prefabs into a GameObject
// hierarchy that is not part of the live scene (no messages run on it until it is Instantiated).
//
// One line a GameObject, two spaces of indent a level, "name: Component Component(args) ..." (the name is kept as written
// up to ": ", trailing spaces included, as Unity names may hold them). Blank lines and lines
// starting with '#' are ignored; the first line is the root; a line ending with " [inactive]" makes an inactive object.
// Args: Animation(Clip 0.5 EventMethod, Other 1.2), Text(initial text), Toggle(on); other components ignore them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    internal static class LayoutLoader
    {
        private const string InactiveSuffix = " [inactive]";
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        internal static GameObject Load(string filePath)
        {
            string[] lines = File.ReadAllLines(filePath);
            var stack = new List<GameObject>();
            GameObject root = null;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd();
                string content = line.TrimStart(' ');
                if (content.Length == 0 || content.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                string where = $"{filePath}:{i + 1}";
                int depth = (line.Length - content.Length) / 2;
                bool inactive = content.EndsWith(InactiveSuffix, StringComparison.Ordinal);
                if (inactive)
                {
                    content = content.Substring(0, content.Length - InactiveSuffix.Length).TrimEnd();
                }
                string name = content;
                string components = string.Empty;
                int colon = content.IndexOf(": ", StringComparison.Ordinal);
                if (colon >= 0)
                {
                    name = content.Substring(0, colon);
                    components = content.Substring(colon + 2);
                }
                else if (content.EndsWith(":", StringComparison.Ordinal))
                {
                    name = content.Substring(0, content.Length - 1);
                }

                // The bool constructor makes an object outside the live scene, where Unity's
                // public GameObject constructors always put the new object into the active scene;
                // here nothing runs on it until it is instantiated.
                var go = new GameObject(name, false);
                if (root == null)
                {
                    root = go;
                    stack.Add(go);
                }
                else
                {
                    if (depth < 1)
                    {
                        Debug.LogError($"{where}: a second root '{name}'; it is put under the first one.");
                        depth = 1;
                    }
                    if (depth > stack.Count)
                    {
                        Debug.LogError($"{where}: '{name}' is indented too deep; it is put under the previous line.");
                        depth = stack.Count;
                    }
                    stack.RemoveRange(depth, stack.Count - depth);
                    GameObject parent = stack[depth - 1];
                    go.m_transform.m_parent = parent.m_transform;
                    parent.m_transform.m_children.Add(go.m_transform);
                    stack.Add(go);
                }

                foreach ((string typeName, string args) in SplitComponents(components))
                {
                    AddComponent(go, typeName, args, where);
                }
                if (inactive)
                {
                    go.m_activeSelf = false;
                }
            }
            if (root == null)
            {
                Debug.LogError($"{filePath}: the layout is empty.");
            }
            return root;
        }

        private static void AddComponent(GameObject go, string typeName, string args, string where)
        {
            Type type = FindType(typeName);
            if (type == null)
            {
                Debug.LogError($"{where}: unknown component '{typeName}'.");
                return;
            }
            Component component = go.AddComponent(type);
            if (args == null)
            {
                return;
            }
            switch (component)
            {
                case Animation animation:
                    foreach (string clip in args.Split(','))
                    {
                        string[] parts = clip.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 0)
                        {
                            continue;
                        }
                        float length = 0f;
                        if (parts.Length < 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out length))
                        {
                            Debug.LogError($"{where}: animation clip '{clip.Trim()}' needs 'Name Seconds [EventMethod]'.");
                        }
                        animation.AddClip(new AnimationClip(parts[0], length, parts.Length > 2 ? parts[2] : null));
                    }
                    break;
                case UI.Text text:
                    text.text = args.Trim();
                    break;
                case UI.Toggle toggle:
                    toggle.SetInitial(args.Trim() == "on" || args.Trim() == "true");
                    break;
            }
        }

        // "A B(x y) C(1, 2)" -> (A, null), (B, "x y"), (C, "1, 2"); parentheses may nest.
        private static IEnumerable<(string, string)> SplitComponents(string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                while (i < text.Length && char.IsWhiteSpace(text[i]))
                {
                    i++;
                }
                int start = i;
                while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '(')
                {
                    i++;
                }
                if (i == start)
                {
                    yield break;
                }
                string name = text.Substring(start, i - start);
                string args = null;
                if (i < text.Length && text[i] == '(')
                {
                    int depth = 0;
                    int open = i;
                    for (; i < text.Length; i++)
                    {
                        if (text[i] == '(')
                        {
                            depth++;
                        }
                        else if (text[i] == ')' && --depth == 0)
                        {
                            break;
                        }
                    }
                    args = text.Substring(open + 1, Math.Min(i, text.Length) - open - 1);
                    i++;
                }
                yield return (name, args);
            }
        }

        // A simple name among the Component types of all loaded assemblies; Unity's own namespaces win a clash,
        // then public types, then the first found. "Outer.Inner" names a nested type.
        private static Type FindType(string name)
        {
            if (s_types.TryGetValue(name, out Type cached))
            {
                return cached;
            }
            Type best = null;
            int bestRank = int.MaxValue;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || !UsesEngine(assembly))
                {
                    continue;
                }
                foreach (Type type in GetTypes(assembly))
                {
                    if (type == null || type.IsAbstract || type.IsGenericTypeDefinition || !typeof(Component).IsAssignableFrom(type))
                    {
                        continue;
                    }
                    string dotted = type.FullName?.Replace('+', '.') ?? type.Name;
                    if (type.Name != name && !dotted.EndsWith("." + name, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    int rank = type.Namespace == "UnityEngine" || type.Namespace == "UnityEngine.UI" || type.Namespace == "UnityEngine.EventSystems"
                        ? 0
                        : (type.IsVisible ? 1 : 2);
                    if (rank < bestRank)
                    {
                        best = type;
                        bestRank = rank;
                    }
                }
            }
            if (best != null)
            {
                s_types[name] = best;
            }
            return best;
        }

        private static bool UsesEngine(Assembly assembly)
        {
            if (assembly == typeof(Component).Assembly)
            {
                return true;
            }
            foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
            {
                if (reference.Name == "UnityEngine")
                {
                    return true;
                }
            }
            return false;
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }
    }
}
