using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// What each plugin has registered, kept by the plugin's guid. Each registration returns
    /// its removal as an undo.
    /// </summary>
    internal sealed class TaldatiaPluginRegistry<T> where T : class
    {
        internal System.IDisposable Add(string pluginGuid, T item)
        {
            var entry = new Entry(pluginGuid, item);
            _entries.Add(entry);
            // The undo removes this exact entry object, matched by reference. An item registered
            // twice therefore comes off one registration per undo.
            return new TaldatiaUndo(() => _entries.Remove(entry));
        }

        /// <summary>
        /// Evaluated lazily, so adding or undoing while a caller still enumerates makes the list's
        /// enumerator throw.
        /// </summary>
        internal IEnumerable<T> For(string pluginGuid) =>
            _entries.Where(entry => entry.PluginGuid == pluginGuid).Select(entry => entry.Item);

        internal IEnumerable<T> All => _entries.Select(entry => entry.Item);

        /// <summary>
        /// The last thing the plugin still has registered, or null if it has none.
        /// </summary>
        internal T Latest(string pluginGuid) => For(pluginGuid).LastOrDefault();

        /// <summary>
        /// No undo is run. Undo objects handed out earlier then find nothing left to remove.
        /// </summary>
        internal void Clear() => _entries.Clear();

        private sealed class Entry
        {
            public Entry(string pluginGuid, T item)
            {
                PluginGuid = pluginGuid;
                Item = item;
            }

            public string PluginGuid { get; }
            public T Item { get; }
        }

        private readonly List<Entry> _entries = new List<Entry>();
    }
}
