// Stand-in for Unity's UI core (the engine is not available here): RectTransform with its plain
// anchor/pivot/size maths, Canvas, CanvasGroup, RectOffset, TextAnchor, RectTransformUtility, the
// EventSystem's selection, and UnityEvent listeners. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A transform with a rectangle: anchors in the parent's rect, a pivot and a size.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get; set; }

        /// <summary>The lower-left corner's offset from the lower-left anchor.</summary>
        public Vector2 offsetMin
        {
            get => new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y);
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += new Vector2(offset.x * (1f - pivot.x), offset.y * (1f - pivot.y));
            }
        }

        /// <summary>The upper-right corner's offset from the upper-right anchor.</summary>
        public Vector2 offsetMax
        {
            get => new Vector2(anchoredPosition.x + sizeDelta.x * (1f - pivot.x), anchoredPosition.y + sizeDelta.y * (1f - pivot.y));
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += new Vector2(offset.x * pivot.x, offset.y * pivot.y);
            }
        }

        /// <summary>The rectangle in local space, its origin at the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Size;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Fills four corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }

            Rect r = rect;
            fourCornersArray[0] = LocalToWorld(new Vector2(r.xMin, r.yMin));
            fourCornersArray[1] = LocalToWorld(new Vector2(r.xMin, r.yMax));
            fourCornersArray[2] = LocalToWorld(new Vector2(r.xMax, r.yMax));
            fourCornersArray[3] = LocalToWorld(new Vector2(r.xMax, r.yMin));
        }

        /// <summary>The size: the parent's size between the anchors, plus sizeDelta.</summary>
        internal Vector2 Size
        {
            get
            {
                Vector2 parentSize = ParentSize;
                return new Vector2(
                    parentSize.x * (anchorMax.x - anchorMin.x) + sizeDelta.x,
                    parentSize.y * (anchorMax.y - anchorMin.y) + sizeDelta.y);
            }
        }

        private Vector2 ParentSize => parent is RectTransform p ? p.Size : Vector2.zero;

        /// <summary>Sets the size along one axis (0 horizontal, 1 vertical), keeping the anchors.</summary>
        internal void SetSizeAlongAxis(int axis, float size)
        {
            Vector2 parentSize = ParentSize;
            Vector2 delta = sizeDelta;
            if (axis == 0) delta.x = size - parentSize.x * (anchorMax.x - anchorMin.x);
            else delta.y = size - parentSize.y * (anchorMax.y - anchorMin.y);
            sizeDelta = delta;
        }

        /// <summary>
        /// Anchors one axis to the parent's left (axis 0) or top (axis 1) edge and places the rect
        /// <paramref name="inset"/> in from it with the given size, as a layout group does.
        /// </summary>
        internal void SetInsetAndSizeFromLeadingEdge(int axis, float inset, float size)
        {
            bool fromTop = axis == 1;
            float anchor = fromTop ? 1f : 0f;
            Vector2 min = anchorMin, max = anchorMax, delta = sizeDelta, position = anchoredPosition;
            if (axis == 0)
            {
                min.x = max.x = anchor;
                delta.x = size;
                position.x = inset + size * pivot.x;
            }
            else
            {
                min.y = max.y = anchor;
                delta.y = size;
                position.y = -inset - size * (1f - pivot.y);
            }
            anchorMin = min;
            anchorMax = max;
            sizeDelta = delta;
            anchoredPosition = position;
        }

        /// <summary>Where the pivot sits in the parent's local space (the parent's pivot is its origin).</summary>
        private Vector2 LocalPositionInParent
        {
            get
            {
                if (!(parent is RectTransform p)) return Vector2.zero;
                Rect r = p.rect;
                float ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x;
                float ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
                return new Vector2(r.xMin + r.width * ax, r.yMin + r.height * ay) + anchoredPosition;
            }
        }

        /// <summary>
        /// A local point in world space: scaled by each localScale and moved up the chain of rects
        /// to the topmost one, which stands at its transform position (rotation is not modelled).
        /// </summary>
        internal Vector3 LocalToWorld(Vector2 point)
        {
            var scaled = new Vector2(point.x * localScale.x, point.y * localScale.y);
            if (parent is RectTransform p) return p.LocalToWorld(LocalPositionInParent + scaled);
            return position + (Vector3)scaled;
        }

        /// <summary>The inverse of <see cref="LocalToWorld"/>.</summary>
        internal Vector2 WorldToLocal(Vector3 point)
        {
            Vector2 inParent = parent is RectTransform p
                ? p.WorldToLocal(point) - LocalPositionInParent
                : (Vector2)(point - position);
            return new Vector2(
                localScale.x != 0f ? inParent.x / localScale.x : 0f,
                localScale.y != 0f ? inParent.y / localScale.y : 0f);
        }
    }

    /// <summary>Spacing on the four sides of a rect.</summary>
    public class RectOffset
    {
        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }

        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    /// <summary>Where something sits in a box; the order gives column (value % 3) and row (value / 3).</summary>
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    /// <summary>The root of a UI tree. Its settings are held; nothing is drawn.</summary>
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;

        /// <summary>Runs the layout of every rect marked for rebuild (the only canvas update done here).</summary>
        public static void ForceUpdateCanvases() => UI.LayoutRebuilder.RebuildMarked();
    }

    /// <summary>Fades and blocks a whole subtree; the flags are held for code to read.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The box around <paramref name="child"/> and its active rect descendants, in the local
        /// space of <paramref name="root"/>.
        /// </summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var corners = new Vector3[4];
            bool any = false;
            Vector2 min = Vector2.zero, max = Vector2.zero;
            foreach (RectTransform rect in ActiveRects(child))
            {
                rect.GetWorldCorners(corners);
                foreach (Vector3 world in corners)
                {
                    Vector2 local = root is RectTransform r ? r.WorldToLocal(world) : (Vector2)(world - root.position);
                    if (!any)
                    {
                        min = max = local;
                        any = true;
                        continue;
                    }
                    min = new Vector2(Mathf.Min(min.x, local.x), Mathf.Min(min.y, local.y));
                    max = new Vector2(Mathf.Max(max.x, local.x), Mathf.Max(max.y, local.y));
                }
            }

            if (!any) return new Bounds(Vector3.zero, Vector3.zero);
            return new Bounds((Vector3)((min + max) / 2f), (Vector3)(max - min));
        }

        private static IEnumerable<RectTransform> ActiveRects(Transform node)
        {
            if (node == null || !node.gameObject.activeInHierarchy) yield break;
            if (node is RectTransform rect) yield return rect;
            for (int i = 0; i < node.childCount; i++)
            {
                foreach (RectTransform inner in ActiveRects(node.GetChild(i))) yield return inner;
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>Keeps which object is selected and tells the selectables when that changes.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;

            GameObject previous = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            if (previous != null)
            {
                foreach (UI.Selectable selectable in previous.GetComponents<UI.Selectable>()) selectable.Deselected();
            }
            if (selected != null)
            {
                foreach (UI.Selectable selectable in selected.GetComponents<UI.Selectable>()) selectable.Selected();
            }
        }

        private void OnEnable()
        {
            if (current == null) current = this;
        }

        private void OnDisable()
        {
            if (current == this) current = null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Whether a persistent (serialized) listener is called.</summary>
    public enum UnityEventCallState
    {
        Off = 0,
    }

    /// <summary>
    /// The listener lists shared by every UnityEvent. Persistent listeners come from serialized
    /// scene data, which the stand-in never loads, so that list holds only what was put in it.
    /// </summary>
    public abstract class UnityEventBase
    {
        private readonly List<UnityEventCallState> _persistent = new List<UnityEventCallState>();
        internal readonly List<Delegate> Listeners = new List<Delegate>();

        public int GetPersistentEventCount() => _persistent.Count;

        public void SetPersistentListenerState(int index, UnityEventCallState state) => _persistent[index] = state;

        internal UnityEventBase CopyPersistentInto(UnityEventBase copy)
        {
            copy._persistent.AddRange(_persistent);
            return copy;
        }

        public void RemoveAllListeners() => Listeners.Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Listeners.Add(call);

        /// <summary>Calls every listener, in the order added.</summary>
        public void Invoke()
        {
            foreach (Delegate listener in Listeners.ToArray()) ((UnityAction)listener)();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Listeners.Add(call);

        /// <summary>Calls every listener with the value, in the order added.</summary>
        public void Invoke(T0 arg0)
        {
            foreach (Delegate listener in Listeners.ToArray()) ((UnityAction<T0>)listener)(arg0);
        }
    }
}
