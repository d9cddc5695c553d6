using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Reads a day's plan, which splits the 24 hours into blocks, each starting at a time of day.
/// One plan is a list of block start times, 0 being midnight, so a night shift reads as 21 to 6.
/// Time is in minutes since day 1 at midnight, a block takes the day its last start falls on.
/// </summary>
internal static class TaldatiaDayPlan
{
    /// <summary>The game day, in minutes.</summary>
    internal const double MinutesPerDay = 1440.0;

    /// <summary>A time, in minutes, since day 1 at midnight.</summary>
    internal static double Minutes(int day, float timeOfDay) => (day + timeOfDay) * MinutesPerDay;

    /// <summary>
    /// The block a time falls in, the last one to start at or before that time.
    /// A time before every start, midnight before the first shift, is in the last one, which carries over overnight.
    /// </summary>
    internal static int BlockAt(IReadOnlyList<float> starts, float timeOfDay)
    {
        // The index stays -1 while no start is at or before the time; the latest start is then
        // used, so 02:00 with starts 6 and 21 falls in the 21 block.
        var current = -1;
        var best = float.MinValue;
        var latest = -1;

        for (var i = 0; i < starts.Count; i++)
        {
            if (starts[i] <= timeOfDay && starts[i] > best)
            {
                best = starts[i];
                current = i;
            }
            // Kept apart from the match above, so the latest start is known even when none
            // matches.
            if (latest < 0 || starts[i] > starts[latest]) { latest = i; }
        }

        // An empty list gives -1, and indexing with it throws in LastStart.
        return current < 0 ? latest : current;
    }

    /// <summary>How long after a time the next block begins, in minutes, a whole day at most.</summary>
    internal static double MinutesUntil(float start, float timeOfDay)
    {
        // Adding 1 before the modulo keeps the result positive: start 0.25 at 0.75 gives 0.5,
        // which is 720 minutes.
        var ahead = (start - timeOfDay + 1f) % 1f;
        // A start equal to the time is a whole day away, not zero, so a block never reads as
        // starting now.
        return (ahead == 0f ? 1f : ahead) * MinutesPerDay;
    }

    /// <summary>When the current block started, the start before midnight the shift is from, so 21 to 6 carries over.</summary>
    internal static double LastStart(IReadOnlyList<float> starts, int day, float timeOfDay)
    {
        var start = starts[BlockAt(starts, timeOfDay)];
        // A start later than the time belongs to yesterday: at 0.1 on day 5 with start 0.875, the
        // block began on day 4.
        return Minutes(start <= timeOfDay ? day : day - 1, start);
    }

    /// <summary>
    /// Whether something that should follow a block has to be taken back, because that block began after it was last here.
    /// The record moves with the block, so each block counts once, and one taking a few minutes to reach isn't called twice.
    /// </summary>
    internal static bool IsTakeBackDue(IReadOnlyList<float> starts, int day, float timeOfDay, ref double leftAt)
    {
        var now = Minutes(day, timeOfDay);
        // Time going back, such as a loaded earlier save, pulls the record back, so the next block
        // start still counts.
        if (now < leftAt) { leftAt = now; }

        var start = LastStart(starts, day, timeOfDay);
        if (start <= leftAt) { return false; }

        // Moving the record to the block start makes later calls in the same block return false.
        leftAt = start;
        return true;
    }
}
