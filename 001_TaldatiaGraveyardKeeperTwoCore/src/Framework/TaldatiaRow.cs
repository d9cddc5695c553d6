using System;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>Items side by side in one row.</summary>
    public sealed class TaldatiaRow(Action<TaldatiaPageBuilder> build) : TaldatiaBox
    {
        /// <summary>How far apart the items are.</summary>
        public float Gap { get; set; } = 6f;

        /// <summary>Which side the row hugs. <c>Left</c> by default.</summary>
        public TaldatiaAlign Align { get; set; }

        /// <summary>How the items line up down the row. Centred by default.</summary>
        public TaldatiaAlign VerticalAlign { get; set; } = TaldatiaAlign.Center;

        /// <summary>Reserves height even where there is nothing to show.</summary>
        public float? MinHeight { get; set; }

        /// <summary>Whether the items fill the plate across.</summary>
        public bool Stretch { get; set; }

        /// <summary>Wraps items onto a new line where the plate runs out of room, instead of compacting them.</summary>
        public bool Wrap { get; set; }

        protected internal override RectTransform Build(Transform parent)
        {
            TextAnchor anchor = TaldatiaPageBuilder.Anchor(Align, VerticalAlign);
            // With Wrap, Stretch is ignored: a flow layout is used instead of a row.
            RectTransform row = Wrap ? TaldatiaUi.Flow(parent, "Row", Gap, anchor)
                : TaldatiaUi.Row(parent, "Row", Gap, null, anchor, Stretch);
            Place(row);
            // Left unset, the row keeps whatever height its items give it.
            if (MinHeight is { } reserved) TaldatiaUi.Element(row).minHeight = reserved;
            // The items are built into the row only after it has been placed.
            build(BuilderFor(row));
            return row;
        }
    }
}
