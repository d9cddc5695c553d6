using System;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// One mod's hold on the game clock. A freeze is tied to the session, so it lets go when the
    /// save closes or the mod stops.
    /// </summary>
    public sealed class TaldatiaPluginClock
    {
        private readonly TaldatiaFrameworkPlugin _owner;

        internal TaldatiaPluginClock(TaldatiaFrameworkPlugin owner)
        {
            _owner = owner;
        }

        /// <summary>Stops the game clock until the returned handle is disposed.</summary>
        public IDisposable Freeze()
        {
            return _owner.SessionSubscriptions.Add(TaldatiaClockPause.Hold());
        }
    }
}
