/*
 * Measure splits the children into rows for the group's inner width. The vertical input,
 * horizontal placement and vertical placement each call it again, so they agree on the rows only
 * while the group's width and the children's sizes stay the same between those calls. The
 * horizontal input takes the widest child minimum as the group's minimum and a single-row sum as
 * its preferred width. The vertical input adds up the row heights plus one spacing between each
 * pair of rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // Packs children side by side in rows, each at its preferred width, wrapping to a new
    // row when the next child would not fit.
    internal sealed class TaldatiaFlowLayoutGroup : LayoutGroup
    {
        private sealed class Line
        {
            internal List<(RectTransform Child, float Width)> Children { get; } = new();

            internal float Width { get; private set; }
            internal float Height { get; private set; }

            internal void Add(RectTransform child, float width, float height, float spacing)
            {
                // Spacing goes only between children, so widths 40 and 60 with spacing 5 make a
                // row 105 wide.
                Width += (Children.Count > 0 ? spacing : 0f) + width;
                Height = Mathf.Max(Height, height);
                Children.Add((child, width));
            }
        }

        internal float Spacing { get; set; }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            var minimum = 0f;
            var preferred = 0f;
            foreach (var child in rectChildren)
            {
                minimum = Mathf.Max(minimum, LayoutUtility.GetMinSize(child, 0));
                preferred += LayoutUtility.GetPreferredSize(child, 0) + Spacing;
            }
            // Spacing is added after every child and then taken off once. Widths 40 and 60 with
            // spacing 5 give 110 - 5 = 105, and with no children 0 - 5 is clamped to 0.
            preferred = Mathf.Max(0f, preferred - Spacing);
            SetLayoutInputForAxis(minimum + padding.horizontal, preferred + padding.horizontal, 0f, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            var lines = Measure(rectTransform.rect.width - padding.horizontal);
            var height = padding.vertical + Spacing * Mathf.Max(0, lines.Count - 1);
            foreach (var line in lines)
            {
                height += line.Height;
            }
            SetLayoutInputForAxis(height, height, 0f, 1);
        }

        public override void SetLayoutHorizontal()
        {
            var width = rectTransform.rect.width - padding.horizontal;
            foreach (var line in Measure(width))
            {
                // An alignment of 0 starts the row at the left padding, 0.5 centres it in the
                // leftover width and 1 pushes it right. A row wider than the available width
                // starts at the left.
                var x = padding.left + Mathf.Max(0f, width - line.Width) * GetAlignmentOnAxis(0);
                foreach (var (child, childWidth) in line.Children)
                {
                    SetChildAlongAxis(child, 0, x, childWidth);
                    x += childWidth + Spacing;
                }
            }
        }

        public override void SetLayoutVertical()
        {
            float y = padding.top;
            foreach (var line in Measure(rectTransform.rect.width - padding.horizontal))
            {
                foreach (var (child, _) in line.Children)
                {
                    var height = LayoutUtility.GetPreferredSize(child, 1);
                    SetChildAlongAxis(child, 1, y + (line.Height - height) * GetAlignmentOnAxis(1), height);
                }
                y += line.Height + Spacing;
            }
        }

        private List<Line> Measure(float available)
        {
            var lines = new List<Line>();
            Line line = null;
            foreach (var child in rectChildren)
            {
                // The preferred width is capped at the available width but never goes below the
                // minimum, so a child whose minimum is too wide still overflows.
                var width = Mathf.Max(LayoutUtility.GetMinSize(child, 0), Mathf.Min(LayoutUtility.GetPreferredSize(child, 0), available));
                // The first child always opens a row. With 100 available and spacing 5, children
                // of 40 and 60 give 40 + 5 + 60 = 105, so the 60 wraps.
                if (line == null || line.Width + Spacing + width > available)
                {
                    lines.Add(line = new Line());
                }
                line.Add(child, width, LayoutUtility.GetPreferredSize(child, 1), Spacing);
            }
            return lines;
        }
    }
}
