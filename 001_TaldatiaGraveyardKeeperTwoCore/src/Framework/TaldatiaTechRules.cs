/*
 * Two tree cells overlap only when both scaled distances are below node size: neighbours a whole
 * step apart (210, 80) never overlap, half steps (105, 40) do.
 */
using System;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal static class TaldatiaTechRules
    {
        internal const float NodeWidth = 160f;

        internal const float NodeHeight = 80f;

        internal const float ColumnSpacing = 210f;

        internal const float RowSpacing = 80f;

        internal static bool Overlaps(float columnA, float rowA, float columnB, float rowB)
        {
            return Math.Abs(columnA - columnB) * ColumnSpacing < NodeWidth && Math.Abs(rowA - rowB) * RowSpacing < NodeHeight;
        }
    }
}
