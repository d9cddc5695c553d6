/*
 * Builds a scrolling list: it creates the scroll view, lets it fill the available height,
 * optionally widens the viewport sideways by Bleed plus one, pads the item container back in by
 * the same amount, then builds the items into that container.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A list that scrolls.
    /// </summary>
    public sealed class TaldatiaScroll(Action<TaldatiaPageBuilder> build) : TaldatiaComponent
    {
        /// <summary>
        /// How far the items' highlight may go beyond the viewport at the sides.
        /// </summary>
        public float Bleed { get; set; }

        protected internal override RectTransform Build(Transform parent)
        {
            var scroll = TaldatiaUi.Scroll(parent, out ScrollRect rect);
            TaldatiaUi.FillHeight(rect);
            if (Bleed > 0)
            {
                RectTransform viewport = rect.viewport;
                if (viewport is not null)
                {
                    // With a Bleed of 4, the inset is 5, so the viewport reaches 5 units past each
                    // side. Padding of 5 puts the items back where they were, and only their
                    // highlight spills into that margin.
                    float inset = Bleed + 1f;
                    viewport.offsetMin = new Vector2(-inset, viewport.offsetMin.y);
                    viewport.offsetMax = new Vector2(inset, viewport.offsetMax.y);
                    RectOffset padding = scroll.GetComponent<VerticalLayoutGroup>().padding;
                    padding.left = padding.right = (int)inset;
                }
            }
            build(BuilderFor(scroll));
            return (RectTransform)rect.transform;
        }
    }
}
