using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Per thing kept settling, a number of ticks it has to hold still for in a row. Moving starts
/// the count again, and a thing whose count runs out is no longer kept.
/// </summary>
internal sealed class TaldatiaSettleWindow<TKey> where TKey : class
{
    private readonly int _ticks;
    private readonly Dictionary<TKey, int> _left = new();

    internal TaldatiaSettleWindow(int ticks) => _ticks = ticks;

    /// <summary>Puts something on a fresh window, it stops being kept once that runs out.</summary>
    internal void Start(TKey key) => _left[key] = _ticks;

    internal bool IsSettling(TKey key) => _left.ContainsKey(key);

    /// <summary>
    /// One tick's worth for everything kept, <paramref name="moving"/> says what moved this tick,
    /// which starts its count again.
    /// </summary>
    internal void Tick(Func<TKey, bool> moving)
    {
        if (_left.Count == 0) { return; }

        foreach (var key in _left.Keys.ToList())
        {
            // Any move gives the whole count back, so the ticks still have to come in a row.
            if (moving(key)) { _left[key] = _ticks; }
            else if (--_left[key] <= 0) { _left.Remove(key); }
        }
    }

    /// <summary>Stops keeping everything at once.</summary>
    internal void Clear() => _left.Clear();
}
