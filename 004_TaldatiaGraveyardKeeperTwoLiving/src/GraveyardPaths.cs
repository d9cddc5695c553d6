using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Taldatia.GraveyardKeeperTwo.LivingTown;

/// <summary>
/// The graveyard paths, turned into a route the visitors follow.
/// </summary>
internal sealed class GraveyardPaths
{
    private const string _roadsPath = "World/StaticContent/CemeteryZone/Roads";

    /// <summary>
    /// Two lines within this are the same line: the round tiles sit a touch off it.
    /// </summary>
    private const float _sameLine = 0.2f;

    /// <summary>
    /// Close enough to count two path ends as meeting, so a visitor can turn there.
    /// </summary>
    private const float _touching = 0.1f;

    /// <summary>
    /// How close a path's line has to run to clip the end of its neighbour.
    /// </summary>
    private const float _junctionReach = 1f;

    /// <summary>
    /// How far a path end is pulled in when no crossing path is near enough to meet.
    /// </summary>
    private const float _endInset = 1f;

    /// <summary>
    /// The across-the-graveyard segments run a little off their tiles' centre; this puts
    /// them back on the road they are drawn on.
    /// </summary>
    private const float _acrossDirt = 0.3f;

    /// <summary>
    /// And the up-and-down ones likewise, but in x, and the other way for a mirrored tile.
    /// </summary>
    private const float _upAndDownDirt = 0.16f;

    /// <summary>
    /// How close to a footing the sample walked along a path has to get to count the path as standable there.
    /// </summary>
    private const float _groundSnap = 0.1f;

    /// <summary>
    /// How much further in a path end is pulled each try, while no walkable ground is found under it.
    /// </summary>
    private const float _groundStep = 0.1f;

    /// <summary>
    /// The most times a path end is pulled in before it is left at the plain inset.
    /// </summary>
    private const int _groundTries = 20;

    /// <summary>
    /// The most places to try picking a visitor's spot before giving up.
    /// </summary>
    private const int _spotTries = 10;

    /// <summary>
    /// The trunks through the graveyard cost less than the branches off them, so walking stays
    /// along the trunks rather than up and down every little path on the way.
    /// </summary>
    private const float _mainPathCost = 0.5f;

    /// <summary>
    /// Walking up and down the graveyard costs several times walking along it, when a route
    /// is asked to keep to the across paths.
    /// </summary>
    private const float _upAndDownCost = 2.5f;

    /// <summary>
    /// What it costs to walk along a path with another visitor on it, within <see cref="_crowdReach"/>:
    /// a detour bigger than the whole graveyard, so a visitor walks round the one in front rather than through it.
    /// </summary>
    private const float _crowdedCost = 1000f;

    /// <summary>
    /// How far a visitor reaches from a point on the path for that to count as walking through them.
    /// </summary>
    private const float _crowdReach = 0.5f;

    /// <summary>
    /// How close an across path has to run to a spot to be preferred over the nearest path of any kind.
    /// </summary>
    private const float _acrossReach = 2f;

    /// <summary>Where the other visitors stand, in flat x/z, so a walk goes round them.</summary>
    public Func<TaldatiaNpc, IReadOnlyList<Vector2>> Avoid { get; set; }

    private readonly List<Segment> _segments = [];

    /// <summary>
    /// Where walks into or out of the graveyard join the paths. Null lets a walk from or to
    /// outside the graveyard join the paths at their nearest point.
    /// </summary>
    public Vector3? Entrance { get; set; }

    /// <summary>
    /// Read every path out of the cemetery road scene object, and the lines they form.
    /// Inactive road groups are skipped.
    /// </summary>
    public void Rebuild()
    {
        _segments.Clear();

        GameObject roadsRoot = GameObject.Find(_roadsPath);
        if (roadsRoot == null)
        {
            GraveyardVisitors.Log("no World/StaticContent/CemeteryZone/Roads in the scene, so visitors walk straight over the grass.");
            return;
        }

        List<Tile> tiles = [];
        foreach (Transform patch in roadsRoot.transform)
        {
            if (!patch.gameObject.activeSelf)
            {
                continue;
            }
            foreach (Transform route in patch)
            {
                if (!route.gameObject.activeSelf)
                {
                    continue;
                }
                tiles.AddRange(route.GetComponentsInChildren<SpriteRenderer>(true)
                    .Where(tile => tile.sprite != null)
                    .Select(tile => new Tile(
                        Regex.Replace(tile.name, @" \(\d+\)$", ""),
                        tile.transform.position,
                        tile.transform.lossyScale.x < 0f,
                        WorldBounds(tile))));
            }
        }

        // Every segment gets this one average tile height, so the path is treated as flat even
        // where the tiles differ in y.
        float height = tiles.Count > 0 ? tiles.Average(tile => tile.Position.y) : 0f;
        List<Segment> across = Lines(tiles, height, horizontal: true);
        List<Segment> updown = Lines(tiles, height, horizontal: false);

        // The paths are drawn slightly apart, so their ends are trimmed to meet the paths crossing them.
        foreach (Segment a in across)
        {
            Trim(a, updown);
        }
        foreach (Segment u in updown)
        {
            Trim(u, across);
        }

        // Trimming can pull both ends past each other, so segments left no longer than the
        // touching slack, or turned backwards, are dropped here.
        _segments.AddRange(across.Concat(updown).Where(segment => segment.End - segment.Start > _touching));

        GraveyardVisitors.Log($"the graveyard paths are {across.Count} across and {updown.Count} up and down, from {tiles.Count} tiles.");
    }

    /// <summary>
    /// Work out one route across the whole graveyard now, so the first visitor's walk does not
    /// pay for the warm-up.
    /// </summary>
    public void Warm()
    {
        Rect graveyard = TaldatiaWorld.GraveyardBounds;

        // The two corners are in x/z; the result is thrown away, since only the cost of the first
        // run matters here.
        Route(new Vector3(graveyard.xMin, 0f, graveyard.yMin), new Vector3(graveyard.xMax, 0f, graveyard.yMax));
    }

    /// <summary>
    /// Adds the walk to <paramref name="to"/> along the paths, through the entrance when either end
    /// lies outside the graveyard and round the visitors named by <see cref="Avoid"/>. With no paths
    /// the walk goes over the navmesh.
    /// </summary>
    public TaldatiaNpcSteps Walk(TaldatiaNpc npc, TaldatiaNpcSteps steps, Vector3 to)
    {
        if (_segments.Count == 0)
        {
            return steps.WalkNavmesh(to.x, to.z);
        }

        Vector3 from = npc.Position;
        List<Vector3> corners = [];
        void add(Vector3 point)
        {
            // Points within the touching slack of the previous corner, or of the start, are
            // skipped, so the walk never gets zero-length legs.
            Vector3 last = corners.Count == 0 ? from : corners[^1];
            if (TaldatiaWorld.FlatDistance(last, point) >= _touching)
            {
                corners.Add(point);
            }
        }

        Vector3 routeFrom = from;
        Vector3 routeTo = to;
        // An end outside the graveyard routes through the entrance instead, so visitors from
        // outside never cut across the grass to the nearest path.
        if (Entrance is { } entrance)
        {
            if (!Inside(from))
            {
                add(entrance);
                routeFrom = entrance;
            }
            if (!Inside(to))
            {
                routeTo = entrance;
            }
        }

        foreach (Vector3 point in Route(routeFrom, routeTo, Avoid?.Invoke(npc)))
        {
            add(point);
        }
        add(routeTo);
        add(to);

        // When every point was too close to keep, the walk is left unchanged rather than given an
        // empty straight walk.
        return corners.Count == 0 ? steps : steps.WalkStraight(corners);
    }

    private static bool Inside(Vector3 spot) => TaldatiaWorld.GraveyardBounds.Contains(new Vector2(spot.x, spot.z));

    /// <summary>
    /// Somewhere new to stand on the graveyard paths, weighted by how long the path is rather than by
    /// how many segments it happens to break into, so a long path isn't visited twice as often as a
    /// short one. Spots closer than <paramref name="shortestHop"/> to <paramref name="from"/> are
    /// re-rolled, up to <see cref="_spotTries"/> times.
    /// </summary>
    public bool TryRandomSpot(Vector3 from, float shortestHop, System.Random random, out Vector3 spot)
    {
        spot = default;
        float totalLength = _segments.Sum(segment => segment.Length);
        if (totalLength <= 0f)
        {
            return false;
        }

        for (int tries = 0; tries < _spotTries; tries++)
        {
            float pick = (float)random.NextDouble() * totalLength;
            foreach (Segment segment in _segments)
            {
                // Picking a distance along the total length and stepping through segments weights
                // each spot by length. If float rounding leaves the pick past the last segment,
                // spot keeps its previous value and only the distance check below decides.
                if (pick > segment.Length)
                {
                    pick -= segment.Length;
                    continue;
                }
                spot = segment.At(segment.Start + pick);
                break;
            }
            // Every try is checked against the shortest hop; after ten near spots the method
            // fails, and spot holds the last one tried.
            if (TaldatiaWorld.FlatDistance(from, spot) >= shortestHop)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>The nearest point on the graveyard paths to a spot, the one a walk from there
    /// joins the paths at. False with no paths to be nearest to.</summary>
    public bool TryNearest(Vector3 spot, out Vector3 onPath, bool preferAcross = false)
    {
        onPath = default;

        if (_segments.Count == 0)
        {
            return false;
        }

        (_, onPath) = Nearest(spot, preferAcross);
        return true;
    }

    /// <summary>The point <paramref name="distance"/> along the route from <paramref name="from"/> to
    /// <paramref name="to"/>, a route that keeps to the across paths where it can.</summary>
    public Vector3 PointAlong(Vector3 from, Vector3 to, float distance)
    {
        List<Vector3> route = Route(from, to, across: true);
        if (route.Count == 0)
        {
            // When no route exists, the nearest point to from is returned, preferring across
            // paths; with no paths at all it is from itself.
            return _segments.Count > 0 ? Nearest(from, true).Item2 : from;
        }
        for (int i = 1; i < route.Count; i++)
        {
            float stretch = Vector3.Distance(route[i - 1], route[i]);
            if (distance <= stretch)
            {
                // A zero-length stretch is guarded so that repeated corners do not divide by zero.
                return Vector3.Lerp(route[i - 1], route[i], stretch > 0f ? distance / stretch : 0f);
            }
            distance -= stretch;
        }
        return route[^1];
    }

    /// <summary>The paths along one axis: the tiles named for it are gathered into lines, and the tiles
    /// covering each line are joined into segments wherever they touch.</summary>
    private static List<Segment> Lines(List<Tile> tiles, float height, bool horizontal)
    {
        string axis = horizontal ? "_hor" : "_ver";

        List<float> lines = tiles

            // End pieces do not set where a line lies.
            .Where(tile => tile.Name.Contains(axis) && !tile.Name.Contains("_end"))
            .Select(tile => Anchor(tile, horizontal))
            .OrderBy(line => line)
            .ToList();

        List<Segment> segments = [];
        foreach (float line in Cluster(lines))
        {
            List<(float Min, float Max, bool Main)> spans = tiles

                // A path's own tiles are named for its axis; crossings belong to
                // both axes, so a line runs through them.
                .Where(tile => (tile.Name.Contains(axis) || tile.Name.Contains("cross")) && Covers(tile.Bounds, line, horizontal))
                .Select(tile => horizontal
                    ? (Min: tile.Bounds.min.x, Max: tile.Bounds.max.x, Main: tile.Name.Contains("_big_"))
                    : (Min: tile.Bounds.min.z, Max: tile.Bounds.max.z, Main: tile.Name.Contains("_big_")))
                .OrderBy(span => span.Min)
                .ToList();

            // Spans that touch or overlap join into one segment.
            Segment? segment = null;
            foreach ((float min, float max, bool main) in spans)
            {
                // Spans are sorted by start, so a span starting within the touching slack of the
                // current end extends it; a span with a gap starts a new segment. Main sticks once
                // any joined tile is a big one.
                if (segment != null && min <= segment.End + _touching)
                {
                    segment.End = Mathf.Max(segment.End, max);
                    segment.Main |= main;
                    continue;
                }
                segment = new Segment(horizontal, line, height, min, max) { Main = main };
                segments.Add(segment);
            }
        }
        return segments;
    }

    /// <summary>
    /// The line a tile lies on: a big tile's own centre, a small tile's centre shifted onto the path it
    /// draws - the other way in x for a mirrored up-and-down tile.
    /// </summary>
    private static float Anchor(Tile tile, bool horizontal)
    {
        if (tile.Name.Contains("_big_"))
        {
            return horizontal ? tile.Position.z : tile.Position.x;
        }
        // Small tiles sit off their drawn road: an across tile's line is its z plus 0.3, and an
        // up-and-down tile's line is its x plus 0.16, or minus 0.16 when mirrored.
        return horizontal ? tile.Position.z + _acrossDirt : tile.Position.x + (tile.Mirrored ? -_upAndDownDirt : _upAndDownDirt);
    }

    /// <summary>
    /// Whether a tile's footprint crosses a line running along this axis, which tells the tiles
    /// belonging to that line apart.
    /// </summary>
    private static bool Covers(Bounds bounds, float line, bool horizontal) => horizontal ? bounds.min.z <= line && line <= bounds.max.z : bounds.min.x <= line && line <= bounds.max.x;

    /// <summary>
    /// Pulls both ends of a segment onto the crossing paths near them, or in from the end where none is near.
    /// </summary>
    private static void Trim(Segment segment, List<Segment> crossing)
    {
        segment.Start = TrimEnd(segment, segment.Start, 1f, crossing);
        segment.End = TrimEnd(segment, segment.End, -1f, crossing);

    }

    /// <summary>
    /// Where one end of a segment ends up: on the nearest crossing path within <see cref="_junctionReach"/>,
    /// else at the first point from <see cref="_endInset"/> inwards with walkable ground under it, else at
    /// <see cref="_endInset"/> in from the end.
    /// </summary>
    private static float TrimEnd(Segment segment, float end, float inward, List<Segment> crossing)
    {
        List<Segment> nearby = crossing
            .Where(other => other.Contains(segment.Line, _touching) && (other.Line - end) * inward >= -_touching && Mathf.Abs(other.Line - end) <= _junctionReach)
            .OrderBy(other => Mathf.Abs(other.Line - end))
            .ToList();
        if (nearby.Count > 0)
        {
            return nearby[0].Line;
        }
        // This walks inward from 1 in to at most 2.9 in, in 0.1 steps, until there is ground
        // underfoot; if none is found it falls back to 1 in.
        float shortened = end + (inward * _endInset);
        for (int tries = 0; tries < _groundTries; tries++)
        {
            if (TaldatiaWorld.TryFindWalkable(segment.At(shortened), _groundSnap, out _))
            {
                return shortened;
            }
            shortened += inward * _groundStep;
        }
        return end + (inward * _endInset);
    }

    /// <summary>
    /// Groups sorted positions that are within <see cref="_sameLine"/> of the one before, so tiles
    /// sitting a little off each other's line make one line, not two.
    /// </summary>
    private static IEnumerable<float> Cluster(List<float> sorted)
    {
        List<float> group = [];
        foreach (float value in sorted)
        {
            // Values are compared to the last one added, not to the group's first, so a chain of
            // tiles each 0.15 apart joins into one line however far the chain drifts.
            if (group.Count > 0 && value - group[^1] > _sameLine)
            {
                yield return group.Average();
                group.Clear();
            }
            group.Add(value);
        }
        if (group.Count > 0)
        {
            yield return group.Average();
        }
    }

    /// <summary>
    /// The box around a sprite once it has been moved, rotated, scaled and mirrored into the world, as the
    /// world-space box around its four corners.
    /// </summary>
    private static Bounds WorldBounds(SpriteRenderer tile)
    {
        Bounds local = tile.sprite.bounds;
        // All four corners are taken because, once rotated, min and max alone need not span the
        // sprite's footprint.
        Bounds world = new(tile.transform.TransformPoint(local.min), Vector3.zero);
        world.Encapsulate(tile.transform.TransformPoint(local.max));
        world.Encapsulate(tile.transform.TransformPoint(new Vector3(local.min.x, local.max.y, 0f)));
        world.Encapsulate(tile.transform.TransformPoint(new Vector3(local.max.x, local.min.y, 0f)));
        return world;
    }

    /// <summary>
    /// The corners of the cheapest way along the paths from one spot to another, at the height of
    /// <paramref name="from"/>. Empty with no paths or no way through.
    /// </summary>
    private List<Vector3> Route(Vector3 from, Vector3 to, IReadOnlyList<Vector2> avoid = null, bool across = false)
    {
        if (_segments.Count == 0)
        {
            return [];
        }

        (Segment entrySegment, Vector3 entry) = Nearest(from, across);
        (Segment exitSegment, Vector3 exit) = Nearest(to);

        // Route points are keys in flat x/z, so the y of the result comes from the from spot, not
        // from the path height.
        return Corners(Shortest(Links(entrySegment, entry, exitSegment, exit, avoid, across), Key(entry), Key(exit)))
            .Select(point => new Vector3(point.x, from.y, point.y))
            .ToList();
    }

    /// <summary>
    /// The segment nearest a spot and the point on it. With <paramref name="preferAcross"/>, an across
    /// path within <see cref="_acrossReach"/> wins over any nearer up-and-down one.
    /// </summary>
    private (Segment Segment, Vector3 Point) Nearest(Vector3 spot, bool preferAcross = false)
    {
        List<Segment> candidates = _segments;
        if (preferAcross)
        {
            List<Segment> across = _segments.Where(segment => segment.Horizontal).ToList();
            // The across-only search is used only when some across path lies within 2; otherwise
            // the nearest path of any kind is taken.
            if (across.Count > 0 && across.Any(segment => TaldatiaWorld.FlatDistance(spot, segment.Nearest(spot)) <= _acrossReach))
            {
                candidates = across;
            }
        }

        // Candidates is never empty here: callers return early with no segments, and the across
        // list is used only when it has at least one entry.
        Segment best = candidates[0];
        Vector3 bestPoint = best.Nearest(spot);
        foreach (Segment segment in candidates.Skip(1))
        {
            Vector3 point = segment.Nearest(spot);
            if (TaldatiaWorld.FlatDistance(spot, point) < TaldatiaWorld.FlatDistance(spot, bestPoint))
            {
                best = segment;
                bestPoint = point;
            }
        }
        return (best, bestPoint);
    }

    /// <summary>
    /// The path graph: every segment cut at its ends, its crossings and the walk's entry and exit,
    /// each piece linked both ways at what it costs to walk.
    /// </summary>
    private Dictionary<Vector2, List<(Vector2 To, float Length)>> Links(Segment entrySegment, Vector3 entry, Segment exitSegment, Vector3 exit, IReadOnlyList<Vector2> avoid, bool across)
    {
        Dictionary<Vector2, List<(Vector2 To, float Length)>> links = new();
        foreach (Segment segment in _segments)
        {
            List<float> stops = [segment.Start, segment.End];
            // A crossing counts only when each segment reaches the other's line within the slack,
            // so a path ending just short of another still joins it; without these stops the two
            // would share no node and no route could turn there.
            stops.AddRange(_segments
                .Where(other => other.Horizontal != segment.Horizontal && other.Contains(segment.Line, _touching) && segment.Contains(other.Line, _touching))
                .Select(other => other.Line));
            if (segment == entrySegment)
            {
                stops.Add(segment.Along(entry));
            }
            if (segment == exitSegment)
            {
                stops.Add(segment.Along(exit));
            }

            // Distinct runs twice: once on the raw coordinates, then again after rounding to keys,
            // because two stops a few millimetres apart round to the same node and would otherwise
            // give a zero-length link to itself.
            List<Vector2> points = stops
                .Distinct()
                .OrderBy(along => along)
                .Select(along => Key(segment.At(along)))
                .Distinct()
                .ToList();

            for (int i = 1; i < points.Count; i++)
            {
                // Trunk pieces cost half their length, and with across set the up-and-down pieces
                // cost 2.5 times theirs; a trunk keeps the half cost even on an across route. For
                // example, a 4-unit up-and-down branch costs 10 on an across route, while a 4-unit
                // trunk costs 2.
                float length = Vector2.Distance(points[i - 1], points[i]) * (segment.Main ? _mainPathCost : across && !segment.Horizontal ? _upAndDownCost : 1f);
                // One visitor within half a unit of a piece adds a flat 1000 however long the
                // piece is, so any free way round wins, but a walk boxed in still goes through.
                if (avoid != null && avoid.Any(spot => DistanceToEdge(spot, points[i - 1], points[i]) < _crowdReach))
                {
                    length += _crowdedCost;
                }
                Link(links, points[i - 1], points[i], length);
                Link(links, points[i], points[i - 1], length);
            }
        }
        return links;
    }

    /// <summary>How far a spot lies from the stretch between two points.</summary>
    private static float DistanceToEdge(Vector2 spot, Vector2 from, Vector2 to)
    {
        Vector2 edge = to - from;
        float along = edge.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(spot - from, edge) / edge.sqrMagnitude) : 0f;
        return Vector2.Distance(spot, from + (edge * along));
    }

    private static void Link(Dictionary<Vector2, List<(Vector2 To, float Length)>> links, Vector2 from, Vector2 to, float length)
    {
        if (!links.TryGetValue(from, out List<(Vector2 To, float Length)> next))
        {
            next = [];
            links[from] = next;
        }
        next.Add((to, length));
    }

    /// <summary>
    /// The cheapest way through the graph from <paramref name="start"/> to <paramref name="goal"/>,
    /// every point on the way included. Empty when the goal cannot be reached.
    /// </summary>
    private static List<Vector2> Shortest(Dictionary<Vector2, List<(Vector2 To, float Length)>> links, Vector2 start, Vector2 goal)
    {
        Dictionary<Vector2, float> distances = new() { [start] = 0f };
        Dictionary<Vector2, Vector2> previous = new();
        HashSet<Vector2> done = [];

        while (true)
        {
            // Each round picks the cheapest unsettled node by scanning every known distance, so a
            // route costs roughly the square of the node count; Warm pays this once up front.
            List<KeyValuePair<Vector2, float>> open = distances.Where(pair => !done.Contains(pair.Key)).ToList();
            if (open.Count == 0)
            {
                return [];
            }

            KeyValuePair<Vector2, float> nearest = open.OrderBy(pair => pair.Value).First();
            // Stopping when the goal is the cheapest open node, rather than when it is first
            // reached, is what makes its distance final; every link length is positive, so no
            // later node can undercut it.
            if (nearest.Key == goal)
            {
                break;
            }
            done.Add(nearest.Key);

            if (links.TryGetValue(nearest.Key, out List<(Vector2 To, float Length)> next))
            {
                foreach ((Vector2 to, float length) in next)
                {
                    float distance = nearest.Value + length;
                    // Only a strictly cheaper distance replaces the known one, so between two
                    // equal routes the one found first is kept.
                    if (!distances.TryGetValue(to, out float known) || distance < known)
                    {
                        distances[to] = distance;
                        previous[to] = nearest.Key;
                    }
                }
            }
        }

        // The walk back always reaches start: every key in previous was set from a node already
        // settled, and start itself has no previous entry, so the chain ends there.
        List<Vector2> path = [goal];
        while (path[^1] != start)
        {
            path.Add(previous[path[^1]]);
        }
        path.Reverse();
        return path;
    }

    /// <summary>The points of a path where it turns, with its two ends.</summary>
    private static IEnumerable<Vector2> Corners(List<Vector2> path)
    {
        for (int i = 0; i < path.Count; i++)
        {
            // The first and last points are always kept, so a path of one or two points comes back
            // unchanged; the index i + 1 is read only when i is neither end.
            if (i == 0 || i == path.Count - 1 || !IsStraight(path[i - 1], path[i], path[i + 1]))
            {
                yield return path[i];
            }
        }
    }

    /// <summary>
    /// Straight means all three points share an x or share a z within the touching slack, which
    /// fits only because every segment runs along one axis.
    /// </summary>
    private static bool IsStraight(Vector2 before, Vector2 at, Vector2 after) =>
        (Mathf.Abs(before.x - at.x) < _touching && Mathf.Abs(at.x - after.x) < _touching)
        || (Mathf.Abs(before.y - at.y) < _touching && Mathf.Abs(at.y - after.y) < _touching);

    /// <summary>A point's flat position rounded to the centimetre, so points met from two paths are one node.</summary>
    private static Vector2 Key(Vector3 point) => new(Mathf.Round(point.x * 100f) / 100f, Mathf.Round(point.z * 100f) / 100f);

    /// <summary>One straight stretch of path along an axis.</summary>
    internal sealed class Segment
    {
        public Segment(bool horizontal, float line, float height, float start, float end)
        {
            Horizontal = horizontal;
            Line = line;
            Height = height;
            Start = start;
            End = end;
        }

        public bool Horizontal { get; }

        // A trunk through the graveyard, as opposed to a branch off it.
        public bool Main { get; set; }

        /// <summary>The shared coordinate: z for an across-the-graveyard path, x for an
        /// up-and-down one.</summary>
        public float Line { get; }

        /// <summary>The y of the path and of the ground it stands on.</summary>
        public float Height { get; }

        public float Start { get; set; }

        public float End { get; set; }

        public float Length => End - Start;

        /// <summary>The point on this path along the shared coordinate.</summary>
        public Vector3 At(float along) => Horizontal ? new Vector3(along, Height, Line) : new Vector3(Line, Height, along);

        /// <summary>Where along this path's own coordinate a point lies, clamped to its ends.</summary>
        public float Along(Vector3 point) => Mathf.Clamp(Horizontal ? point.x : point.z, Start, End);

        public Vector3 Nearest(Vector3 point) => At(Along(point));

        /// <summary>Whether a coordinate along this path falls between its ends, give or take the slack.</summary>
        public bool Contains(float along, float slack) => along >= Start - slack && along <= End + slack;
    }

    /// <summary>One path tile, as read from the scene.</summary>
    private sealed class Tile
    {
        public Tile(string name, Vector3 position, bool mirrored, Bounds bounds)
        {
            Name = name;
            Position = position;
            Mirrored = mirrored;
            Bounds = bounds;
        }

        public string Name { get; }
        public Vector3 Position { get; }
        public bool Mirrored { get; }

        // Its box in the world, to tell which lines it covers.
        public Bounds Bounds { get; }
    }
}
