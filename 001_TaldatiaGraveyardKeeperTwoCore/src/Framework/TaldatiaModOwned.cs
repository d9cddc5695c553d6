using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Tells which ids the mod takes as its own: those it added itself and those
/// that no longer exist, leaving out the ignored ones.
/// </summary>
internal sealed class TaldatiaModOwned
{
    private readonly HashSet<string> _added;
    private readonly Func<string, bool> _exists;
    private readonly HashSet<string> _ignored;

    public TaldatiaModOwned(HashSet<string> added, Func<string, bool> exists, params string[] ignored)
    {
        _added = added;
        _exists = exists;
        // Ignored ids are compared ordinally. Added ids use whatever comparer the caller's set was
        // built with.
        _ignored = new HashSet<string>(ignored, StringComparer.Ordinal);
    }

    /// <summary>
    /// Nothing was added, so only ids that no longer exist are taken.
    /// </summary>
    public static TaldatiaModOwned Missing(Func<string, bool> exists, params string[] ignored)
    {
        return new TaldatiaModOwned(new HashSet<string>(), exists, ignored);
    }

    public bool Takes(string id)
    {
        // Null or empty ids are never taken, and the existence check is not called for them.
        if (string.IsNullOrEmpty(id)) return false;
        if (_ignored.Contains(id)) return false;
        // An ignored id is never taken, even if it was added. An added id is taken even while it
        // still exists.
        return _added.Contains(id) || !_exists(id);
    }
}
