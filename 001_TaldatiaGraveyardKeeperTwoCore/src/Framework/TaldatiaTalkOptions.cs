using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// How a script's dialogue is shown while it plays.
    /// </summary>
    public sealed class TaldatiaTalkOptions
    {
        /// <summary>
        /// The colour of the speech bubble, if one is set.
        /// </summary>
        public Color? BubbleColor { get; set; }

        /// <summary>
        /// Whether the talk plays only once.
        /// </summary>
        public bool Once { get; set; }
    }
}
