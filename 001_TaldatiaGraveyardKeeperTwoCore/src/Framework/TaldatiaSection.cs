/*
 * Builds a section heading from the title. Key hints for the left and right keys are added only
 * when at least one key is given and a watcher exists. It returns the header's parent row, so the
 * caller lays out the whole row and not just the text.
 */
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>A section heading.</summary>
    public sealed class TaldatiaSection(string title, GameKey leftKey = null, GameKey rightKey = null) : TaldatiaComponent
    {
        protected internal override RectTransform Build(Transform parent)
        {
            TaldatiaTextWidget header = TaldatiaWidgets.HangingSection(parent, title);
            if ((leftKey != null || rightKey != null) && Watcher != null)
                TaldatiaWidgets.SectionKeys(header, leftKey, rightKey, Watcher);
            return (RectTransform)header.Root.parent; // the section's own row
        }
    }
}
