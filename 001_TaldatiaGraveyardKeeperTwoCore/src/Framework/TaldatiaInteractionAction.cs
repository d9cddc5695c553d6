using BepInEx.Logging;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// One choice one mod offers - a label that decides when it is on the menu and the action
    /// that runs when it is clicked, together.
    /// </summary>
    internal sealed class TaldatiaInteractionAction<TRun> where TRun : System.Delegate
    {
        public TaldatiaInteractionAction(TaldatiaBinding<string> label, TRun run)
        {
            _label = label;
            Run = run;
        }

        public TRun Run { get; }

        /// <summary>
        /// What appears on the menu this instant, or null when it has nothing to offer now. A
        /// label that throws is logged once and stays off from then on.
        /// </summary>
        public string LabelNow(ManualLogSource logger)
        {
            // After one throw the label is never evaluated again for the life of this object.
            if (_broken)
            {
                return null;
            }
            try
            {
                string text = _label.Current;
                // Both a null and an empty label give null, so an empty string hides the action
                // from the menu.
                return text is { Length: > 0 } ? text : null;
            }
            catch (System.Exception ex)
            {
                // Set before logging, so the error is written once even if logging itself throws.
                _broken = true;
                logger.LogError("TaldatiaPluginInteractions|A label threw, so its action is off until the mod " +
                    "reloads: " + ex);
                return null;
            }
        }

        private readonly TaldatiaBinding<string> _label;
        private bool _broken;
    }
}
