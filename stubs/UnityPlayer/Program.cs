// Stand-in for the Unity player: runs the frame loop in real time and takes typed commands on
// standard input as the screen, touch and keyboard (see README).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using GarviRio;

namespace UnityPlayer
{
    public static class Program
    {
        private const float FrameTime = 1f / 30;

        public static int Main(string[] args)
        {
            string server = "http://127.0.0.1:8080/";
            string data = Launcher.FindDataRoot();
            string script = null;
            string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalveTec", "PlayerPrefs.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--server") server = args[i + 1];
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--script") script = args[i + 1];
                else if (args[i] == "--prefs") prefs = args[i + 1];
            }

            Host.KeepPrefsIn(prefs);
            Launcher.Launch(server, data);
            if (script != null)
            {
                // a scene object (a rendered one) holding the named MonoBehaviour of the game, as a test scene would
                Type type = typeof(GameEntry).Assembly.GetType(script);
                if (type == null || !typeof(MonoBehaviour).IsAssignableFrom(type))
                {
                    Console.WriteLine($"no MonoBehaviour named {script}");
                    return 1;
                }
                new GameObject(type.Name, typeof(Renderer), type);
            }
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.Add("quit");
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            double waitUntil = 0;
            while (true)
            {
                Frame();
                if (clock.Elapsed.TotalSeconds < waitUntil || !commands.TryTake(out string command))
                {
                    continue;
                }
                string[] parts = command.Trim().Split(' ', 3);
                switch (parts[0])
                {
                    case "": break;
                    case "quit": return 0;
                    case "wait": waitUntil = clock.Elapsed.TotalSeconds + float.Parse(parts[1]); break;
                    case "show": Console.WriteLine(Screen()); break;
                    case "pause":
                        Host.Pause(true);
                        Thread.Sleep(TimeSpan.FromSeconds(float.Parse(parts[1])));
                        Host.Pause(false);
                        break;
                    case "key": Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true)); break;
                    default: Console.WriteLine(Touch(parts[0], parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? parts[2] : "")); break;
                }
            }
        }

        private static void Frame()
        {
            // Host.Step is given the fixed FrameTime whatever the frame really took, and the sleep
            // comes on top of the frame's own work; in a Unity player, Time.deltaTime measures the
            // real frame length instead.
            Host.Step(FrameTime);
            Thread.Sleep((int)(FrameTime * 1000));
        }

        /// <summary>The open forms, each with its active children and their texts.</summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            foreach (UIForm form in GameEntry.UI.GetAllLoadedUIForms())
            {
                if (form.gameObject.activeInHierarchy)
                {
                    Describe(form.transform, FormName(form), 0, text);
                }
            }
            return text.ToString();
        }

        private static void Describe(Transform node, string name, int depth, StringBuilder text)
        {
            text.Append(' ', depth * 2).Append(name);
            Text label = node.GetComponent<Text>();
            InputField field = node.GetComponent<InputField>();
            string shown = label != null ? label.text : field != null ? field.text : null;
            if (!string.IsNullOrEmpty(shown))
            {
                text.Append(": \"").Append(shown).Append('"');
            }
            text.AppendLine();
            for (int i = 0; i < node.childCount; i++)
            {
                Transform child = node.GetChild(i);
                if (child.gameObject.activeSelf && !DrawsNothing(child))
                {
                    Describe(child, child.name, depth + 1, text);
                }
            }
        }

        // A leaf whose Graphics are all disabled (an Image with enabled = false) is not on the screen.
        private static bool DrawsNothing(Transform node)
        {
            Graphic[] graphics = node.GetComponents<Graphic>();
            return node.childCount == 0 && graphics.Length > 0 && graphics.All(g => !g.enabled);
        }

        private static string FormName(UIForm form)
        {
            return System.IO.Path.GetFileNameWithoutExtension(form.UIFormAssetName);
        }

        /// <summary>click, down, up or type on PATH (a form name and a child path).</summary>
        public static string Touch(string action, string path, string input)
        {
            GameObject target = Find(path);
            if (target == null || !target.activeInHierarchy)
            {
                return $"not found: {path}";
            }
            if (!GameEntry.UI.UIEventEnabled)
            {
                return "input is disabled";
            }
            // a Graphic with raycastTarget off (or disabled) takes no touch: it goes to what lies behind, taken as its parent
            while (action != "type" && target.transform.parent != null
                && target.GetComponent<Graphic>() is Graphic graphic && (!graphic.raycastTarget || !graphic.enabled))
            {
                target = target.transform.parent.gameObject;
            }
            var pointer = new PointerEventData(EventSystem.current) { pointerEnter = target };
            switch (action)
            {
                case "down":
                    Send<IPointerDownHandler>(target, h => h.OnPointerDown(pointer));
                    return "ok";
                case "up":
                    Send<IPointerUpHandler>(target, h => h.OnPointerUp(pointer));
                    return "ok";
                case "type":
                    InputField field = target.GetComponent<InputField>();
                    if (field == null) return $"no InputField on {path}";
                    // The whole text is set at once, whether or not the field is interactable, so
                    // onValueChanged fires a single time; in Unity a field takes keystrokes only
                    // while selected and interactable, and it fires onValueChanged for each
                    // change.
                    field.text = input;
                    return "ok";
                case "click":
                    // Down, up and click each go to their own nearest handler from the target up,
                    // with no check that the press and the click land on the same object, which
                    // Unity's EventSystem requires before it sends a click.
                    Send<IPointerDownHandler>(target, h => h.OnPointerDown(pointer));
                    Send<IPointerUpHandler>(target, h => h.OnPointerUp(pointer));
                    if (Send<IPointerClickHandler>(target, h => h.OnPointerClick(pointer)))
                        return "ok";
                    for (Transform node = target.transform; node != null; node = node.parent)
                    {
                        Button button = node.GetComponent<Button>();
                        if (button != null)
                        {
                            if (button.interactable) button.onClick.Invoke();
                            return "ok";
                        }
                        Toggle toggle = node.GetComponent<Toggle>();
                        if (toggle != null)
                        {
                            if (toggle.interactable) toggle.isOn = toggle.group != null || !toggle.isOn;
                            return "ok";
                        }
                    }
                    return "nothing to click";
                default:
                    return $"unknown command: {action}";
            }
        }

        /// <summary>Hands a pointer event to the nearest object, from the target up, that takes it.</summary>
        private static bool Send<T>(GameObject target, Action<T> handle) where T : class
        {
            for (Transform node = target.transform; node != null; node = node.parent)
            {
                T[] handlers = node.GetComponents<MonoBehaviour>().OfType<T>().ToArray();
                if (handlers.Length > 0)
                {
                    foreach (T handler in handlers) handle(handler);
                    return true;
                }
            }
            return false;
        }

        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            UIForm form = GameEntry.UI.GetAllLoadedUIForms().LastOrDefault(f => FormName(f) == names[0]);
            if (form == null) return null;
            Transform node = form.transform;
            foreach (string step in names.Skip(1))
            {
                // name[i]: the i-th active object of that name below, in order
                string name = step;
                int index = 0;
                int bracket = step.IndexOf('[');
                if (bracket > 0 && step.EndsWith("]"))
                {
                    name = step.Substring(0, bracket);
                    index = int.Parse(step.Substring(bracket + 1, step.Length - bracket - 2));
                }
                var found = new System.Collections.Generic.List<Transform>();
                Collect(node, name, found);
                if (index >= found.Count) return null;
                node = found[index];
            }
            return node.gameObject;
        }

        private static void Collect(Transform node, string name, System.Collections.Generic.List<Transform> found)
        {
            for (int i = 0; i < node.childCount; i++)
            {
                Transform child = node.GetChild(i);
                if (!child.gameObject.activeSelf) continue;
                if (child.name == name) found.Add(child);
                Collect(child, name, found);
            }
        }
    }
}
