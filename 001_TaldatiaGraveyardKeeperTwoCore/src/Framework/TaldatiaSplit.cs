using LazyBearTechnology;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Two plates next to each other under a shared title. The left one keeps its padding,
    /// the right one sits flush.
    /// </summary>
    public sealed class TaldatiaSplit(float leftWidth, string leftTitle, Action<TaldatiaPageBuilder> left, Action<TaldatiaPageBuilder> right) : TaldatiaComponent
    {
        /// <summary>A block above the plates - tabs, a single item - lined up with the right half.</summary>
        public Action<TaldatiaPageBuilder> Top { get; set; }

        /// <summary>A block above the left plate, in a column as wide as the left half.</summary>
        public Action<TaldatiaPageBuilder> TopLeft { get; set; }

        /// <summary>The right half's own title, when it needs one.</summary>
        public string RightTitle { get; set; }

        /// <summary>Fills a slot in the header above the right plate.</summary>
        public Action<TaldatiaPageBuilder> RightHeader { get; set; }

        /// <summary>The keys shown beside the left title.</summary>
        public GameKey LeftKey { get; set; }

        /// <summary>
        /// Shown together with LeftKey on the header's left plate.
        /// </summary>
        public GameKey RightKey { get; set; }

        /// <summary>Dims the right half while it is out of reach.</summary>
        public TaldatiaBinding<bool>? RightDimmed { get; set; }

        protected internal override RectTransform Build(Transform parent)
        {
            RectTransform split = TaldatiaUi.Column(parent, "Split", 0f);
            // The split takes the height that is left in its parent.
            TaldatiaUi.Element(split).flexibleHeight = 1f;
            TaldatiaPageBuilder builder = BuilderFor(split);
            if (Top != null || TopLeft != null)
            {
                // The top block starts where the right half does: the left half's width is taken
                // either by the top-left column or by empty space.
                TaldatiaPageShorthands.Row(builder, row =>
                {
                    if (TopLeft != null) LeftColumn(row, new TaldatiaColumn(TopLeft) { Gap = 0 });
                    else row.Add<TaldatiaSpace>(new TaldatiaSpace(leftWidth + 7f));
                    if (Top != null) TaldatiaPageShorthands.Column(row, Top, 0, 1);
                }, 0f);
                // Four units between the top block and the header.
                builder.Add<TaldatiaSpace>(new TaldatiaSpace(0, 4));
            }
            TaldatiaWidgets.SplitHeaderParts header = TaldatiaWidgets.SplitHeader(split, leftTitle, RightTitle, leftWidth, RightHeader != null);
            if (LeftKey != null || RightKey != null)
                TaldatiaWidgets.SectionKeys(header.LeftPlate, LeftKey, RightKey, Watcher);
            // The slot is only asked for when RightHeader is set, so RightHeader is not null here.
            if (header.RightSlot != null) RightHeader(BuilderFor(header.RightSlot));
            TaldatiaRow row = builder.Add<TaldatiaRow>(new TaldatiaRow(row =>
            {
                LeftColumn(row, new TaldatiaColumn(left) { Gap = 0, Panel = true })
                    .gameObject.AddComponent<TaldatiaNavigationZone>();
                // Fill 1 lets the right half take all the width the left one leaves.
                row.Add<TaldatiaColumn>(new TaldatiaColumn(right) { Gap = 0, Fill = 1, Panel = true, Dimmed = RightDimmed });
            }) { Gap = 0, Stretch = true });
            // The plates' row stretches down the height the split was given.
            TaldatiaUi.Element(row.Root).flexibleHeight = 1f;
            // The divider is handed the row that holds both plates.
            header.Divider.Columns = row.Root;
            return split;
        }

        /// <summary>The left column, with the padding of the whole plate: the right one sits flush.</summary>
        private RectTransform LeftColumn(TaldatiaPageBuilder row, TaldatiaColumn column)
        {
            // The 7 extra units are taken back by the right padding. Example: leftWidth 200 gives
            // a column 207 wide with 200 for its items.
            column.Width = leftWidth + 7f;
            RectTransform root = row.Add<TaldatiaColumn>(column).Root;
            root.GetComponent<VerticalLayoutGroup>().padding.right = 7;
            return root;
        }
    }
}
