// Stands in for Unity's Transform, RectTransform, RectTransformUtility and Camera (screen point = world point).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the parent, the child list and local values in fields, and works out the world
    /// position, rotation, scale and both matrices by walking up the parents on every read, so
    /// nothing is cached. SetParent re-links the child lists, keeps world values when asked, then
    /// calls Life.HierarchyChanged.
    /// </summary>
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;
        internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 _pivot = new Vector2(0.5f, 0.5f), _sizeDelta = new Vector2(100, 100), _anchored;
        internal float _z;

        internal Transform() { }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent || _dead) { return; }
            for (var t = p; t is not null; t = t._parent)
            {
                if (t == this) { Debug.LogError("A transform can't be its own parent."); return; }
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = _go.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                position = pos;
                var ps = p is null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            Life.HierarchyChanged(_go, was);
        }

        internal void Detach()
        {
            _parent?._children.Remove(this);
            _parent = null;
        }

        public int GetSiblingIndex() => _parent is null ? 0 : _parent._children.IndexOf(this);

        public void SetAsLastSibling()
        {
            if (_parent is null) { return; }
            _parent._children.Remove(this);
            _parent._children.Add(this);
        }

        // A child (inactive ones too) by name or by a relative path "a/b".
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                var next = t._children.Find(c => c._go._name == part);
                if (next is null) { return null; }
                t = next;
            }
            return t;
        }

        // The point of the parent's rect that anchoredPosition counts from.
        Vector2 AnchorRef()
        {
            if (_parent is null) { return Vector2.zero; }
            var r = _parent.RectOf();
            return new Vector2(r.x + r.width * Mathf.LerpUnclamped(_anchorMin.x, _anchorMax.x, _pivot.x),
                r.y + r.height * Mathf.LerpUnclamped(_anchorMin.y, _anchorMax.y, _pivot.y));
        }

        internal Rect RectOf()
        {
            var ps = _parent is null ? Vector2.zero : _parent.RectOf().size;
            var size = _sizeDelta + Vector2.Scale(ps, _anchorMax - _anchorMin);
            return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
        }

        public Vector3 localPosition
        {
            // Unlike Unity, where only a RectTransform uses anchors, every Transform here stores
            // its local position as anchoredPosition plus an anchor point in the parent's rect.
            // With all the defaults that point is the origin: the parent rect's x is -0.5 × 100 =
            // -50, and -50 + 100 × 0.5 = 0.
            get { var a = AnchorRef() + _anchored; return new Vector3(a.x, a.y, _z); }
            set { _anchored = (Vector2)value - AnchorRef(); _z = value.z; }
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(localPosition);
            set => localPosition = _parent is null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = Quaternion.Normalized(_parent is null ? value : Quaternion.Inverse(_parent.rotation) * value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(localPosition, _localRotation, _localScale);
                return _parent is null ? m : _parent.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                var m = Matrix4x4.InverseTRS(localPosition, _localRotation, _localScale);
                return _parent is null ? m : m * _parent.worldToLocalMatrix;
            }
        }

        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Rect rect => RectOf();

        public Vector2 anchorMin
        {
            get => _anchorMin;
            set => _anchorMin = value;
        }

        public Vector2 anchorMax
        {
            get => _anchorMax;
            set => _anchorMax = value;
        }

        public Vector2 pivot
        {
            get => _pivot;
            set => _pivot = value;
        }

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => _sizeDelta = value;
        }

        public Vector2 anchoredPosition
        {
            get => _anchored;
            set => _anchored = value;
        }

        public Vector2 offsetMin
        {
            get => _anchored - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                var d = value - offsetMin;
                _sizeDelta -= d;
                _anchored += Vector2.Scale(d, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => _anchored + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                var d = value - offsetMax;
                _sizeDelta += d;
                _anchored += Vector2.Scale(d, _pivot);
            }
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            // The cam argument is ignored and the screen point is used as a world point, while
            // Unity projects the point through the camera.
            return rect.rect.Contains((Vector2)rect.InverseTransformPoint(screenPoint));
        }
    }

    // The one camera: a screen point is the same as a world point.
    public class Camera : Behaviour
    {
        static readonly List<Camera> s_all = new List<Camera>();

        public Camera() { s_all.Add(this); }

        public static Camera main
        {
            get
            {
                s_all.RemoveAll(c => !c);
                // Unity returns the first enabled camera tagged MainCamera, but here any camera
                // that is active and enabled qualifies.
                return s_all.Find(c => c.isActiveAndEnabled);
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => position;
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }
}
