/*
 * Strips a craft queue of the entries that the isModCraft predicate picks. Plan gathers their
 * indices, moves the current index past the removed entries and chooses the status to report. The
 * returned TaldatiaCraftQueuePlan only holds these values and removes nothing itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal static class TaldatiaCraftQueueStrip
{
    public static TaldatiaCraftQueuePlan Plan(
        IReadOnlyList<string> craftIds,
        int currentIndex,
        CraftComponentStatus status,
        Func<string, bool> isModCraft)
    {
        var removed = new List<int>();
        for (var i = 0; i < craftIds.Count; i++)
        {
            if (isModCraft(craftIds[i]))
            {
                removed.Add(i);
            }
        }

        // Nothing matched, so the plan gives back the input unchanged, and Emptied is false
        // because Removed is empty.
        if (removed.Count == 0)
        {
            return new TaldatiaCraftQueuePlan(removed, currentIndex, status, false);
        }

        var kept = craftIds.Count - removed.Count;
        // Whether the current index lies inside the queue. In the branches that use it for the
        // result, being in range means the current craft was removed.
        var currentInQueue = currentIndex >= 0 && currentIndex < craftIds.Count;
        // Every entry matched, so no index is left to point at; -1 with Idle is the only case in
        // which Emptied is true.
        if (kept == 0)
        {
            return new TaldatiaCraftQueuePlan(removed, -1, CraftComponentStatus.Idle, currentInQueue);
        }

        var removedBefore = removed.Count(index => index < currentIndex);
        // The current craft is kept, so it moves left by the number of removals before it: five
        // crafts, removed {1,3} and current 4 give 4 - 2 = 2, with the status unchanged.
        if (currentInQueue && removed.Contains(currentIndex) == false)
        {
            return new TaldatiaCraftQueuePlan(removed, currentIndex - removedBefore, status, false);
        }

        // The current craft was removed or lies out of range: current 3 in that queue gives 3 - 1
        // = 2, clamped to 0..2; a current of -1 clamps to 0, and both report UnfinishedFood.
        var adjusted = Math.Clamp(currentIndex - removedBefore, 0, kept - 1);
        return new TaldatiaCraftQueuePlan(removed, adjusted, CraftComponentStatus.UnfinishedFood, currentInQueue);
    }
}

internal sealed class TaldatiaCraftQueuePlan
{
    public TaldatiaCraftQueuePlan(
        List<int> removed,
        int currentIndex,
        CraftComponentStatus status,
        bool currentRemoved)
    {
        Removed = removed;
        CurrentIndex = currentIndex;
        Status = status;
        CurrentRemoved = currentRemoved;
    }

    public List<int> Removed { get; }

    public int CurrentIndex { get; }

    public CraftComponentStatus Status { get; }

    public bool CurrentRemoved { get; }

    public bool Emptied => CurrentIndex < 0 && Removed.Count > 0;
}
