using System;
using System.Collections.Generic;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A plug-in's game events. Each handler is added to the owner's subscriptions, so it goes when
    /// the plug-in unloads, and the removal handed back takes it off sooner. A handler that throws
    /// is logged and the others still run.
    /// </summary>
    public sealed class TaldatiaPluginEvents
    {
        private readonly TaldatiaFrameworkPlugin _owner;
        private readonly List<Action> _update = new List<Action>();

        internal TaldatiaPluginEvents(TaldatiaFrameworkPlugin owner)
        {
            _owner = owner;
        }

        /// <summary>Every frame while the plug-in runs.</summary>
        public IDisposable Update(Action handler)
        {
            _update.Add(handler);
            return _owner.Subscriptions.Add(() => _update.Remove(handler));
        }

        /// <summary>Once a save is loaded and the game has started; at once too when a save is being played.</summary>
        public IDisposable SaveReady(Action handler)
        {
            Action safe = Safe(handler);
            if (TaldatiaGame.IsInGame) safe();
            return _owner.Subscriptions.Add(TaldatiaGameEvents.GameStarted(safe));
        }

        /// <summary>When the loaded save is left.</summary>
        public IDisposable SaveClosed(Action handler) =>
            _owner.Subscriptions.Add(TaldatiaGameEvents.SaveClosed(Safe(handler)));

        /// <summary>Just before the game writes its save.</summary>
        public IDisposable BeforeSave(Action handler)
        {
            Action safe = Safe(handler);
            TaldatiaSaveEvents.Before += safe;
            return _owner.Subscriptions.Add(() => TaldatiaSaveEvents.Before -= safe);
        }

        /// <summary>When the game's day moves on, with the new day.</summary>
        public IDisposable NewDayStarted(Action<int> handler) =>
            _owner.Subscriptions.Add(TaldatiaGameEvents.NewDay(day =>
                TaldatiaSafe.Run(() => handler(day), _owner.PluginLogger, TaldatiaSafe.Describe(handler))));

        /// <summary>When the player goes to sleep (the game's sleep trigger).</summary>
        public IDisposable SleepStarted(Action handler)
        {
            Action safe = Safe(handler);
            return _owner.Subscriptions.Add(TaldatiaPatchedEvents.Triggered((type, _) =>
            {
                if (type == GlobalEventsSystem.Event.Type.QEventSleep)
                {
                    safe();
                }
            }));
        }

        /// <summary>Every <paramref name="seconds"/> of real time while the plug-in runs.</summary>
        public IDisposable EveryRealSeconds(float seconds, Action handler)
        {
            float next = Time.realtimeSinceStartup + seconds;
            return Update(() =>
            {
                if (Time.realtimeSinceStartup >= next)
                {
                    next = Time.realtimeSinceStartup + seconds;
                    handler();
                }
            });
        }

        internal void Tick()
        {
            foreach (Action handler in _update.ToArray())
            {
                TaldatiaSafe.Run(handler, _owner.PluginLogger, TaldatiaSafe.Describe(handler));
            }
        }

        private Action Safe(Action handler) =>
            () => TaldatiaSafe.Run(handler, _owner.PluginLogger, TaldatiaSafe.Describe(handler));
    }
}
