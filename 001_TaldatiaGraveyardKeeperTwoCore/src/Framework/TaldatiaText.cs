using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>A text.</summary>
    public sealed class TaldatiaText(string text, TaldatiaTextKind kind = TaldatiaTextKind.Label) : TaldatiaComponent
    {
        /// <summary>Whether it wraps to several lines. One line otherwise.</summary>
        public bool Wrap { get; set; }

        /// <summary>How it is placed in its column. Left the default.</summary>
        public TaldatiaAlign Align { get; set; }

        /// <summary>A size other than the style's own, for a header or a section title.</summary>
        public TaldatiaTextSize? Size { get; set; }

        /// <summary>How much of the leftover width it asks for.</summary>
        public float? Fill { get; set; }

        /// <summary>The width it is given in the row. <see cref="TaldatiaText.WidthOf"/> measures the width it needs to be not cut off.</summary>
        public float? Width { get; set; }

        /// <summary>The width a single line of it takes.</summary>
        public static float WidthOf(TaldatiaPageBuilder page, string text, TaldatiaTextKind kind = TaldatiaTextKind.Label) =>
            Mathf.Ceil(TaldatiaTextMeasure.Width(page.Root, Style(kind), text));

        // Leaves a line gap to the next item of a column.
        internal override bool LeavesLineGap => true;

        protected internal override RectTransform Build(Transform parent)
        {
            TextMeshProUGUI label = TaldatiaUi.Text(parent, Style(kind), text, Wrap,
                Size is { } size ? (int)size : null);
            // Start and any value not listed both come out as left aligned.
            label.alignment = Align switch
            {
                TaldatiaAlign.Center => TextAlignmentOptions.Center,
                TaldatiaAlign.End => TextAlignmentOptions.Right,
                _ => TextAlignmentOptions.Left,
            };
            RectTransform rect = label.rectTransform;
            // Width and Fill may both be set. The fixed width is applied before the share.
            if (Width is { } width) TaldatiaUi.Fixed(rect, width);
            TaldatiaBox.Share(rect, Fill, InColumn);
            // A left aligned text lines up on its own left edge.
            if (Align == TaldatiaAlign.Start) TaldatiaTextFit.AlignLeftEdges([label], 0);
            return rect;
        }

        /// <summary>
        /// Label, and any kind not listed here, takes the Label style.
        /// </summary>
        private static TaldatiaTextStyle Style(TaldatiaTextKind kind) => kind switch
        {
            TaldatiaTextKind.Name => TaldatiaTheme.Name,
            TaldatiaTextKind.Detail => TaldatiaTheme.Detail,
            TaldatiaTextKind.Value => TaldatiaTheme.Value,
            TaldatiaTextKind.Title => TaldatiaTheme.Title,
            _ => TaldatiaTheme.Label,
        };
    }
}
