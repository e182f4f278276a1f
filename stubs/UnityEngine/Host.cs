// Stand-in for UnityEngine (Unity engine), host side: what the player program and the tests call to play Unity's
// part (the frame loop, a reset between games, key presses, the live scene's roots and the layout loader).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        // One frame: advance Time; Start pending behaviours; FixedUpdate and Update of live, active, enabled
        // behaviours in creation order; coroutines; animations; end-of-frame coroutines; pending Destroys;
        // then this frame's key presses are cleared.
        public static void Step(float deltaTime) => Engine.Step(deltaTime);

        // Destroys everything and clears PlayerPrefs, Time and input, for a new game in the same process.
        public static void Reset()
        {
            Engine.Reset();
            EventSystem.current = null;
            PlayerPrefs.Clear();
            Time.Reset();
            Input.Reset();
        }

        // The application goes to the background (true) or comes back to the foreground (false).
        public static void Pause(bool paused) => Engine.Pause(paused);

        // Keeps PlayerPrefs in the file between runs, as a device does (the player's --prefs); tests keep them in memory.
        public static void KeepPrefsIn(string file) => PlayerPrefs.KeepIn(file);

        // GetKeyDown(key) is true during the next Step (KeyCode.Mouse0..2 drive GetMouseButtonDown).
        public static void PressKey(KeyCode key) => Input.Press(key);

        // The live root objects, in creation order.
        public static IEnumerable<GameObject> Roots
        {
            get
            {
                foreach (GameObject go in Engine.LiveObjects.ToArray())
                {
                    if (!go.m_destroyed && go.m_transform.m_parent is null)
                    {
                        yield return go;
                    }
                }
            }
        }

        // Reads a layout file into a hierarchy outside the live scene (a "prefab") for Object.Instantiate.
        public static GameObject LoadLayout(string filePath) => LayoutLoader.Load(filePath);

        // An empty object outside the live scene, standing for art that is not shipped (instantiable like a layout).
        public static GameObject CreatePrefab(string name) => new GameObject(name, false);

        // A blank sprite (with a blank texture) standing for art that is not shipped.
        public static Sprite CreateBlankSprite(string name) => new Sprite { name = name, texture = new Texture2D { name = name } };
    }
}
