using System;
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>Game events heard through Core's patches, passed on to whoever listens.</summary>
    internal static class TaldatiaPatchedEvents
    {
        private static readonly List<Action<GlobalEventsSystem.Event.Type, string>> _triggered =
            new List<Action<GlobalEventsSystem.Event.Type, string>>();

        /// <summary>Each trigger the game fires (a craft done, a fight won, sleep, ...).</summary>
        internal static IDisposable Triggered(Action<GlobalEventsSystem.Event.Type, string> handler)
        {
            _triggered.Add(handler);
            return new TaldatiaUndo(() => _triggered.Remove(handler));
        }

        private static readonly List<Action<GameBalance>> _balanceLoaded = new List<Action<GameBalance>>();

        /// <summary>Each time the game has loaded its balance, after the plug-ins' entries are in it.</summary>
        internal static IDisposable BalanceLoaded(Action<GameBalance> handler)
        {
            _balanceLoaded.Add(handler);
            return new TaldatiaUndo(() => _balanceLoaded.Remove(handler));
        }

        internal static void RaiseBalanceLoaded(GameBalance balance)
        {
            foreach (var handler in _balanceLoaded.ToArray())
            {
                TaldatiaSafe.Run(() => handler(balance), "TaldatiaPatchedEvents|Balance loaded");
            }
        }

        internal static void RaiseTriggered(GlobalEventsSystem.Event.Type type, string id)
        {
            foreach (var handler in _triggered.ToArray())
            {
                TaldatiaSafe.Run(() => handler(type, id), $"TaldatiaPatchedEvents|The game's {type} trigger");
            }
        }
    }
}
