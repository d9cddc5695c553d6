using System;
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// What gets paused is paused once between everyone, and comes back when the
/// last has let go.
/// </summary>
internal sealed class TaldatiaPauseCounts<TKey>
{
    private sealed class Entry
    {
        public int Count
        {
            get;
            set;
        }

        public bool Paused
        {
            get;
            set;
        }
    }

    private readonly Func<TKey, bool> _pause;
    private readonly Action<TKey> _resume;
    private readonly Dictionary<TKey, Entry> _entries = new Dictionary<TKey, Entry>();

    internal TaldatiaPauseCounts(Func<TKey, bool> pause, Action<TKey> resume)
    {
        _pause = pause;
        _resume = resume;
    }

    internal IEnumerable<TKey> Keys => _entries.Keys;

    internal bool IsHeld(TKey key)
    {
        return _entries.ContainsKey(key);
    }

    /// <summary>
    /// <c>pause</c>: asked once per hold, until one of them pauses and it is paused for everyone.
    /// <br />
    /// 
    /// Releasing a hold the entry does not know about does nothing, so a release after the set was cleared
    /// cannot go wrong.
    /// </summary>
    internal IDisposable Hold(TKey key)
    {
        if (!_entries.TryGetValue(key, out Entry entry))
        {
            _entries[key] = entry = new Entry();
        }

        // Every hold counts, even when pausing failed, so each must be released.
        entry.Count++;
        if (!entry.Paused)
        {
            // Asked again on each new hold while not paused, so a later hold can pause a walk that
            // started since.
            entry.Paused = _pause(key);
        }

        return new TaldatiaUndo(() => Release(key, entry));
    }

    private void Release(TKey key, Entry entry)
    {
        // A stale token for an entry already cleared or replaced does nothing, and only the last
        // release goes on.
        if (!_entries.TryGetValue(key, out Entry current) || current != entry || --entry.Count > 0)
        {
            return;
        }

        _entries.Remove(key);
        if (entry.Paused)
        {
            // Resumed only if it was this set that paused it.
            _resume(key);
        }
    }

    /// <summary>
    /// Forgets the pausing of one key, for when what was paused is gone rather than being put back.
    /// Returns whether they were paused, without resuming them.
    /// </summary>
    internal bool Drop(TKey key)
    {
        // Removes without resuming, so outstanding tokens for it become no-ops.
        return _entries.Remove(key, out Entry entry) && entry.Paused;
    }

    internal void Clear()
    {
        _entries.Clear();
    }
}
