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
        private static readonly List<Action<WgoData>> _worldObjectRemoved = new List<Action<WgoData>>();
        private static readonly List<Action<WgoPart, ZombieWgoData>> _zombieViewReady = new List<Action<WgoPart, ZombieWgoData>>();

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

        /// <summary>Each object that leaves the world (not a move between scenes).</summary>
        internal static IDisposable WorldObjectRemoved(Action<WgoData> handler)
        {
            _worldObjectRemoved.Add(handler);
            return new TaldatiaUndo(() => _worldObjectRemoved.Remove(handler));
        }

        /// <summary>Each zombie view once the game has set up its skin.</summary>
        internal static IDisposable ZombieViewReady(Action<WgoPart, ZombieWgoData> handler)
        {
            _zombieViewReady.Add(handler);
            return new TaldatiaUndo(() => _zombieViewReady.Remove(handler));
        }

        internal static void RaiseWorldObjectRemoved(WgoData data)
        {
            foreach (var handler in _worldObjectRemoved.ToArray())
            {
                TaldatiaSafe.Run(() => handler(data), $"TaldatiaPatchedEvents|{data.id} leaving the world");
            }
        }

        internal static void RaiseZombieViewReady(WgoPart part, ZombieWgoData zombie)
        {
            foreach (var handler in _zombieViewReady.ToArray())
            {
                TaldatiaSafe.Run(() => handler(part, zombie), $"TaldatiaPatchedEvents|The view of {zombie.id}");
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
