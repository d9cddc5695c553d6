/*
 * Keeps pieces of data taken out of saves, grouped in stamped sets, so they can be put back later.
 * TaldatiaStrippedStore holds the readable sets newest first, capped at Kept, and round-trips them
 * through JSON. Sets whose entries fail to deserialize are carried as raw objects and written back
 * after the readable ones. Pick chooses the set for a loaded slot, by exact stamp or else by
 * playthrough and save time. RestoreOrder then sorts that set's entries, stations first, before
 * they are put back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// A piece of data taken out of a save, kept so it can be put back later.
/// </summary>
internal sealed class TaldatiaStrippedEntry
{
    /// <summary>
    /// String constants for entry fields; Root is compared against several of them by IsItem,
    /// IsStationPart and RestoreOrder.
    /// </summary>
    public const string Player = "player";
    public const string WorldObject = "wgo";
    public const string Vendor = "vendor";
    public const string Drop = "drop";
    public const string Perk = "perk";
    public const string Craft = "craft";
    public const string Station = "station";
    public const string Zone = "zone";
    public const string Link = "link";
    public const string Worker = "worker";
    public const string Activity = "activity";
    public const string Point = "point";
    public const string Part = "part";
    public const string Filter = "filter";
    public const string Pinned = "pinned";
    public const string Quest = "quest";
    public const string QueueMember = "craftElementsQueue";
    public const string LastStartedMember = "lastStartedCraftWithRequirements";

    public string Root { get; set; } = "";
    public string Id { get; set; } = "";
    public string Scene { get; set; } = "";

    /// <summary>The object the entry belongs to, since entries of one kind
    /// can share a <see cref="Root" /> and a <see cref="Scene" />.</summary>
    public string Owner { get; set; } = "";

    public string Member { get; set; } = "";
    /// <summary>
    /// RestoreOrder puts shorter paths first, then compares paths of equal length element by
    /// element.
    /// </summary>
    public List<int> Path { get; set; } = [];
    public TaldatiaPerkEnding? Ending { get; set; }
    public TaldatiaCraftQueueState? Queue { get; set; }
    public TaldatiaWorkerAttachment? Attachment { get; set; }
    public string Blob { get; set; } = "";

    /// <summary>
    /// True for three roots only: player, world object and vendor.
    /// </summary>
    public bool IsItem => Root is Player or WorldObject or Vendor;

    public bool IsStationPart => Root is Station or Zone or Link or Worker or Activity or Point;
}

internal sealed class TaldatiaPerkEnding
{
    public string SetResources { get; set; } = "";
    public string AddResources { get; set; } = "";
    public List<string> Expressions { get; set; } = [];
}

internal sealed class TaldatiaCraftQueueState
{
    public int CurrentIndex { get; set; }
    public int Status { get; set; }
    public bool HasPreFinishUpdate { get; set; }
    public int PrevQueueCount { get; set; }
}

internal sealed class TaldatiaWorkerAttachment
{
    public string Station { get; set; } = "";

    /// <summary>The worker it is docked beside, when it is one of those.</summary>
    public string DockParent { get; set; } = "";
    public int ZombieType { get; set; }
    public bool Locked { get; set; }
}

internal sealed class TaldatiaStrippedStore
{
    /// <summary>
    /// The most sets Add keeps; unreadable sets are held apart and do not count toward this limit.
    /// </summary>
    internal const int Kept = 4;

    private readonly List<StrippedSet> _sets = [];

    /// <summary>Sets this build cannot read, kept so they are written back
    /// the way they were read.</summary>
    private readonly List<JObject> _unreadable = [];

    /// <summary>
    /// Counts readable sets only, so a store holding nothing but unreadable sets still reports
    /// empty.
    /// </summary>
    public bool IsEmpty => _sets.Count == 0;

    /// <summary>Newest first.</summary>
    public IReadOnlyList<string> Stamps => _sets.Select(set => set.Stamp).ToList();

    public static TaldatiaStrippedStore FromJson(JToken? token)
    {
        TaldatiaStrippedStore store = new();
        // A missing token, or one without a sets array, gives an empty store.
        if (token?["sets"] is not JArray sets) return store;
        foreach (JObject set in sets.OfType<JObject>())
        {
            string? stamp = (string?)set["stamp"];
            // A set with no stamp is dropped here and is not kept among the unreadable ones, so
            // ToJson does not write it back.
            if (string.IsNullOrEmpty(stamp)) continue;
            List<TaldatiaStrippedEntry> entries;
            try
            {
                // A missing entries field gives an empty list, while entries that fail to
                // deserialize send a deep copy of the whole set to the unreadable list.
                entries = set["entries"]?.ToObject<List<TaldatiaStrippedEntry>>() ?? [];
            }
            catch (Exception)
            {
                store._unreadable.Add((JObject)set.DeepClone());
                continue;
            }

            // An absent or unparsable savedAt becomes null, which keeps the set out of Pick's
            // fallback by time; RoundtripKind keeps the kind written by the "o" format.
            DateTime? savedAt = DateTime.TryParse((string?)set["savedAt"], CultureInfo.InvariantCulture,
                DateTimeStyles.RoundtripKind, out DateTime at) ? at : null;
            store._sets.Add(new StrippedSet(stamp, savedAt, (string?)set["playthrough"] ?? "", entries));
        }

        return store;
    }

    public JObject ToJson()
    {
        // Readable sets come first, newest first, then deep copies of the unreadable ones, so the
        // stored objects are never handed out.
        return new JObject
        {
            ["sets"] = new JArray(_sets.Select(set => new JObject
            {
                ["stamp"] = set.Stamp,
                ["savedAt"] = set.SavedAt?.ToString("o", CultureInfo.InvariantCulture),
                ["playthrough"] = set.Playthrough,
                ["entries"] = JArray.FromObject(set.Entries)
            }).Concat(_unreadable.Select(set => set.DeepClone())))
        };
    }

    public void Add(string stamp, DateTime? savedAt, string playthrough, List<TaldatiaStrippedEntry> entries)
    {
        // Example: with A, B, C, D held newest first, adding E gives E, A, B, C and drops D;
        // adding C again gives C, A, B, D, because the old C is removed first.
        _sets.RemoveAll(set => set.Stamp == stamp);
        _sets.Insert(0, new StrippedSet(stamp, savedAt, playthrough, entries));
        if (_sets.Count > Kept) _sets.RemoveRange(Kept, _sets.Count - Kept);
    }

    /// <summary>The entries kept under exactly this stamp, or null.</summary>
    public List<TaldatiaStrippedEntry>? Find(string stamp)
    {
        // Matches on stamp alone, unlike Pick, which skips sets from another playthrough.
        return _sets.FirstOrDefault(set => set.Stamp == stamp)?.Entries;
    }

    /// <summary>
    /// The kept entries for a slot, together with the stamp they were kept
    /// under. The exact stamp wins; otherwise the set kept from this
    /// playthrough that was saved last before the slot was loaded.
    /// </summary>
    public (List<TaldatiaStrippedEntry> Entries, string Replaces, bool ExactStamp)? Pick(
        string stamp, DateTime? loadedAt, string playthrough)
    {
        // A set with an empty playthrough, or a caller passing an empty one, still matches on
        // stamp.
        StrippedSet? exact = _sets.FirstOrDefault(
            set => set.Stamp == stamp && !OtherPlaythrough(set, playthrough));
        if (exact != null) return (exact.Entries, exact.Stamp, true);
        // The fallback needs both a load time and a non-empty playthrough.
        if (loadedAt is not { } loaded || string.IsNullOrEmpty(playthrough)) return null;
        // Only sets from the same playthrough with a known save time strictly before the load
        // qualify, and the latest of them wins. Example: with sets saved at 10:00 and 11:00 and
        // the slot loaded at 10:30, the 10:00 set is returned with ExactStamp false.
        StrippedSet? held = _sets.Where(set => set.Playthrough == playthrough
                                               && set.SavedAt is { } at && at < loaded)
            .OrderByDescending(set => set.SavedAt)
            .FirstOrDefault();
        return held == null ? null : (held.Entries, held.Stamp, false);
    }

    private static bool OtherPlaythrough(StrippedSet set, string playthrough)
    {
        // Counts as different only when both names are non-empty and unequal.
        return set.Playthrough.Length > 0 && playthrough.Length > 0 && set.Playthrough != playthrough;
    }

    private sealed class StrippedSet(string stamp, DateTime? savedAt, string playthrough, List<TaldatiaStrippedEntry> entries)
    {
        public string Stamp { get; } = stamp;
        public DateTime? SavedAt { get; } = savedAt;
        public string Playthrough { get; } = playthrough;
        public List<TaldatiaStrippedEntry> Entries { get; } = entries;
    }

    /// <summary>
    /// The order the entries are put back in: stations first, then by kind,
    /// scene, owner and member, and shorter paths before longer ones.
    /// </summary>
    public static List<TaldatiaStrippedEntry> RestoreOrder(IEnumerable<TaldatiaStrippedEntry> entries)
    {
        // Stations sort ahead of every other root, and ordinal comparisons break the remaining
        // ties.
        return entries.OrderBy(entry => entry.Root == TaldatiaStrippedEntry.Station ? 0 : 1)
            .ThenBy(entry => entry.Root, StringComparer.Ordinal)
            .ThenBy(entry => entry.Scene, StringComparer.Ordinal)
            .ThenBy(entry => entry.Owner, StringComparer.Ordinal)
            .ThenBy(entry => entry.Member, StringComparer.Ordinal)
            .ThenBy(entry => entry.Path.Count)
            .ThenBy(entry => entry.Path, PathComparer.Instance)
            .ToList();
    }

    private sealed class PathComparer : IComparer<List<int>>
    {
        public static readonly PathComparer Instance = new();

        /// <summary>
        /// Null is treated as an empty path. The first differing element decides, and on a shared
        /// prefix the shorter path is smaller, so [1, 2] comes before [1, 3] and [1] before [1, 0].
        /// </summary>
        public int Compare(List<int>? x, List<int>? y)
        {
            x ??= [];
            y ??= [];
            for (int i = 0; i < Math.Min(x.Count, y.Count); i++)
            {
                int diff = x[i].CompareTo(y[i]);
                if (diff != 0) return diff;
            }

            return x.Count.CompareTo(y.Count);
        }
    }
}
