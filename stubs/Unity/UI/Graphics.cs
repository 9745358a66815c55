// Stands in for UGUI's graphics (Graphic, MaskableGraphic, Image, RawImage, Text, Mask, mesh building with
// VertexHelper and mesh modifiers) and UIVertex. Nothing is drawn: a dirty graphic rebuilds its mesh at frame end.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector4 uv0;
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        // The sprite's corners in its texture's UV space.
        public static Vector4 GetOuterUV(Sprite sprite)
        {
            var t = sprite.texture;
            if (t == null || t.width == 0 || t.height == 0)
                return new Vector4(0, 0, 1, 1);
            var r = sprite.rect;
            return new Vector4(r.xMin / t.width, r.yMin / t.height, r.xMax / t.width, r.yMax / t.height);
        }
    }
}

namespace UnityEngine.UI
{
    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> _verts = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public int currentVertCount => _verts.Count;

        public void Clear()
        {
            _verts.Clear();
            _indices.Clear();
        }

        public void AddVert(UIVertex v)
        {
            _verts.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            _indices.Add(idx0);
            _indices.Add(idx1);
            _indices.Add(idx2);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = _verts[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            _verts[i] = vertex;
        }

        // One vertex per triangle corner.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (var i in _indices)
                stream.Add(_verts[i]);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public abstract class Graphic : UIBehaviour
    {
        private static readonly HashSet<Graphic> s_dirty = new HashSet<Graphic>();

        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [NonSerialized] private UnityAction m_OnDirtyVertsCallback;

        public virtual Color color
        {
            get => m_Color;
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        public void RegisterDirtyVerticesCallback(UnityAction action)
        {
            m_OnDirtyVertsCallback += action;
        }

        public virtual void SetAllDirty()
        {
            // Unity's SetAllDirty also marks layout and material dirty, but this stub marks only
            // the vertices.
            SetVerticesDirty();
        }

        // As in Unity: only an active graphic is marked; the callbacks run at once, the rebuild at frame end.
        public virtual void SetVerticesDirty()
        {
            if (!IsActive())
                return;
            s_dirty.Add(this);
            EngineHost.LateTick -= RebuildDirty;
            EngineHost.LateTick += RebuildDirty;
            m_OnDirtyVertsCallback?.Invoke();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        public virtual void SetNativeSize()
        {
        }

        // The default mesh: one quad over the rect in the graphic's color.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform.rect;
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMin), color = c, uv0 = new Vector2(0, 0) });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMax), color = c, uv0 = new Vector2(0, 1) });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMax), color = c, uv0 = new Vector2(1, 1) });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMin), color = c, uv0 = new Vector2(1, 0) });
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        private static void RebuildDirty(float deltaTime)
        {
            EngineHost.LateTick -= RebuildDirty;
            var list = new List<Graphic>(s_dirty);
            s_dirty.Clear();
            foreach (var g in list)
            {
                if (!g || !g.IsActive())
                    continue;
                try
                {
                    var vh = new VertexHelper();
                    g.OnPopulateMesh(vh);
                    // Unlike Unity, which hands the finished mesh to the canvas renderer, the mesh
                    // here is dropped once the modifiers have run.
                    foreach (var m in g.GetComponents<IMeshModifier>())
                    {
                        if (!(m is Behaviour b) || b.isActiveAndEnabled)
                            m.ModifyMesh(vh);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [NonSerialized] protected bool m_ShouldRecalculateStencil = true;
        [NonSerialized] protected Material m_MaskMaterial;
        [NonSerialized] protected int m_StencilValue;
        [SerializeField] private bool m_Maskable = true;

        public bool maskable
        {
            get => m_Maskable;
            // Unity's setter also marks the stencil for recalculation and the material dirty, but
            // here the flag is only stored.
            set => m_Maskable = value;
        }

        public virtual Material GetModifiedMaterial(Material baseMaterial)
        {
            // Unity returns a stencil material when a maskable graphic sits under an active mask,
            // but this stub returns the base material unchanged.
            return baseMaterial;
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;
        [SerializeField] private float m_FillAmount = 1;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite == value)
                    return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public Sprite overrideSprite
        {
            get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;
            set
            {
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set
            {
                value = Mathf.Clamp01(value);
                if (m_FillAmount == value)
                    return;
                m_FillAmount = value;
                SetVerticesDirty();
            }
        }

        // Sizes the rect to the sprite's pixel size.
        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s == null)
                return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            // Unity divides the sprite's rect size by the image's pixels per unit, but here the
            // raw pixel size is used.
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
            SetAllDirty();
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get => m_Texture;
            set
            {
                if (m_Texture == value)
                    return;
                m_Texture = value;
                SetAllDirty();
            }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] private int m_FontSize = 14;

        public virtual string text
        {
            get => m_Text;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(m_Text))
                        return;
                    m_Text = "";
                    SetVerticesDirty();
                }
                else if (m_Text != value)
                {
                    m_Text = value;
                    SetVerticesDirty();
                }
            }
        }

        // No font here: a wide (CJK) character counts one font size, any other half; rich-text tags count nothing;
        // lines wrap at the rect's width.
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform.rect.width, lines = 0;
                foreach (var line in System.Text.RegularExpressions.Regex.Replace(m_Text ?? "", "<[^>]*>", "").Split('\n'))
                {
                    float w = 0;
                    foreach (var ch in line)
                        w += ch > 0x2E7F ? m_FontSize : m_FontSize * 0.5f;
                    lines += width > 0 ? Math.Max(1, (float)Math.Ceiling(w / width)) : 1;
                }
                return lines * m_FontSize * 1.15f;
            }
        }
    }

    public class Mask : UIBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;

        // A ray counts on the mask's children only inside the mask's rect.
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled)
                return true;
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
        }
    }

    public static class MaskUtilities
    {
        // The top-most canvas above (or on) the start.
        public static Transform FindRootSortOverrideCanvas(Transform start)
        {
            Transform found = null;
            for (var t = start; t != null; t = t.parent)
            {
                // Unity stops at the first active canvas up the chain that has overrideSorting
                // set, but this stub ignores overrideSorting and whether the canvas is active, and
                // it keeps the top-most canvas.
                if (t.GetComponent<Canvas>() != null)
                    found = t;
            }
            return found;
        }

        // How many active masks lie above the transform, up to and including stopAfter.
        public static int GetStencilDepth(Transform transform, Transform stopAfter)
        {
            var depth = 0;
            if (transform == stopAfter)
                return depth;
            for (var t = transform.parent; t != null; t = t.parent)
            {
                var m = t.GetComponent<Mask>();
                if (m != null && m.IsActive())
                    depth++;
                if (t == stopAfter)
                    break;
            }
            return depth;
        }
    }

    // Nothing is drawn, so a stencil material is the material it is made from.
    public static class StencilMaterial
    {
        public static Material Add(Material baseMat, int stencilID, StencilOp operation, CompareFunction compareFunction,
            ColorWriteMask colorWriteMask, int readMask, int writeMask)
        {
            return baseMat;
        }

        public static void Remove(Material customMat)
        {
        }
    }

    // There are no layout groups here: positions and sizes are the ones set, so there is nothing to rebuild.
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);

        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            // Unity uses the reference resolution to scale the canvas, but here it is only stored
            // and scales nothing.
            set => m_ReferenceResolution = value;
        }
    }
}
