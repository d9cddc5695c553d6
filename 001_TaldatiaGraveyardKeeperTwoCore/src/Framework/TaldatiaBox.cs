using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A component with an optional fixed width or height and an optional share of its parent's line.
    /// </summary>
    public abstract class TaldatiaBox : TaldatiaComponent
    {
        protected TaldatiaBox() { }

        /// <summary>The share of its parent's line it stretches to fill. Without it, it keeps to its length.</summary>
        public float? Fill { get; set; }

        /// <summary>A fixed width.</summary>
        public float? Width { get; set; }

        /// <summary>A fixed height.</summary>
        public float? Height { get; set; }

        protected void Place(RectTransform box)
        {
            // A missing side is passed as -1 so only the given side is fixed.
            if (Width != null || Height != null)
                TaldatiaUi.Fixed(box, Width ?? -1f, Height ?? -1f);

            // A fixed height leaves spare room in a stacked box, so its children are centred
            // vertically rather than packed at the top.
            if (Height != null && box.GetComponent<VerticalLayoutGroup>() is { } stack)
                stack.childAlignment = TextAnchor.MiddleLeft;

            Share(box, Fill, InColumn);
        }

        /// <summary>
        /// Shared with components that are not boxes, so an image lays out by the same rule.
        /// </summary>
        internal static void Share(RectTransform box, float? fill, bool inColumn)
        {
            if (fill is { } share)
            {
                // Within a row the share is a width; within a column it is a height
                if (inColumn) TaldatiaUi.FillHeight(box, share);
                else TaldatiaUi.Fill(box, share);
            }
            else if (!inColumn)
            {
                // Without a share it does not stretch across its row
                TaldatiaUi.Element(box).flexibleWidth = 0f;
            }
        }
    }
}
