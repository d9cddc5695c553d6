/*
 * Adapts a TaldatiaRegion to the widget interface. The widget is rooted at the given box, and its
 * Refresh forwards to the region's Refresh.
 */
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal sealed class TaldatiaRegionWidget : TaldatiaWidget
    {
        private readonly TaldatiaRegion _region;

        public TaldatiaRegionWidget(RectTransform box, TaldatiaRegion region) : base(box)
        {
            _region = region;
        }

        public override void Refresh()
        {
            _region.Refresh();
        }
    }
}
