using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // Stretches a divider down to the bottom edge of Columns, plus Below. The length is
    // measured in world space and scaled back into the divider's own units. With a Sorting
    // canvas set, the divider draws one order above the nearest canvas above its parent.
    internal sealed class TaldatiaDividerFollow : MonoBehaviour
    {
        public RectTransform Columns { get; set; }
        public float Below { get; set; }
        public Canvas Sorting { get; set; }

        private void LateUpdate()
        {
            var rect = (RectTransform)transform;
            if (Sorting != null)
            {
                // The search starts at the parent, so a canvas on the divider itself (the Sorting
                // one) is never the one matched.
                var beside = rect.parent.GetComponentInParent<Canvas>(true);
                if (beside != null)
                {
                    Sorting.overrideSorting = true;
                    Sorting.sortingOrder = beside.sortingOrder + 1;
                }
            }
            if (Columns == null)
            {
                return;
            }
            // lossyScale.y converts the world-space drop back into the divider's own units; at
            // zero or negative scale there is no usable ratio, so the last size stays.
            var scale = rect.lossyScale.y;
            if (scale <= 0f)
            {
                return;
            }
            var corners = new Vector3[4];
            Columns.GetWorldCorners(corners);
            // corners[0] is the bottom-left corner, so the height runs from the divider's pivot
            // down to the columns' bottom edge. Example: pivot at y 500, bottom at 300, scale 2
            // and Below 4 give a height of 104.
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, (rect.position.y - corners[0].y) / scale + Below);
        }
    }
}
