// Stand-in for Unity's rendering types: textures, sprites, materials, renderers, the camera and
// the canvas. Nothing is drawn; the values the scripts read and write are kept.
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RFloat = 18, RGBAFloat = 20 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public float mipMapBias { get; set; }
    }

    /// <summary>A texture whose pixels are kept in memory (white until set).</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // The mipChain argument is ignored. The format is only stored, and the pixels stay
            // Color values whatever format is named.
            base.width = width;
            base.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; }

        Color[] Pixels => pixels ??= Enumerable.Repeat(Color.white, width * height).ToArray();

        /// <summary>The block of pixels, rows from the bottom, as Unity counts them.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException($"Texture rectangle is out of bounds ({x} + {blockWidth} > {width} or {y} + {blockHeight} > {height})");
            var block = new Color[blockWidth * blockHeight];
            for (var row = 0; row < blockHeight; row++)
                Array.Copy(Pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != width * height) throw new ArgumentException("Array size must be at least width*height");
            pixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// Apply does nothing here, because SetPixels already changes what GetPixels returns and
        /// nothing is uploaded for drawing.
        /// </summary>
        public void Apply() { }

    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public sealed class Shader : Object
    {
    }

    public class Material : Object
    {
        public Material(Shader shader) => this.shader = shader;

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        Material instanceMat;

        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }

        /// <summary>The renderer's own copy of the default material, made on first use as Unity does.</summary>
        public Material material
        {
            get => instanceMat ??= new Material((Shader)null) { name = "Default-Material (Instance)" };
            set => instanceMat = value;
        }
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    /// <summary>How long (seconds) the trail behind a moving object lasts; nothing is drawn.</summary>
    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    /// <summary>An orthographic camera over a 1920x1080 screen.</summary>
    public sealed class Camera : Behaviour
    {
        public Camera()
        {
            Cameras.Add(this);
        }

        internal static readonly System.Collections.Generic.List<Camera> Cameras = new System.Collections.Generic.List<Camera>();

        /// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Cameras.RemoveAll(c => c == null);
                var active = Cameras.Where(c => c.isActiveAndEnabled && !c.gameObject.isAsset).ToList();
                // With no enabled camera tagged MainCamera, this falls back to the first enabled
                // camera, whereas Unity's Camera.main gives null in that case.
                return active.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? active.FirstOrDefault();
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// Every camera projects orthographically over the whole screen, with no perspective mode
        /// and no viewport rectangle. A Unity camera is perspective by default.
        /// </summary>
        float halfHeight => orthographicSize;
        float halfWidth => orthographicSize * aspect;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / halfWidth + 1) * Screen.width / 2f, (local.y / halfHeight + 1) * Screen.height / 2f, local.z);
        }

        /// <summary>The world point under a screen point; its z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var local = new Vector3((position.x / (Screen.width / 2f) - 1) * halfWidth, (position.y / (Screen.height / 2f) - 1) * halfHeight, position.z);
            return transform.rotation * local + transform.position;
        }

    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float planeDistance { get; set; } = 100f;
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas
        {
            get
            {
                var found = this;
                for (var t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c && c.enabled) found = c;
                return found;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        public float GetAlpha() => alpha;
        public void SetAlpha(float value) => alpha = value;
        public Color GetColor() => color;
        public void SetColor(Color value) => color = value;
        internal float alpha = 1f;
        internal Color color = Color.white;
        public bool cull { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
        public static bool deviceStatsEnabled { get; set; } = true;
        public static bool limitUserTracking { get; set; }
    }

    public static class PerformanceReporting
    {
        public static bool enabled { get; set; } = true;
    }
}
