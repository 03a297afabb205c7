// Stand-in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Image, RawImage, Text,
// LayoutElement and GraphicRaycaster, and the UI part of the player loop (root canvases sized to the
// screen, CrossFadeAlpha tweens on the canvas renderer, OnRectTransformDimensionsChange). Nothing is
// drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The nearest active and enabled canvas on this object or its parents.</summary>
        public Canvas canvas => UIRuntime.CanvasOf(transform);

        public CanvasRenderer canvasRenderer
        {
            get
            {
                var r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        /// <summary>Whether a raycast at the screen point may hit this graphic: no enclosing enabled
        /// CanvasGroup blocks raycasts.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
            => isActiveAndEnabled && UIRuntime.GroupsAllow(transform, g => g.blocksRaycasts);

        /// <summary>Tweens the canvas renderer's alpha (not <see cref="color"/>) over the duration.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
            => UIRuntime.StartFade(this, alpha, duration, ignoreTimeScale);
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class RawImage : MaskableGraphic
    {
    }

    /// <summary>The legacy text component: the text is kept.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_PreferredWidth = -1;
        [SerializeField] float m_PreferredHeight = -1;

        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
    }

    /// <summary>Hit-tests the graphics of its canvas (those whose nearest canvas it is) against the
    /// pointer's screen position, front-most first.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        Canvas ownCanvas => GetComponent<Canvas>();

        public override Camera eventCamera
        {
            get
            {
                var c = ownCanvas;
                if (c == null || UIRuntime.IsOverlay(c.rootCanvas)) return null;
                var cam = c.rootCanvas.worldCamera;
                return cam != null ? cam : Camera.main;
            }
        }

        public override int sortOrderPriority
        {
            get
            {
                var c = ownCanvas;
                return c != null && UIRuntime.IsOverlay(c.rootCanvas) ? c.sortingOrder : base.sortOrderPriority;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = ownCanvas;
            if (c == null || !c.isActiveAndEnabled) return;
            var root = c.rootCanvas;
            var overlay = UIRuntime.IsOverlay(root);
            var cam = eventCamera;
            if (!overlay && cam == null) return;
            UIRuntime.DriveCanvas(root);
            var position = eventData.position;
            var graphics = new List<Graphic>();
            UIRuntime.CollectGraphics(root.transform, graphics);
            var hits = new List<(Graphic graphic, int depth, float distance)>();
            var quad = new Vector2[4];
            for (var depth = 0; depth < graphics.Count; depth++)
            {
                var g = graphics[depth];
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.canvas != c || g.canvasRenderer.cull) continue;
                var distance = 0f;
                if (!overlay)
                {
                    // The distance is the graphic pivot's depth along the camera's forward axis.
                    // Unity's raycaster measures along the pointer's ray to the graphic's plane,
                    // so the two differ away from the screen centre.
                    distance = Vector3.Dot(cam.transform.forward, g.transform.position - cam.transform.position);
                    if (distance < 0) continue;
                    // Graphics facing away from the camera are always dropped here; Unity drops
                    // them only while the raycaster's ignoreReversedGraphics flag is on, which is
                    // its default.
                    if (Vector3.Dot(cam.transform.forward, g.transform.forward) < 0) continue;
                }
                if (g.rectTransform == null || !UIRuntime.ScreenQuad(g.rectTransform, quad) || !UIRuntime.Contains(quad, position)) continue;
                // Graphic.Raycast here asks only the CanvasGroups. Unity's also asks every
                // ICanvasRaycastFilter on the object and its parents, such as Mask, RectMask2D or
                // an Image's alpha threshold, so none of those ever rejects a hit in this stub.
                if (!g.Raycast(position, cam)) continue;
                hits.Add((g, depth, distance));
            }
            foreach (var hit in hits.OrderByDescending(h => h.depth))
            {
                var sorting = UIRuntime.SortingCanvas(hit.graphic.canvas);
                // Unity's GraphicRaycaster also fills in the sorting layer, display index, world
                // position and world normal; this stub sets only the fields below.
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = hit.graphic.gameObject,
                    module = this,
                    distance = hit.distance,
                    index = resultAppendList.Count,
                    depth = hit.depth,
                    sortingOrder = sorting.sortingOrder,
                    screenPosition = position,
                });
            }
        }
    }
}

namespace UnityEngine.StandIn
{
    using UnityEngine.UI;

    /// <summary>The UI part of the frame, run after the coroutines: root canvases follow the screen,
    /// CrossFadeAlpha tweens advance, changed RectTransform sizes are reported to their UIBehaviours.</summary>
    internal static class UIRuntime
    {
        sealed class Fade
        {
            public Graphic graphic;
            public float from;
            public float to;
            public float duration;
            public float elapsed;
            public bool ignoreTimeScale;
        }

        static bool hooked;
        static readonly List<Fade> fades = new List<Fade>();

        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Player.Tick += Tick;
            Player.ResetHooks += () =>
            {
                fades.Clear();
                EventSystem.Clear();
                BaseRaycaster.all.Clear();
            };
        }

        static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            DriveCanvases();
            foreach (var f in fades.ToList())
            {
                if (f.graphic == null) { fades.Remove(f); continue; }
                f.elapsed += f.ignoreTimeScale ? unscaledDeltaTime : deltaTime;
                Apply(f, f.elapsed / f.duration);
            }
            foreach (var b in Player.Behaviours.OfType<UIBehaviour>().ToList())
            {
                if (b.destroyed || b.gameObject.isAsset || !b.isActiveAndEnabled || !(b.transform is RectTransform rt)) continue;
                var size = rt.rect.size;
                var changed = b.lastRectSize.HasValue && b.lastRectSize.Value != size;
                b.lastRectSize = size;
                if (!changed) continue;
                try
                {
                    b.SendDimensionsChange();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Fades

        internal static void StartFade(Graphic g, float target, float duration, bool ignoreTimeScale)
        {
            fades.RemoveAll(f => f.graphic == g);
            var fade = new Fade { graphic = g, from = g.canvasRenderer.GetAlpha(), to = target, duration = duration, ignoreTimeScale = ignoreTimeScale };
            if (duration <= 0f || !g.gameObject.activeInHierarchy)
            {
                Apply(fade, 1f);
                return;
            }
            fades.Add(fade);
        }

        static void Apply(Fade f, float t)
        {
            t = Mathf.Clamp01(t);
            var r = f.graphic.canvasRenderer;
            var a = Mathf.Lerp(f.from, f.to, t);
            var now = r.GetColor();
            now.a = a;
            r.SetAlpha(a);
            r.SetColor(now);
            if (t >= 1f) fades.Remove(f);
        }

        // Canvases

        internal static Canvas CanvasOf(Transform t)
        {
            for (var p = t; p != null; p = p.parent)
            {
                var c = p.GetComponent<Canvas>();
                if (c != null && c.isActiveAndEnabled) return c;
            }
            return null;
        }

        /// <summary>The canvas whose sorting applies: the nearest that overrides sorting, else the root.</summary>
        internal static Canvas SortingCanvas(Canvas c)
        {
            for (var p = c == null ? null : c.transform; p != null; p = p.parent)
            {
                var k = p.GetComponent<Canvas>();
                if (k != null && k.enabled && (k.overrideSorting || k.isRootCanvas)) return k;
            }
            return c;
        }

        internal static bool IsOverlay(Canvas root)
            => root.renderMode == RenderMode.ScreenSpaceOverlay || (root.renderMode == RenderMode.ScreenSpaceCamera && root.worldCamera == null);

        /// <summary>Whether no enabled CanvasGroup on the object or its parents (up to one that
        /// ignores its parents) says no.</summary>
        internal static bool GroupsAllow(Transform t, Func<CanvasGroup, bool> allows)
        {
            // Canvases do not end this walk. For raycasts, Unity stops climbing after a canvas
            // that overrides sorting, so a CanvasGroup above such a canvas can block hits in this
            // stub but not in Unity.
            for (var p = t; p != null; p = p.parent)
            {
                var stop = false;
                foreach (var g in p.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!allows(g)) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }

        internal static void DriveCanvasOf(Transform t)
        {
            var c = CanvasOf(t);
            if (c != null) DriveCanvas(c.rootCanvas);
        }

        internal static void DriveCanvases()
        {
            foreach (var c in Player.Behaviours.OfType<Canvas>().ToList())
                if (!c.destroyed && c.isRootCanvas) DriveCanvas(c);
        }

        /// <summary>Sizes and places a root canvas as Unity does: an overlay canvas covers the screen in
        /// pixels (world units are screen pixels); a camera canvas fills the camera's view at its plane
        /// distance. World-space canvases are left alone.</summary>
        internal static void DriveCanvas(Canvas c)
        {
            if (c == null || c.gameObject.isAsset || !c.isActiveAndEnabled || c.renderMode == RenderMode.WorldSpace) return;
            var rt = c.transform as RectTransform;
            if (rt == null) rt = c.gameObject.AddComponent<RectTransform>();
            var scale = c.scaleFactor <= 0 ? 1f : c.scaleFactor;
            var size = new Vector2(Screen.width, Screen.height) / scale;
            Vector3 position;
            Quaternion rotation;
            var cam = c.worldCamera;
            if (IsOverlay(c))
            {
                position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                rotation = Quaternion.identity;
            }
            else
            {
                position = cam.transform.position + cam.transform.forward * c.planeDistance;
                rotation = cam.transform.rotation;
                // Uses orthographicSize for any camera. Unity sizes a perspective camera's canvas
                // from its field of view and the plane distance, so such canvases get a different
                // scale here.
                scale *= cam.orthographicSize * 2f / Screen.height;
            }
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = size;
            rt.rotation = rotation;
            var parentScale = rt.parent == null ? Vector3.one : rt.parent.lossyScale;
            rt.localScale = new Vector3(Div(scale, parentScale.x), Div(scale, parentScale.y), Div(scale, parentScale.z));
            rt.position = position;
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        /// <summary>The graphics under a transform in drawing order (parents before children, earlier
        /// siblings before later ones), active objects only.</summary>
        internal static void CollectGraphics(Transform t, List<Graphic> found)
        {
            if (!t.gameObject.activeInHierarchy) return;
            found.AddRange(t.GetComponents<Graphic>());
            foreach (var child in t.children.ToList()) CollectGraphics(child, found);
        }

        // Screen geometry

        /// <summary>The rectangle's corners on the screen (bottom left, top left, top right, bottom
        /// right): overlay canvases are in screen pixels, others go through the canvas's camera or
        /// the main camera.</summary>
        internal static bool ScreenQuad(RectTransform rt, Vector2[] quad)
        {
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            var canvas = CanvasOf(rt);
            var root = canvas == null ? null : canvas.rootCanvas;
            if (root != null) DriveCanvas(root);
            Camera cam = null;
            if (root == null || !IsOverlay(root))
            {
                cam = root != null && root.worldCamera != null ? root.worldCamera : Camera.main;
                if (cam == null) return false;
            }
            for (var i = 0; i < 4; i++) quad[i] = cam == null ? (Vector2)corners[i] : (Vector2)cam.WorldToScreenPoint(corners[i]);
            return true;
        }

        /// <summary>The screen rectangle that holds the object's screen quad.</summary>
        internal static bool ScreenRect(RectTransform rt, out Rect rect)
        {
            var quad = new Vector2[4];
            rect = default;
            if (rt == null || !ScreenQuad(rt, quad)) return false;
            var min = Vector2.Min(Vector2.Min(quad[0], quad[1]), Vector2.Min(quad[2], quad[3]));
            var max = Vector2.Max(Vector2.Max(quad[0], quad[1]), Vector2.Max(quad[2], quad[3]));
            rect = new Rect(min, max - min);
            return true;
        }

        internal static bool Contains(Vector2[] quad, Vector2 p)
        {
            var sign = 0;
            for (var i = 0; i < 4; i++)
            {
                Vector2 a = quad[i], b = quad[(i + 1) % 4];
                var cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
                if (Math.Abs(cross) < 1e-6f) continue;
                var s = Math.Sign(cross);
                if (sign == 0) sign = s;
                else if (s != sign) return false;
            }
            return sign != 0;
        }

        internal static Vector2 ScreenPoint(GameObject go)
        {
            if (go == null) return Vector2.zero;
            if (go.transform is RectTransform rt && ScreenRect(rt, out var rect)) return rect.center;
            var cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;
        }
    }
}
