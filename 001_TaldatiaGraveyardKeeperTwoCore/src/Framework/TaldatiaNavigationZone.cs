using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // Marks a region of a page: navigation moves only between items in the same zone.
    internal sealed class TaldatiaNavigationZone : MonoBehaviour
    {
        /// <summary>
        /// Items with no zone above them all match null, so they share one zone.
        /// </summary>
        internal static TaldatiaNavigationZone Of(Component item) => item.GetComponentInParent<TaldatiaNavigationZone>();
    }
}
