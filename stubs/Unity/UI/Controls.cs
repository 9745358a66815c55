// Stands in for UGUI's controls: Selectable, Toggle/ToggleGroup, Slider, InputField, ScrollRect. State and the
// events Unity fires; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set => m_TargetGraphic = value;
        }

        // Interactable itself and not switched off by a CanvasGroup above it.
        internal bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            // Checks every ancestor; Unity's Selectable stops at a CanvasGroup with
            // ignoreParentGroups set, a flag this stub's CanvasGroup lacks.
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable)
                        return false;
                }
            }
            return true;
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public Graphic graphic;
        [NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                SetToggleGroup(value);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group);
        }

        protected override void OnDisable()
        {
            m_Group?.Toggles.Remove(this);
            base.OnDisable();
        }

        private void SetToggleGroup(ToggleGroup newGroup)
        {
            if (m_Group != null)
                m_Group.Toggles.Remove(this);
            m_Group = newGroup;
            if (newGroup != null && IsActive())
            {
                newGroup.Toggles.Add(this);
                if (m_IsOn)
                    newGroup.NotifyToggleOn(this, true);
            }
        }

        // In a group that can't be switched off, the last toggle on stays on.
        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            // Unlike UGUI, the graphic is never faded in or out here.
            if (sendCallback)
                onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The button in eventData is ignored; Unity's Toggle acts only on a left click.
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        internal readonly List<Toggle> Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get => m_AllowSwitchOff;
            set => m_AllowSwitchOff = value;
        }

        protected override void Start()
        {
            // Unity also runs this check on enable, and it turns off all but the first toggle when
            // several are on; here only the none-on case is handled, at Start.
            if (!m_AllowSwitchOff && !AnyTogglesOn() && Toggles.Count > 0)
                Toggles[0].isOn = true;
        }

        internal bool AnyTogglesOn()
        {
            return Toggles.Exists(t => t.isOn);
        }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            // Unity's ToggleGroup throws an ArgumentException for a toggle that is not in the
            // group; this stub does not check.
            foreach (var t in Toggles.ToArray())
            {
                if (t != toggle)
                    t.Set(false, sendCallback);
            }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1;
        [SerializeField] protected float m_Value;

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                this.value = m_Value;
            }
        }

        public virtual float value
        {
            get => m_Value;
            // Clamps only; UGUI's Slider also rounds for wholeNumbers and fires onValueChanged on
            // a change.
            set => m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue);
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";

        public string text
        {
            get => m_Text;
            // null becomes empty as in UGUI, but no character limit or content filtering is
            // applied and no onValueChanged fires.
            set => m_Text = value ?? "";
        }
    }

    // Dragging moves the content with the pointer (elastic past its ends) and reports the normalized position;
    // after the drag the content springs back inside the view on the next frame.
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [NonSerialized] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 _pointerStart, _contentStart;
        private bool _dragging;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        private RectTransform View => m_Viewport != null ? m_Viewport : transform as RectTransform;

        private Vector2 Local(Vector2 screen)
        {
            // Treats the screen point as a world point; Unity's ScrollRect maps it through the
            // press camera.
            return View.InverseTransformPoint(screen);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || m_Content == null)
                return;
            _pointerStart = Local(eventData.position);
            _contentStart = m_Content.anchoredPosition;
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || !IsActive() || m_Content == null)
                return;
            var delta = Local(eventData.position) - _pointerStart;
            var pos = _contentStart + delta;
            var offset = Offset(pos - m_Content.anchoredPosition);
            var view = View.rect;
            pos.x += offset.x - Rubber(offset.x, view.width);
            pos.y += offset.y - Rubber(offset.y, view.height);
            Move(pos);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            _dragging = false;
        }

        // Springs back once the drag is over.
        private void Update()
        {
            // Snaps back in one frame; Unity's ScrollRect eases back over time by its elasticity.
            if (!_dragging && m_Content != null)
                Move(m_Content.anchoredPosition + Offset(Vector2.zero));
        }

        private void Move(Vector2 pos)
        {
            var old = m_Content.anchoredPosition;
            pos = new Vector2(m_Horizontal ? pos.x : old.x, m_Vertical ? pos.y : old.y);
            if (pos == old)
                return;
            m_Content.anchoredPosition = pos;
            m_OnValueChanged.Invoke(NormalizedPosition());
        }

        private static float Rubber(float overStretching, float viewSize)
        {
            return (1 - 1 / (Math.Abs(overStretching) * 0.55f / viewSize + 1)) * viewSize * Math.Sign(overStretching);
        }

        // The content's rect in the view's space; a content smaller than the view counts as the view's size,
        // grown away from its pivot.
        private Rect ContentBounds()
        {
            var r = m_Content.rect;
            var m = View.worldToLocalMatrix * m_Content.localToWorldMatrix;
            Vector2 a = m.MultiplyPoint(new Vector3(r.xMin, r.yMin)), b = m.MultiplyPoint(new Vector3(r.xMax, r.yMax));
            Vector2 min = new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y)), size = new Vector2(Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
            Vector2 v = View.rect.size, pivot = m_Content.pivot;
            if (size.x < v.x)
            {
                min.x -= (v.x - size.x) * pivot.x;
                size.x = v.x;
            }
            if (size.y < v.y)
            {
                min.y -= (v.y - size.y) * pivot.y;
                size.y = v.y;
            }
            return new Rect(min.x, min.y, size.x, size.y);
        }

        // How far the content, moved by delta, must move back to fill the view (zero when it does).
        private Vector2 Offset(Vector2 delta)
        {
            Rect c = ContentBounds(), v = View.rect;
            return new Vector2(AxisOffset(c.xMin + delta.x, c.xMax + delta.x, v.xMin, v.xMax),
                AxisOffset(c.yMin + delta.y, c.yMax + delta.y, v.yMin, v.yMax));
        }

        private static float AxisOffset(float cMin, float cMax, float vMin, float vMax)
        {
            if (vMin - cMin < -0.001f)
                return vMin - cMin;
            return vMax - cMax > 0.001f ? vMax - cMax : 0;
        }

        // 0 at the bottom/left end, 1 at the top/right; beyond when overscrolled.
        private Vector2 NormalizedPosition()
        {
            Rect c = ContentBounds(), v = View.rect;
            return new Vector2(Axis(c.xMin, c.width, v.xMin, v.width), Axis(c.yMin, c.height, v.yMin, v.height));
        }

        private static float Axis(float cMin, float cSize, float vMin, float vSize)
        {
            if (cSize <= vSize + 0.001f)
                return vMin > cMin ? 1 : 0;
            return (vMin - cMin) / (cSize - vSize);
        }
    }
}
