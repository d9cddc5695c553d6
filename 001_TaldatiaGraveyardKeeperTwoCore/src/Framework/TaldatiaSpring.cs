using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>One space that takes what is left of the plate. Between two items: First at the left wall, second at the right.</summary>
    public sealed class TaldatiaSpring : TaldatiaComponent
    {
        /// <summary>
        /// Has no size of its own. The room it fills is whatever the layout leaves.
        /// </summary>
        protected internal override RectTransform Build(Transform parent) => TaldatiaUi.Spring(parent);
    }
}
