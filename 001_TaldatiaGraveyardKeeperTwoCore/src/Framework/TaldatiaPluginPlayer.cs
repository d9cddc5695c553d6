using System;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>The player for a plug-in: walks, held controls and carried items, each ended at the latest when the session ends.</summary>
    public sealed class TaldatiaPluginPlayer
    {
        private readonly TaldatiaFrameworkPlugin _owner;

        internal TaldatiaPluginPlayer(TaldatiaFrameworkPlugin owner)
        {
            _owner = owner;
        }

        /// <summary>Walks the player to <paramref name="position"/>; <paramref name="arrived"/> runs once there. Disposing stops the walk.</summary>
        public IDisposable WalkTo(Vector3 position, Action arrived = null) =>
            _owner.SessionSubscriptions.Add(TaldatiaPlayerWalk.Start(position, arrived, _owner.PluginLogger));

        /// <summary>Holds the player's controls until disposed.</summary>
        public IDisposable TakeControl() => _owner.SessionSubscriptions.Add(TaldatiaPlayerControl.Take());

        /// <summary>Carries <paramref name="item"/> over the player's head; <paramref name="putDown"/> runs when it is put down.</summary>
        public IDisposable AddOverheadItem(Item item, Action putDown = null, TaldatiaOverheadRule rule = TaldatiaOverheadRule.Vanilla) =>
            _owner.SessionSubscriptions.Add(TaldatiaOverhead.Add(item, putDown, rule, _owner.PluginLogger));
    }
}
