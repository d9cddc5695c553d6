using System;
using System.Collections.Generic;
using BepInEx.Logging;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A plug-in's registrations, undone together, the last one first. A registration disposed on
    /// its own leaves the list.
    /// </summary>
    public sealed class TaldatiaSubscriptions
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();
        private readonly ManualLogSource _logger;

        internal TaldatiaSubscriptions(ManualLogSource logger)
        {
            _logger = logger;
        }

        public IDisposable Add(IDisposable item)
        {
            _items.Add(item);
            return new TaldatiaUndo(() =>
            {
                _items.Remove(item);
                item.Dispose();
            });
        }

        public IDisposable Add(Action undo) => Add(new TaldatiaUndo(undo));

        /// <summary>Undoes everything added so far; the list can be filled again afterwards.</summary>
        internal void Dispose()
        {
            var items = new List<IDisposable>(_items);
            _items.Clear();
            for (int i = items.Count - 1; i >= 0; i--)
            {
                TaldatiaSafe.Run(items[i].Dispose, _logger, "TaldatiaSubscriptions|Undoing a registration");
            }
        }
    }
}
