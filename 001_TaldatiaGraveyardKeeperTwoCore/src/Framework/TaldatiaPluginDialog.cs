using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>How one plug-in's talks look.</summary>
    public sealed class TaldatiaPluginDialog
    {
        internal TaldatiaPluginDialog()
        {
        }

        /// <summary>The colour of the plug-in's quest markers, quest book lines and answers.</summary>
        public Color BubbleColor { get; set; } = Color.white;
    }
}
