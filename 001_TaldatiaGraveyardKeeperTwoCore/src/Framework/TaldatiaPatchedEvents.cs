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

        internal static void RaiseTriggered(GlobalEventsSystem.Event.Type type, string id)
        {
            foreach (var handler in _triggered.ToArray())
            {
                TaldatiaSafe.Run(() => handler(type, id), $"TaldatiaPatchedEvents|The game's {type} trigger");
            }
        }
    }
}
