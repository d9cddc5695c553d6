using System;
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// A least-cost route over any graph of points, whose edges are asked for as
/// the search comes to each point.
/// </summary>
internal static class TaldatiaGraphSearch
{
    /// <summary>
    /// The cheapest way along <paramref name="next" />'s edges from <paramref name="start" /> to
    /// <paramref name="goal" />, and its total length; null when the goal cannot be reached.
    /// </summary>
    internal static List<TPoint> Route<TPoint>(
        TPoint start,
        TPoint goal,
        Func<TPoint, IEnumerable<TPoint>> next,
        Func<TPoint, TPoint, float> cost,
        out float length
    ) where TPoint : class
    {
        length = 0f;
        var best = new Dictionary<TPoint, float> { [start] = 0f };
        var previous = new Dictionary<TPoint, TPoint>();
        var settled = new HashSet<TPoint>();

        // Points waiting to be settled; a point may be listed more than once, and later copies are
        // skipped by settled.
        var announced = new List<TPoint> { start };
        while (announced.Count > 0)
        {
            // A linear scan for the lowest cost, so each pick is O(n); fine for small graphs of
            // points.
            TPoint closest = announced[0];
            foreach (TPoint point in announced)
            {
                if (best[point] < best[closest])
                {
                    closest = point;
                }
            }

            announced.Remove(closest);

            // Settled at its lowest cost, provided costs are never negative.
            if (settled.Add(closest))
            {
                if (closest == goal)
                {
                    break;
                }

                foreach (TPoint found in next(closest))
                {
                    if (found is null || settled.Contains(found))
                    {
                        continue;
                    }

                    float along = best[closest] + cost(closest, found);
                    if (!best.TryGetValue(found, out float reached) || reached > along)
                    {
                        best[found] = along;
                        previous[found] = closest;
                        announced.Add(found);
                    }
                }
            }
        }

        // A start equal to the goal gives a route of one point and length 0.
        if (start != goal && !previous.ContainsKey(goal))
        {
            return null;
        }

        var route = new List<TPoint> { goal };
        // Walks back from the goal; start has no previous, which ends the loop.
        while (previous.TryGetValue(route[route.Count - 1], out TPoint back))
        {
            route.Add(back);
        }

        route.Reverse();
        length = best[goal];
        return route;
    }
}
