// Stand-in for the Unity engine's camera, screen, renderers and graphics assets (UnityEngine), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // A pinhole (or orthographic) camera at its transform, looking down its forward axis, drawing
    // to the whole screen. Screen and viewport points count from the lower left corner.
    public class Camera : Behaviour
    {
        const float nearClipPlane = 0.3f;

        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The first enabled camera on an active object.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.AllGameObjects)
                {
                    if (!go.activeInHierarchy)
                        continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled)
                        return cam;
                }
                return null;
            }
        }

        // Half the height of the view at distance 1 (perspective) or in world units (orthographic).
        float HalfHeight { get { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Quaternion inverse = Quaternion.Inverse(transform.rotation);
            Vector3 local = inverse * (position - transform.position);
            float half = HalfHeight;
            float depth = orthographic ? 1f : local.z;
            return new Vector3(0.5f + local.x / (2f * half * aspect * depth), 0.5f + local.y / (2f * half * depth), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // The ray starts on the near clip plane.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float sx = (2f * position.x / Screen.width - 1f) * HalfHeight * aspect;
            float sy = (2f * position.y / Screen.height - 1f) * HalfHeight;
            Quaternion rotation = transform.rotation;
            if (orthographic)
                return new Ray(transform.position + rotation * new Vector3(sx, sy, nearClipPlane), rotation * Vector3.forward);
            Vector3 direction = rotation * new Vector3(sx, sy, 1f);
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        // The mesh's box in local space; bounds is its world box.
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);
        bool ownsMaterial;

        // Reading material gives this renderer its own copy of the shared material, once.
        public Material material
        {
            get
            {
                if (!ownsMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    sharedMaterial.name += " (Instance)";
                    ownsMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownsMaterial = true;
            }
        }

        public Bounds bounds { get { return Physics.WorldBounds(transform, localBounds); } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Shader : Object
    {
        static List<Shader> shaders = new List<Shader>();

        public Shader(string name)
        {
            this.name = name;
            shaders.Add(this);
        }

        public static Shader Find(string name)
        {
            return shaders.Find(s => s.name == name);
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public int renderQueue = 2000;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // Pixels run row by row from the lower left corner; a new texture is clear.
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            pixels = new Color[width * height];
            this.width = width;
            this.height = height;
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        // Coordinates outside the texture are clamped to its edge.
        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, pixels.Length); }
        public void Apply() { }

        int Index(int x, int y)
        {
            return Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }

        public override string ToString() { return text; }
    }
}
