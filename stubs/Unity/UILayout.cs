// Stand-in for Unity's UI auto-layout (UnityEngine.UI): layout elements, layout groups, the
// content size fitter, LayoutUtility and LayoutRebuilder. A plain version of Unity's own passes:
// sizes are gathered bottom-up, then rects are set top-down, width first, then height.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Something that reports the sizes a layout should give it.</summary>
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }

        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
    }

    /// <summary>Sizes set by hand for its object; -1 leaves a size to the other elements.</summary>
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
        public int layoutPriority { get; set; } = 1;

        public void CalculateLayoutInputHorizontal() { }

        public void CalculateLayoutInputVertical() { }
    }

    /// <summary>
    /// Base of the layout groups: gathers the children that take part, holds the group's own
    /// sizes and places children along an axis.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        private readonly List<RectTransform> _rectChildren = new List<RectTransform>();
        private Vector2 _totalMin, _totalPreferred, _totalFlexible;

        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;

        protected RectTransform rectTransform => GetComponent<RectTransform>();

        // As in Unity, a group that turns on is laid out at the next canvas update.
        protected void OnEnable() => LayoutRebuilder.MarkLayoutForRebuild(rectTransform);

        /// <summary>The active children that do not ignore layout, found by the horizontal pass.</summary>
        protected List<RectTransform> rectChildren => _rectChildren;

        public virtual float minWidth => _totalMin.x;
        public virtual float preferredWidth => _totalPreferred.x;
        public virtual float flexibleWidth => _totalFlexible.x;
        public virtual float minHeight => _totalMin.y;
        public virtual float preferredHeight => _totalPreferred.y;
        public virtual float flexibleHeight => _totalFlexible.y;
        public virtual int layoutPriority => 0;

        public virtual void CalculateLayoutInputHorizontal()
        {
            _rectChildren.Clear();
            foreach (Transform child in transform)
            {
                if (!(child is RectTransform rect) || !rect.gameObject.activeInHierarchy) continue;
                bool ignored = rect.gameObject.GetComponents<LayoutElement>().Any(e => e.isActiveAndEnabled && e.ignoreLayout);
                if (!ignored) _rectChildren.Add(rect);
            }
        }

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        private protected float GetTotalMinSize(int axis) => axis == 0 ? _totalMin.x : _totalMin.y;

        private protected float GetTotalPreferredSize(int axis) => axis == 0 ? _totalPreferred.x : _totalPreferred.y;

        private protected float GetTotalFlexibleSize(int axis) => axis == 0 ? _totalFlexible.x : _totalFlexible.y;

        /// <summary>Where content of the given size starts, after padding and alignment.</summary>
        private protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            Vector2 size = rectTransform.Size;
            float available = axis == 0 ? size.x : size.y;
            return (axis == 0 ? padding.left : padding.top) + (available - required) * GetAlignmentOnAxis(axis);
        }

        /// <summary>0, 0.5 or 1: how far along an axis the child alignment puts content.</summary>
        protected float GetAlignmentOnAxis(int axis)
        {
            return axis == 0 ? (int)childAlignment % 3 * 0.5f : (int)childAlignment / 3 * 0.5f;
        }

        /// <summary>Stores the group's own min, preferred and flexible size on an axis.</summary>
        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            if (axis == 0)
            {
                _totalMin.x = totalMin;
                _totalPreferred.x = totalPreferred;
                _totalFlexible.x = totalFlexible;
            }
            else
            {
                _totalMin.y = totalMin;
                _totalPreferred.y = totalPreferred;
                _totalFlexible.y = totalFlexible;
            }
        }

        /// <summary>Places a child <paramref name="pos"/> in from the left (axis 0) or top (axis 1) at the given size.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            rect.SetInsetAndSizeFromLeadingEdge(axis, pos, size);
        }

        /// <summary>Places a child <paramref name="pos"/> in from the left or top, keeping its size.</summary>
        private protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            if (rect == null) return;
            rect.SetInsetAndSizeFromLeadingEdge(axis, pos, axis == 0 ? rect.sizeDelta.x : rect.sizeDelta.y);
        }
    }

    /// <summary>Lays its children out in one line, side by side or stacked.</summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;

        /// <summary>Sums (along the line) or takes the largest (across it) of the children's sizes.</summary>
        private protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float combinedPadding = axis == 0 ? padding.horizontal : padding.vertical;
            float totalMin = combinedPadding, totalPreferred = combinedPadding, totalFlexible = 0f;
            bool acrossLine = isVertical ^ (axis == 1);

            foreach (RectTransform child in rectChildren)
            {
                ChildSizes(child, axis, out float min, out float preferred, out float flexible);
                if (acrossLine)
                {
                    totalMin = Mathf.Max(min + combinedPadding, totalMin);
                    totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
                    totalFlexible = Mathf.Max(flexible, totalFlexible);
                }
                else
                {
                    totalMin += min + spacing;
                    totalPreferred += preferred + spacing;
                    totalFlexible += flexible;
                }
            }

            if (!acrossLine && rectChildren.Count > 0)
            {
                totalMin -= spacing;
                totalPreferred -= spacing;
            }
            SetLayoutInputForAxis(totalMin, Mathf.Max(totalMin, totalPreferred), totalFlexible, axis);
        }

        /// <summary>Sizes and places the children on an axis within the group's rect.</summary>
        private protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            Vector2 rectSize = rectTransform.Size;
            float size = axis == 0 ? rectSize.x : rectSize.y;
            bool controlSize = axis == 0 ? childControlWidth : childControlHeight;
            float alignment = GetAlignmentOnAxis(axis);
            bool acrossLine = isVertical ^ (axis == 1);

            if (acrossLine)
            {
                float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);
                foreach (RectTransform child in rectChildren)
                {
                    ChildSizes(child, axis, out float min, out float preferred, out float flexible);
                    float required = Mathf.Clamp(innerSize, min, flexible > 0f ? size : preferred);
                    float start = GetStartOffset(axis, required);
                    if (controlSize)
                    {
                        SetChildAlongAxis(child, axis, start, required);
                    }
                    else
                    {
                        float own = axis == 0 ? child.sizeDelta.x : child.sizeDelta.y;
                        SetChildAlongAxis(child, axis, start + (required - own) * alignment);
                    }
                }
                return;
            }

            float pos = axis == 0 ? padding.left : padding.top;
            float flexibleMultiplier = 0f;
            float surplus = size - GetTotalPreferredSize(axis);
            if (surplus > 0f)
            {
                if (GetTotalFlexibleSize(axis) == 0f)
                {
                    pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
                }
                else if (GetTotalFlexibleSize(axis) > 0f)
                {
                    flexibleMultiplier = surplus / GetTotalFlexibleSize(axis);
                }
            }

            float minMaxLerp = 0f;
            if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
            {
                minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
            }

            foreach (RectTransform child in rectChildren)
            {
                ChildSizes(child, axis, out float min, out float preferred, out float flexible);
                float childSize = Mathf.Lerp(min, preferred, minMaxLerp) + flexible * flexibleMultiplier;
                if (controlSize)
                {
                    SetChildAlongAxis(child, axis, pos, childSize);
                }
                else
                {
                    float own = axis == 0 ? child.sizeDelta.x : child.sizeDelta.y;
                    SetChildAlongAxis(child, axis, pos + (childSize - own) * alignment);
                }
                pos += childSize + spacing;
            }
        }

        private void ChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            bool controlSize = axis == 0 ? childControlWidth : childControlHeight;
            bool forceExpand = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
            if (!controlSize)
            {
                min = axis == 0 ? child.sizeDelta.x : child.sizeDelta.y;
                preferred = min;
                flexible = 0f;
            }
            else
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }
            if (forceExpand) flexible = Mathf.Max(flexible, 1f);
        }
    }

    /// <summary>Children side by side, left to right.</summary>
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, false);
        }

        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, false);

        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, false);

        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, false);
    }

    /// <summary>Children stacked, top to bottom.</summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, true);
        }

        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, true);

        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, true);

        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, true);
    }

    /// <summary>Sizes its own rect's height to its layout's preferred height.</summary>
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained = 0,
            PreferredSize = 2,
        }

        public FitMode verticalFit { get; set; } = FitMode.Unconstrained;

        protected void OnEnable() => LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());

        // Only the vertical fit is kept here; widths are left to the parent.
        internal void Fit(int axis)
        {
            if (axis != 1 || verticalFit == FitMode.Unconstrained) return;
            RectTransform rect = GetComponent<RectTransform>();
            rect.SetSizeAlongAxis(axis, LayoutUtility.GetPreferredSize(rect, axis));
        }
    }

    /// <summary>Reads the sizes a rect's layout elements report, the highest priority winning.</summary>
    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) => axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);

        public static float GetPreferredSize(RectTransform rect, int axis) => axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);

        internal static float GetFlexibleSize(RectTransform rect, int axis) =>
            axis == 0 ? GetLayoutProperty(rect, e => e.flexibleWidth, 0f) : GetLayoutProperty(rect, e => e.flexibleHeight, 0f);

        private static float GetMinWidth(RectTransform rect) => GetLayoutProperty(rect, e => e.minWidth, 0f);

        private static float GetMinHeight(RectTransform rect) => GetLayoutProperty(rect, e => e.minHeight, 0f);

        private static float GetPreferredWidth(RectTransform rect) =>
            Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0f), GetLayoutProperty(rect, e => e.preferredWidth, 0f));

        public static float GetPreferredHeight(RectTransform rect) =>
            Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0f), GetLayoutProperty(rect, e => e.preferredHeight, 0f));

        /// <summary>
        /// The value from the enabled elements of the highest priority that give one (negative
        /// means none); among equal priorities the largest wins.
        /// </summary>
        private static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null) return 0f;
            float result = defaultValue;
            int bestPriority = int.MinValue;
            foreach (ILayoutElement element in rect.gameObject.GetComponents<ILayoutElement>())
            {
                if (element is Behaviour behaviour && !behaviour.isActiveAndEnabled) continue;
                int priority = element.layoutPriority;
                if (priority < bestPriority) continue;
                float value = property(element);
                if (value < 0f) continue;
                if (priority > bestPriority)
                {
                    result = value;
                    bestPriority = priority;
                }
                else if (value > result)
                {
                    result = value;
                }
            }
            return result;
        }
    }

    /// <summary>Runs the layout passes over a rect tree, at once or at the next canvas update.</summary>
    public static class LayoutRebuilder
    {
        private static readonly List<RectTransform> _marked = new List<RectTransform>();

        /// <summary>Lays out <paramref name="layoutRoot"/> and what its groups control, now.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            Calculate(layoutRoot, e => e.CalculateLayoutInputHorizontal());
            Control(layoutRoot, 0);
            Calculate(layoutRoot, e => e.CalculateLayoutInputVertical());
            Control(layoutRoot, 1);
        }

        /// <summary>
        /// Marks the topmost rect whose layout reaches <paramref name="rect"/> to be rebuilt at the
        /// next <see cref="Canvas.ForceUpdateCanvases"/>.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null) return;
            RectTransform root = rect;
            while (root.parent is RectTransform parent && Enabled<LayoutGroup>(parent).Any())
            {
                root = parent;
            }
            if (root == rect && !Enabled<LayoutGroup>(root).Any() && !Enabled<ContentSizeFitter>(root).Any()) return;
            if (!_marked.Contains(root)) _marked.Add(root);
        }

        internal static void RebuildMarked()
        {
            RectTransform[] marked = _marked.ToArray();
            _marked.Clear();
            foreach (RectTransform root in marked)
            {
                if (root != null) ForceRebuildLayoutImmediate(root);
            }
        }

        // Children first, so a group sums sizes its children have already worked out; only a rect
        // with a layout group looks at its children.
        private static void Calculate(RectTransform rect, Action<ILayoutElement> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            if (Enabled<LayoutGroup>(rect).Any())
            {
                for (int i = 0; i < rect.childCount; i++)
                {
                    Calculate(rect.GetChild(i) as RectTransform, action);
                }
            }
            foreach (ILayoutElement element in Enabled<ILayoutElement>(rect)) action(element);
        }

        // Parents first, so a child is sized before it places its own children; a fitter sizes its
        // own rect before a group on the same object places the children.
        private static void Control(RectTransform rect, int axis)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            List<ContentSizeFitter> fitters = Enabled<ContentSizeFitter>(rect).ToList();
            List<LayoutGroup> groups = Enabled<LayoutGroup>(rect).ToList();
            if (fitters.Count == 0 && groups.Count == 0) return;
            foreach (ContentSizeFitter fitter in fitters) fitter.Fit(axis);
            foreach (LayoutGroup group in groups)
            {
                if (axis == 0) group.SetLayoutHorizontal();
                else group.SetLayoutVertical();
            }
            for (int i = 0; i < rect.childCount; i++)
            {
                Control(rect.GetChild(i) as RectTransform, axis);
            }
        }

        private static IEnumerable<T> Enabled<T>(RectTransform rect) =>
            rect.gameObject.GetComponents<T>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled);
    }
}
