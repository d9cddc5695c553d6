using System;
using System.ComponentModel;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Main menu additions for one mod.
    /// </summary>
    public sealed class TaldatiaPluginMainMenu
    {
        private readonly TaldatiaFrameworkPlugin _owner;

        internal TaldatiaPluginMainMenu(TaldatiaFrameworkPlugin owner)
        {
            _owner = owner;
        }

        //Does nothing and goes away in the next major version.
        [Obsolete("Only Taldatia Core shows a line on the main menu, so this does nothing. It goes away in the next major version.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IDisposable AddLine(string label, string value)
        {
            // TaldatiaUndo.None is returned so callers can still dispose the result as before.
            return TaldatiaUndo.None;
        }

        //A popup on the main menu. It goes away with the mod.
        public IDisposable AddPopup(string header, string text)
        {
            // Added to the mod's subscriptions, so the popup is removed when the mod stops, or
            // earlier through the returned handle.
            return _owner.Subscriptions.Add(TaldatiaMainMenu.AddPopup(header, text));
        }
    }
}
