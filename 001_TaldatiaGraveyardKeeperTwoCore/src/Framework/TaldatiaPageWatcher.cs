/*
 * Polls registered read functions every frame and calls each paired apply action only when its
 * read value changes. It also applies once immediately when a watch is registered. Reset discards
 * all watches, widgets and actions, and bumps a generation counter so that an Update loop already
 * in progress stops. A watch whose read or apply throws is logged and removed.
 */
using System;
using System.Collections.Generic;
using BepInEx.Logging;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal sealed class TaldatiaPageWatcher : MonoBehaviour
{
    private readonly List<Entry> _entries = new List<Entry>();
    private int _generation;

    internal ManualLogSource Logger { get; set; }
    internal List<TaldatiaWidget> Widgets { get; } = new List<TaldatiaWidget>();
    internal List<TaldatiaPageAction> Actions { get; } = new List<TaldatiaPageAction>();

    internal void Reset()
    {
        _generation++;
        _entries.Clear();
        Widgets.Clear();
        Actions.Clear();
    }

    internal void Watch(Func<bool> read, Action<bool> apply) => WatchValue(read, apply);

    internal void WatchValue<T>(Func<T> read, Action<T> apply)
    {
        Entry entry = new Entry(() => read(), value => apply((T) value));
        _entries.Add(entry);
        Check(entry);
    }

    private void Update()
    {
        // The loop runs backwards and rechecks bounds because an apply may remove entries or call
        // Reset partway through. The generation check stops the loop from walking a stale list.
        for (int gen = _generation, i = _entries.Count - 1; i >= 0 && gen == _generation; i--)
            if (i < _entries.Count) Check(_entries[i]);
    }

    private void Check(Entry entry)
    {
        try
        {
            object value = entry.Read();
            // Equals compares the boxed values, so value types compare by value, and the first
            // read always applies.
            if (entry.Seen && Equals(entry.Last, value)) return;
            entry.Seen = true;
            entry.Last = value;
            entry.Apply(value);
        }
        catch (Exception ex)
        {
            Logger.LogError($"{nameof(TaldatiaPageBuilder)}|{TaldatiaSafe.Describe(entry.Apply)} threw and its binding was dropped. {ex}");
            _entries.Remove(entry);
        }
    }

    private sealed class Entry
    {
        public Entry(Func<object> read, Action<object> apply)
        {
            Read = read;
            Apply = apply;
        }

        public Func<object> Read { get; }
        public Action<object> Apply { get; }
        public object Last { get; set; }
        public bool Seen { get; set; }
    }
}
