/*
 * Builds a card panel under the parent and sizes it like any box, then builds its one component
 * inside the card.
 */
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A card: a panel holding one component.
    /// </summary>
    public sealed class TaldatiaCard : TaldatiaBox
    {
        public TaldatiaComponent Content { get; }

        public TaldatiaCard(TaldatiaComponent content) => Content = content;

        protected internal override RectTransform Build(Transform parent)
        {
            var child = TaldatiaUi.Card(parent, "Card");
            Place(child);

            // The content is added through a builder on the card, which throws unless the card is
            // being built on a page.
            BuilderFor(child).Add(Content);
            return child;
        }
    }
}
