using System;
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// The game's start, its leaving and each new day. The start is heard on the game's own
    /// GameStarted event, behind the game's handlers; leaving and new days are seen by Tick.
    /// </summary>
    internal static class TaldatiaGameEvents
    {
        private static readonly List<Action> _started = new List<Action>();
        private static readonly List<Action> _closed = new List<Action>();
        private static readonly List<Action<int>> _newDay = new List<Action<int>>();
        private static (Action<Action> add, Action<Action> remove) _hook;
        private static int _day;

        /// <summary>On every game start, after the game's own start handlers.</summary>
        internal static IDisposable GameStarted(Action handler) => Add(_started, handler);

        /// <summary>When the loaded save is left.</summary>
        internal static IDisposable SaveClosed(Action handler) => Add(_closed, handler);

        /// <summary>When the game's day moves on, with the new day.</summary>
        internal static IDisposable NewDay(Action<int> handler) => Add(_newDay, handler);

        /// <summary>
        /// Called once MainGame.Start has added the game's own handlers: takes ours off its start
        /// event and adds them again, so they run behind the game's.
        /// </summary>
        internal static void OnMainGameStarted()
        {
            if (_hook.add == null)
            {
                _hook = TaldatiaEventHooks.Find<Action>(typeof(MainGame), nameof(MainGame.GameStarted), () => MainGame.Instance);
            }
            _hook.remove(RaiseStarted);
            _hook.add(RaiseStarted);
        }

        /// <summary>Once a frame: notices the game being left and a new day.</summary>
        internal static void Tick()
        {
            if (TaldatiaGame.Started is null)
            {
                return;
            }
            if (!TaldatiaGame.IsInGame)
            {
                TaldatiaGame.Started = null;
                Raise(_closed, "TaldatiaGameEvents|The save closing");
                return;
            }
            int day = TaldatiaClock.Day;
            if (day > _day)
            {
                _day = day;
                foreach (Action<int> handler in _newDay.ToArray())
                {
                    TaldatiaSafe.Run(() => handler(day), "TaldatiaGameEvents|A new day");
                }
            }
        }

        private static void RaiseStarted()
        {
            TaldatiaGame.Started = MainGame.Instance;
            _day = TaldatiaClock.Day;
            Raise(_started, "TaldatiaGameEvents|The game starting");
        }

        private static void Raise(List<Action> handlers, string what)
        {
            foreach (Action handler in handlers.ToArray())
            {
                TaldatiaSafe.Run(handler, what);
            }
        }

        private static IDisposable Add<T>(List<T> handlers, T handler)
        {
            handlers.Add(handler);
            return new TaldatiaUndo(() => handlers.Remove(handler));
        }
    }
}
