using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>Empty room used to space the items out.</summary>
    public sealed class TaldatiaSpace(float width = 0, float height = 0) : TaldatiaComponent
    {
        /// <summary>
        /// Both sizes default to 0, so only the one that is given takes room.
        /// </summary>
        protected internal override RectTransform Build(Transform parent) => TaldatiaUi.Space(parent, width, height);
    }
}
