// Stand-in for UnityEngine (Unity engine): plain data holders (Shader, Material, Texture, Texture2D, RenderTexture, Sprite,
// TextAsset, ScriptableObject) and components that draw nothing here (Camera, Canvas, CanvasGroup, Renderer,
// ParticleSystem, Animator), plus RectTransformUtility.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new Shader, even for a name that matches no shader, whereas Unity returns
        /// null when it finds none.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "Material";
        }

        public void SetColor(string name, Color value) => m_values[name] = value;

        public void SetFloat(string name, float value) => m_values[name] = value;
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Always creates a new texture, and ReleaseTemporary does nothing, whereas Unity hands out
        /// and takes back textures from a pool of temporaries.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture { name = $"TempBuffer {width}x{height}" };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset(string text)
        {
            m_text = text ?? string.Empty;
        }

        public string text => m_text;

        public override string ToString() => m_text;
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(System.Type type)
        {
            var instance = (ScriptableObject)System.Activator.CreateInstance(type, true);
            instance.name = type.Name;
            return instance;
        }
    }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;

        // Nothing is drawn: screen and world coordinates are the same.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.m_parent; !(t is null); t = t.m_parent)
                {
                    Canvas canvas = t.m_gameObject.GetComponent<Canvas>();
                    if (canvas != null)
                    {
                        root = canvas;
                    }
                }
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        private float m_duration = 5f;

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public float duration
            {
                get => m_system.m_duration;
                set => m_system.m_duration = value;
            }
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => m_bools[name] = value;

        /// <summary>
        /// Empty body, so the trigger is not recorded anywhere, whereas Unity sets the trigger
        /// parameter until a transition consumes it.
        /// </summary>
        public void SetTrigger(string name)
        {
        }
    }

    public static class RectTransformUtility
    {
        // Nothing is drawn: screen, world and local points are the same plane.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 origin = rect != null ? rect.position : Vector3.zero;
            localPoint = new Vector2(screenPoint.x - origin.x, screenPoint.y - origin.y);
            return rect != null;
        }
    }
}
