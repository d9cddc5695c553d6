// Stand-in for Unity's UI components (UnityEngine.UI): graphics, images, selectables, buttons,
// sliders, scroll views and rect masks. They hold their settings and values and fire their
// events; nothing is drawn and no pointer or gamepad input reaches them.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of everything drawn on a canvas.</summary>
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => GetComponent<RectTransform>();

        /// <summary>The nearest enabled canvas on this object or above it.</summary>
        public Canvas canvas
        {
            get
            {
                for (Transform at = transform; at != null; at = at.parent)
                {
                    Canvas found = at.GetComponent<Canvas>();
                    if (found != null && found.isActiveAndEnabled) return found;
                }
                return null;
            }
        }
    }

    /// <summary>Shows a sprite; as a layout element it asks for the sprite's native size.</summary>
    public class Image : Graphic, ILayoutElement
    {
        public enum Type
        {
            Simple = 0,
            Tiled = 2,
        }

        public Sprite sprite { get; set; }
        public Type type { get; set; } = Type.Simple;
        public bool preserveAspect { get; set; }
        public float pixelsPerUnitMultiplier { get; set; } = 1f;

        /// <summary>Sprite pixels per canvas unit.</summary>
        private float PixelsPerUnit
        {
            get
            {
                float reference = canvas != null ? canvas.referencePixelsPerUnit : 100f;
                return sprite != null ? sprite.pixelsPerUnit / reference : 1f;
            }
        }

        /// <summary>Sizes the rect to the sprite's size in canvas units.</summary>
        public void SetNativeSize()
        {
            if (sprite == null) return;
            RectTransform rect = rectTransform;
            float ppu = PixelsPerUnit;
            rect.anchorMax = rect.anchorMin;
            rect.sizeDelta = new Vector2(sprite.rect.width / ppu, sprite.rect.height / ppu);
        }

        public virtual float minWidth => 0f;

        // A tiled image asks for its sprite's borders, which the stand-in's sprites do not have.
        public virtual float preferredWidth => sprite == null || type != Type.Simple ? 0f : sprite.rect.width / PixelsPerUnit;

        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float preferredHeight => sprite == null || type != Type.Simple ? 0f : sprite.rect.height / PixelsPerUnit;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;

        public virtual void CalculateLayoutInputHorizontal() { }

        public virtual void CalculateLayoutInputVertical() { }
    }

    /// <summary>How a selectable is reached by arrow keys or a gamepad.</summary>
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Automatic = 3,
        }

        public Mode mode { get; set; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    /// <summary>Base of the controls that can be selected and used.</summary>
    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None = 0,
            ColorTint = 1,
        }

        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Graphic targetGraphic { get; set; }

        /// <summary>Makes this the event system's selected object (nothing happens without one).</summary>
        public virtual void Select()
        {
            if (EventSystem.current == null) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>Called by the event system when this object becomes selected.</summary>
        internal virtual void Selected() { }

        /// <summary>Called by the event system when this object stops being selected.</summary>
        internal virtual void Deselected() { }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
    }

    /// <summary>A value between a minimum and a maximum, optionally whole.</summary>
    public class Slider : Selectable
    {
        private float _minValue;
        private float _maxValue = 1f;
        private bool _wholeNumbers;
        private float _value;

        public float minValue
        {
            get => _minValue;
            set { _minValue = value; Set(_value, true); }
        }

        public float maxValue
        {
            get => _maxValue;
            set { _maxValue = value; Set(_value, true); }
        }

        public bool wholeNumbers
        {
            get => _wholeNumbers;
            set { _wholeNumbers = value; Set(_value, true); }
        }

        /// <summary>The value; setting it clamps (and rounds) it and fires onValueChanged when it changes.</summary>
        public float value
        {
            get => _value;
            set => Set(value, true);
        }

        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool sendCallback)
        {
            float clamped = Mathf.Clamp(input, _minValue, _maxValue);
            if (_wholeNumbers) clamped = Mathf.Round(clamped);
            if (_value == clamped) return;
            _value = clamped;
            if (sendCallback) onValueChanged.Invoke(clamped);
        }
    }

    /// <summary>A content rect moved inside a viewport.</summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }

        /// <summary>0 shows the content's bottom, 1 its top; setting it moves the content.</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                if (content == null) return 0f;
                Bounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize);
                if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
                return (viewMin - contentMin) / (contentSize - viewSize);
            }
            set
            {
                if (content == null) return;
                Bounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize);
                float hidden = contentSize - viewSize;
                float wantedMin = viewMin - value * hidden;
                Vector2 position = content.anchoredPosition;
                position.y += wantedMin - contentMin;
                content.anchoredPosition = position;
            }
        }

        /// <summary>No inertia is simulated here, so there is no movement to stop.</summary>
        public void StopMovement() { }

        // The view's and the content's vertical extents, both in the view's local space.
        private void Bounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            RectTransform view = viewport != null ? viewport : GetComponent<RectTransform>();
            Rect viewRect = view.rect;
            viewMin = viewRect.yMin;
            viewSize = viewRect.height;

            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            float bottom = view.WorldToLocal(corners[0]).y;
            float top = view.WorldToLocal(corners[1]).y;
            contentMin = Mathf.Min(bottom, top);
            contentSize = Mathf.Abs(top - bottom);
        }
    }

    /// <summary>Clips its children to its rect, less the padding (held; nothing is drawn).</summary>
    public class RectMask2D : UIBehaviour
    {
        public Vector4 padding { get; set; }
    }
}
