/*
 * Builds a temporary fine copy of the game's player grid over a rectangle around a route, then
 * answers questions about it. Cover runs as a coroutine that yields whenever the frame budget is
 * spent. It lays out the cells, takes each cell's height from the nearest navmesh triangles, and
 * closes cells off the navmesh, at ledges and where the body does not fit. It then rescans the
 * game's grid with a rule that writes those positions and closed cells in. The finished layout and
 * per-cell arrays sit in static fields that IsOpenAlong, WhyCutOff and Close read, and Tick drops
 * them through Forget once they go unread for ReuseSeconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Pathfinding;
using Pathfinding.Graphs.Grid;
using Pathfinding.Graphs.Grid.Rules;
using Pathfinding.Graphs.Navmesh;
using Pathfinding.Util;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// The grid the player walks on: the game's player grid laid over the spot, with its heights taken from the
/// navmesh, and closed where the navmesh is missing, at a ledge or where the body does not fit. The cells are
/// laid over several frames, capped at 240 a side, and kept until the spot reads outside them.
internal static class TaldatiaPlayerGrid
{
    /// <summary>
    /// Index of the player grid in the pathfinding graphs array, used by both Mask and Grid().
    /// </summary>
    private const int Player = 3;
    private const float NodeSize = 0.1f;
    private const float LargestNodeSize = 0.2f;
    private const float PointWidth = 0.05f;
    private const int ObstacleLayer = 8;
    /// <summary>
    /// Cells per side are capped by growing the cell size: a 30-unit area gives 30 / 240 = 0.125.
    /// Areas over 48 units need more than LargestNodeSize, so Cover gives up on them.
    /// </summary>
    private const int MaxNodes = 240;
    /// <summary>
    /// Cells handled per call between frame-budget checks in the body and ledge passes.
    /// </summary>
    private const int BodyChunk = 512;
    private const int LedgeChunk = 256;
    /// <summary>
    /// Reason codes kept per cell in _why and turned into text by WhyCutOff.
    /// </summary>
    private const byte WhyOffNavmesh = 1;
    private const byte WhyAtLedge = 2;
    private const byte WhyDoesNotFit = 3;
    private const byte WhyClosedByCheck = 4;
    /// <summary>
    /// Serves twice: as the window in which Cover reuses its last scan, and as the idle time after
    /// which Tick forgets the cells.
    /// </summary>
    private const float ReuseSeconds = 1.5f;
    /// <summary>
    /// Side of the square, in world units, that Close shuts; CloseHeight is the height of its
    /// update bounds.
    /// </summary>
    private const float CloseSize = 0.25f;
    private const float CloseHeight = 4f;
    /// <summary>
    /// Vertical weight in Below, and the distance tolerance inside which Paint treats two triangles
    /// as a tie.
    /// </summary>
    private const float HeightWeight = 0.001f;
    private const float GroundReach = 0.5f;
    /// <summary>
    /// Measured in grid-local units, so a cell up to half a cell beyond a triangle's edge still
    /// takes that triangle's height.
    /// </summary>
    private const float EdgeReach = 0.5f;
    /// <summary>
    /// Below this determinant a triangle is flat in the grid plane and is skipped.
    /// </summary>
    private const float TriangleWidth = 1e-06f;

    /// <summary>
    /// One rule instance, reused by every scan; its arrays are set only while Scan runs.
    /// </summary>
    private static readonly ApplyRule _apply = new();
    /// <summary>
    /// The area of the last scan, plus the game grid's center and width just after it, for the
    /// reuse check in Cover.
    /// </summary>
    private static Rect _scannedArea;
    private static Vector3 _center;
    private static int _width;
    /// <summary>
    /// The last completed scan, read by IsOpenAlong, WhyCutOff and Close; cells are indexed z *
    /// _gridWidth + x.
    /// </summary>
    private static GraphTransform? _layout;
    private static bool[] _open = [];
    private static byte[] _why = [];
    private static int _gridWidth;
    private static int _gridDepth;
    private static float _cellSize;
    private static bool _enlarged;
    /// <summary>
    /// Starts at MinValue so the first reuse check fails; Forget resets it.
    /// </summary>
    private static float _scannedAt = float.MinValue;
    private static float _lastUsed = float.MinValue;

    internal static GraphMask Mask => GraphMask.FromGraphIndex(Player);
    /// <summary>
    /// The player grid's own collision mask, or layer 8 alone when there is no player grid.
    /// </summary>
    internal static int ObstacleMask => Grid() is { } grid ? (int)grid.collision.mask : 1 << ObstacleLayer;

    internal static string LastScan { get; private set; } = "";

    /// Sets `covered` once the player grid covers `area`, spreading the work over frames.
    internal static IEnumerator Cover(IReadOnlyList<Vector3> route, Rect area, TaldatiaFrameBudget budget,
                                      Func<bool> abandoned, StrongBox<bool> covered)
    {
        // Cleared first, so every early exit below leaves the caller seeing false.
        covered.Value = false;
        if (route.Count == 0) yield break;
        NavGraph? graph;
        // Needs both the player grid and a navmesh-based graph; without either nothing is scanned.
        if (Grid() is not { } grid || !TaldatiaWorld.TryGetNavGraph(null, out graph) || graph is not NavmeshBase navmesh) yield break;
        // The last scan is reused only while recent, while the game grid still has the center and
        // width it had after that scan, and while the new area lies inside the old.
        if (Time.time - _scannedAt < ReuseSeconds
            && grid.center == _center && grid.width == _width && Contains(_scannedArea, area))
        {
            LastScan = "the player grid scanned a moment ago";
            covered.Value = true;
            yield break;
        }

        var nodeSize = Mathf.Max(NodeSize, Mathf.Max(area.width, area.height) / MaxNodes);
        if (nodeSize > LargestNodeSize)
        {
            LastScan = $"nothing, since {area.width:0} by {area.height:0} units is too big for the player grid";
            yield break;
        }

        var started = Time.realtimeSinceStartup;
        var frames = 1;
        // Counts as a use, so Tick waits ReuseSeconds from here before dropping the previous
        // cells.
        _lastUsed = Time.time;
        // Rounded up so the cells cover the whole area: 10.05 / 0.1 gives 101.
        var width = Mathf.CeilToInt(area.width / nodeSize);
        var depth = Mathf.CeilToInt(area.height / nodeSize);
        // The centre is snapped to a multiple of the cell size, for example 12.34 at 0.1 becomes
        // 12.3, and takes the height of the route's first point.
        var centre = new Vector3(Round(area.center.x, nodeSize), route[0].y, Round(area.center.y, nodeSize));
        var layout = Layout(grid, centre, width, depth, nodeSize);
        var nodes = width * depth;
        var positions = new Vector3[nodes];
        var open = new bool[nodes];
        var distance = new float[nodes];
        var heights = new float[nodes];
        var expected = new float[nodes];
        var why = new byte[nodes];

        for (var z = 0; z < depth; z++)
        {
            for (var x = 0; x < width; x++)
            {
                // Row-major cell index; local coordinates x + 0.5 and z + 0.5 give the cell's
                // centre.
                var node = z * width + x;
                positions[node] = layout.Transform(new Vector3(x + 0.5f, 0, z + 0.5f));
                // The route's height here breaks ties between stacked navmesh floors in Paint.
                expected[node] = HeightNear(positions[node], route);
                open[node] = true;
                // MaxValue marks a cell no triangle has reached yet.
                distance[node] = float.MaxValue;
            }
            // Checked once per row; an abandoned scan stops with covered still false and the
            // previous cells left as they were.
            if (budget.IsSpent)
            {
                yield return null;
                frames++;
                budget.Restart();
                if (abandoned()) yield break;
            }
        }

        // The bounds are 10000 tall so no tile is left out for its height.
        var reach = navmesh.GetTouchingTiles(new Bounds(new Vector3(area.center.x, 0, area.center.y), new Vector3(area.width, 10000, area.height)));
        for (var tileZ = reach.ymin; tileZ <= reach.ymax; tileZ++)
            for (var tileX = reach.xmin; tileX <= reach.xmax; tileX++)
            {
                // A missing tile gives no nodes.
                foreach (var node in navmesh.GetTile(tileX, tileZ)?.nodes ?? [])
                    Paint(node, layout, width, depth, distance, heights, expected);
                if (budget.IsSpent)
                {
                    yield return null;
                    frames++;
                    budget.Restart();
                    if (abandoned()) yield break;
                }
            }

        var offNavmesh = 0;
        for (var i = 0; i < nodes; i++)
        {
            // No triangle came within EdgeReach of this cell.
            if (distance[i] == float.MaxValue)
            {
                open[i] = false;
                why[i] = WhyOffNavmesh;
                offNavmesh++;
                continue;
            }
            // Only cells still open take the painted height; closed ones keep the layout's height.
            positions[i].y = heights[i];
        }

        var atLedge = 0;
        for (var start = 0; start < nodes; start += LedgeChunk)
        {
            atLedge += TaldatiaLedge.CloseOffLedges(positions, open, start, Mathf.Min(LedgeChunk, nodes - start), why, WhyAtLedge);
            if (budget.IsSpent)
            {
                yield return null;
                frames++;
                budget.Restart();
                if (abandoned()) yield break;
            }
        }

        var mask = ObstacleMask;
        var radius = 0.01f;
        var closedForWidth = 0;
        for (var start = 0; start < nodes; start += BodyChunk)
        {
            closedForWidth += TaldatiaWalkProbe.CloseWhereBodyDoesNotFit(positions, open, start, Mathf.Min(BodyChunk, nodes - start), mask, radius, why, WhyDoesNotFit);
            if (budget.IsSpent)
            {
                yield return null;
                frames++;
                budget.Restart();
                if (abandoned()) yield break;
            }
        }

        // Scan leaves the game grid at this centre and size.
        Scan(grid, centre, width, depth, nodeSize, positions, open);
        // The fields are set only once every pass has finished, so readers never see a half-built
        // grid.
        _enlarged = true;
        _lastUsed = Time.time;
        _layout = layout;
        _open = open;
        _why = why;
        _gridWidth = width;
        _gridDepth = depth;
        _cellSize = nodeSize;
        _scannedArea = area;
        _scannedAt = Time.time;
        // Read after Scan, so these equal centre and width; if the game re-lays its grid they
        // differ and the next Cover scans again.
        _center = grid.center;
        _width = grid.width;
        LastScan = $"the player grid, {width} by {depth} cells of {nodeSize:0.00}, {offNavmesh} off the navmesh, {atLedge} at a ledge and {closedForWidth} closed for the body, " +
                   $"laid over {frames} frames in {(Time.realtimeSinceStartup - started) * 1000f:0} ms";
        covered.Value = true;
    }

    /// `true` when every cell along the line from `from` to `to` is open for the player.
    internal static bool IsOpenAlong(Vector3 from, Vector3 to)
    {
        _lastUsed = Time.time;
        if (_layout is not { } layout || _open.Length == 0) return false;
        // Samples every quarter cell: 1 unit at 0.1 cells gives 40 steps and 41 samples, both ends
        // included.
        var steps = Mathf.Max(1, Mathf.CeilToInt(TaldatiaWorld.FlatDistance(from, to) / (_cellSize / 4f)));
        for (var step = 0; step <= steps; step++)
            if (!TryCell(layout, Vector3.Lerp(from, to, step / (float)steps), out var cell) || !_open[cell])
                return false;
        return true;
    }

    /// The first cell of the navmesh route, from the point nearest `reached` on, that the player grid has
    /// closed, and why.
    internal static string WhyCutOff(IReadOnlyList<Vector3> route, Vector3 reached)
    {
        if (_layout is not { } layout || _why.Length == 0 || route.Count < 2) return "no grid to read";
        var path = new List<Vector3>();
        for (var segment = 1; segment < route.Count; segment++)
        {
            // Samples every half cell; each segment leaves out its end point, and the route's last
            // point is added after the loop.
            var steps = Mathf.Max(1, Mathf.CeilToInt(TaldatiaWorld.FlatDistance(route[segment - 1], route[segment]) / (_cellSize / 2f)));
            for (var step = 0; step < steps; step++) path.Add(Vector3.Lerp(route[segment - 1], route[segment], step / (float)steps));
        }
        path.Add(route[route.Count - 1]);
        // Reading starts at the sample nearest reached, the earliest one on a tie.
        var start = 0;
        for (var i = 1; i < path.Count; i++)
            if (TaldatiaWorld.FlatDistance(path[i], reached) < TaldatiaWorld.FlatDistance(path[start], reached)) start = i;
        for (var i = start; i < path.Count; i++)
            if (TryCell(layout, path[i], out var cell) && !_open[cell])
            {
                var why = _why[cell] switch
                {
                    WhyOffNavmesh => "off the navmesh",
                    WhyAtLedge => "at a ledge, where the game's ground rays find no ground",
                    WhyDoesNotFit => "where the body does not fit",
                    WhyClosedByCheck => "closed by the check before walking",
                    _ => "closed by the grid's own test",
                };
                return $"the navmesh route is cut off at ({path[i].x:0.00}, {path[i].z:0.00}), {why}";
            }
        return "the navmesh route is open all the way on the grid";
    }

    /// The nearest walkable point of the navmesh below `point`, or `point` itself when there is none in reach.
    internal static Vector3 GroundAt(Vector3 point)
    {
        NavGraph? graph;
        if (!TaldatiaWorld.TryGetNavGraph(null, out graph)) return point;
        // The search is limited to walkable nodes within GroundReach.
        var nearest = graph!.GetNearest(point, Below(GroundReach));
        return nearest.node != null ? nearest.position : point;
    }

    /// Gives the cells back once `ReuseSeconds` pass without a read of the grid, and has the game rescan
    /// its own player grid.
    internal static void Tick()
    {
        // Acts only after a Cover and once the cells have gone unread for ReuseSeconds.
        if (!_enlarged || Time.time - _lastUsed < ReuseSeconds) return;
        Forget();
        // Outside the game only the cells are dropped.
        var controller = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
        if (controller != null && controller.PlayerLocalAreaMovement != null)
            controller.PlayerLocalAreaMovement.RescanPlayerGraph();
    }

    /// Gives the cells back.
    internal static void Forget()
    {
        _enlarged = false;
        _layout = null;
        _open = [];
        _why = [];
        // Reset so the next Cover cannot reuse the forgotten scan.
        _scannedAt = float.MinValue;
    }

    /// Marks the cells around `at` as closed, on this grid and on the game's player grid, so the next route
    /// goes around them.
    internal static void Close(Vector3 at)
    {
        _lastUsed = Time.time;
        // Without pathfinding nothing is closed, not even the local cells.
        if (TaldatiaWorld.Pathfinding is not { } pathfinding) return;
        if (_layout is { } layout && _open.Length > 0)
        {
            // The radius in cells is rounded up: 0.25 / 2 / 0.1 is 1.25, giving 2, so a 5 by 5
            // block of cells is closed.
            var radius = Mathf.CeilToInt(CloseSize / 2f / _cellSize);
            if (TryCell(layout, at, out var centre))
            {
                // The centre cell's column and row are recovered from its index.
                var centreX = centre % _gridWidth;
                var centreZ = centre / _gridWidth;
                for (var down = -radius; down <= radius; down++)
                    for (var across = -radius; across <= radius; across++)
                    {
                        var x = centreX + across;
                        var z = centreZ + down;
                        // Cells of the block that fall outside the grid are skipped.
                        if (x >= 0 && z >= 0 && x < _gridWidth && z < _gridDepth)
                        {
                            _open[z * _gridWidth + x] = false;
                            _why[z * _gridWidth + x] = WhyClosedByCheck;
                        }
                    }
            }
        }
        // Marks the game's nodes in the box unwalkable without physics checks, on the player graph
        // only.
        pathfinding.UpdateGraphs(new GraphUpdateObject(new Bounds(at, new Vector3(CloseSize, CloseHeight, CloseSize)))
        {
            graphMask = Mask,
            updatePhysics = false,
            modifyWalkability = true,
            setWalkability = false,
        });
        // Flushed so the change is in place before the next path is asked for.
        pathfinding.FlushGraphUpdates();
    }

    /// <summary>
    /// Sets the game grid's centre and size only long enough to get their transform, and restores
    /// them in finally even when that throws.
    /// </summary>
    private static GraphTransform Layout(GridGraph grid, Vector3 center, int width, int depth, float nodeSize)
    {
        var oldCenter = grid.center;
        var oldWidth = grid.width;
        var oldDepth = grid.depth;
        var oldNodeSize = grid.nodeSize;
        try
        {
            grid.center = center;
            grid.SetDimensions(width, depth, nodeSize);
            return grid.CalculateTransform();
        }
        finally
        {
            grid.center = oldCenter;
            grid.SetDimensions(oldWidth, oldDepth, oldNodeSize);
        }
    }

    /// Scans the game's player grid over the painted cells, with a point-wide body and no height check, and
    /// gives it its own collision settings back.
    private static void Scan(GridGraph grid, Vector3 center, int width, int depth, float nodeSize, Vector3[] positions, bool[] open)
    {
        // Only the collision settings are restored afterwards; centre and size stay at the scanned
        // values.
        var diameter = grid.collision.diameter;
        var heightCheck = grid.collision.heightCheck;
        grid.center = center;
        // The diameter is in cell units, so this keeps the body 0.05 world units wide: at 0.1
        // cells it is 0.5.
        grid.collision.diameter = PointWidth / nodeSize;
        grid.collision.heightCheck = false;
        grid.SetDimensions(width, depth, nodeSize);
        // The rule puts the painted positions and the closed cells into the scan, and only for this scan.
        _apply.Positions = positions;
        _apply.Open = open;
        // The rule is registered only around this scan; finally removes it and clears its arrays
        // even when the scan throws.
        grid.rules.AddRule(_apply);
        try { grid.Scan(); }
        finally
        {
            grid.rules.RemoveRule(_apply);
            grid.collision.diameter = diameter;
            grid.collision.heightCheck = heightCheck;
            _apply.Positions = null;
            _apply.Open = null;
        }
    }

    private static NearestNodeConstraint Below(float maxDistance)
    {
        var constraint = NearestNodeConstraint.Walkable;
        // Projection axis set to positive infinity, with HeightWeight as the distance scale along
        // the projection direction.
        constraint.distanceMetric = new DistanceMetric { projectionAxis = Vector3.positiveInfinity, distanceScaleAlongProjectionDirection = HeightWeight };
        constraint.maxDistance = maxDistance;
        return constraint;
    }

    /// Takes the height under each cell centre from `triangle` when it is nearer than the best seen so far,
    /// and on a tie when its height is nearer the route at that spot.
    private static void Paint(TriangleMeshNode triangle, GraphTransform layout, int width, int depth,
                              float[] distance, float[] heights, float[] expected)
    {
        var a = (Vector3)triangle.GetVertex(0);
        var b = (Vector3)triangle.GetVertex(1);
        var c = (Vector3)triangle.GetVertex(2);
        // Vertices go into grid-local units, where one unit is one cell.
        var localA = layout.InverseTransform(a);
        var localB = layout.InverseTransform(b);
        var localC = layout.InverseTransform(c);
        // The block of cells the triangle can reach, widened one cell on the low side and clamped
        // to the grid: a local x span of 3.2 to 5.7 gives columns 2 to 6.
        var left = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(localA.x, Mathf.Min(localB.x, localC.x)) - 1));
        var right = Mathf.Min(width - 1, Mathf.CeilToInt(Mathf.Max(localA.x, Mathf.Max(localB.x, localC.x))));
        var bottom = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(localA.z, Mathf.Min(localB.z, localC.z)) - 1));
        var top = Mathf.Min(depth - 1, Mathf.CeilToInt(Mathf.Max(localA.z, Mathf.Max(localB.z, localC.z))));
        // The triangle lies wholly outside the grid.
        if (left > right || bottom > top) return;

        var a2 = new Vector2(localA.x, localA.z);
        var b2 = new Vector2(localB.x, localB.z);
        var c2 = new Vector2(localC.x, localC.z);
        for (var z = bottom; z <= top; z++)
            for (var x = left; x <= right; x++)
            {
                var node = z * width + x;
                if (!TryHeight(new Vector2(x + 0.5f, z + 0.5f), a2, b2, c2, a.y, b.y, c.y, out var away, out var height)) continue;
                // A triangle wins when it is nearer by more than HeightWeight, or about as near
                // and its height is nearer the route's. Inside triangles are all at distance 0, so
                // of floors at 0 and 3 under a route at 2.8, the one at 3 wins.
                var better = away < distance[node] - HeightWeight
                    || (away <= distance[node] + HeightWeight
                        && Mathf.Abs(height - expected[node]) < Mathf.Abs(heights[node] - expected[node]));
                if (!better) continue;
                distance[node] = away;
                heights[node] = height;
            }
    }

    /// The height of the triangle's surface at `cell` - the barycentric one when the cell is on it, and
    /// otherwise the height of the nearest point of its edges - and how far beyond the triangle it is.
    private static bool TryHeight(Vector2 cell, Vector2 a, Vector2 b, Vector2 c, float ya, float yb, float yc,
                                  out float away, out float height)
    {
        away = 0;
        height = 0;
        // Twice the signed area; the weights divide by it, so either winding works.
        var determinant = (b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y);
        if (Mathf.Abs(determinant) < TriangleWidth) return false;
        var first = ((b.x - cell.x) * (c.y - cell.y) - (c.x - cell.x) * (b.y - cell.y)) / determinant;
        var second = ((c.x - cell.x) * (a.y - cell.y) - (a.x - cell.x) * (c.y - cell.y)) / determinant;
        var third = 1 - first - second;
        // All three weights non-negative puts the cell on the triangle, edges included.
        if (first >= 0 && second >= 0 && third >= 0)
        {
            height = first * ya + second * yb + third * yc;
            return true;
        }
        // Off the triangle, the height comes from the nearest point on any edge.
        away = float.MaxValue;
        Closest(cell, a, b, ya, yb, ref away, ref height);
        Closest(cell, b, c, yb, yc, ref away, ref height);
        Closest(cell, c, a, yc, ya, ref away, ref height);
        return away <= EdgeReach;
    }

    private static void Closest(Vector2 cell, Vector2 start, Vector2 end, float startHeight, float endHeight, ref float away, ref float height)
    {
        var along = end - start;
        var length = along.sqrMagnitude;
        // The projection is clamped to the segment, and a zero-length edge uses its start.
        var inside = length > 0 ? Mathf.Clamp01(Vector2.Dot(cell - start, along) / length) : 0;
        var distance = Vector2.Distance(cell, start + along * inside);
        // Strict, so on a tie the earlier edge keeps its height.
        if (distance >= away) return;
        away = distance;
        height = Mathf.Lerp(startHeight, endHeight, inside);
    }

    private static bool Contains(Rect outer, Rect inner)
        => inner.xMin >= outer.xMin && inner.yMin >= outer.yMin && inner.xMax <= outer.xMax && inner.yMax <= outer.yMax;

    /// The height of the route at its point nearest `point`, seen from above.
    private static float HeightNear(Vector3 point, IReadOnlyList<Vector3> route)
    {
        // A one-point route gives that point's height.
        var height = route[0].y;
        var closest = float.MaxValue;
        var spot = new Vector2(point.x, point.z);
        for (var i = 1; i < route.Count; i++)
        {
            var start = new Vector2(route[i - 1].x, route[i - 1].z);
            var end = new Vector2(route[i].x, route[i].z);
            var along = end - start;
            var length = along.sqrMagnitude;
            var inside = length > 0 ? Mathf.Clamp01(Vector2.Dot(spot - start, along) / length) : 0;
            var distance = Vector2.Distance(spot, start + along * inside);
            // On a tie the earlier segment wins.
            if (distance >= closest) continue;
            closest = distance;
            height = Mathf.Lerp(route[i - 1].y, route[i].y, inside);
        }
        return height;
    }

    private static bool TryCell(GraphTransform layout, Vector3 point, out int index)
    {
        var cell = layout.InverseTransform(point);
        var x = Mathf.FloorToInt(cell.x);
        var z = Mathf.FloorToInt(cell.z);
        // The index is worked out before the bounds check and means nothing when this returns
        // false.
        index = z * _gridWidth + x;
        return x >= 0 && z >= 0 && x < _gridWidth && z < _gridDepth;
    }

    private static GridGraph? Grid()
    {
        var graphs = TaldatiaWorld.Pathfinding?.data?.graphs;
        // Null when there is no graph at that index or it is not a grid graph.
        return graphs is not null && graphs.Length > Player ? graphs[Player] as GridGraph : null;
    }

    /// <summary>
    /// Rounds to the nearest multiple of step: 12.34 with 0.1 gives 12.3.
    /// </summary>
    private static float Round(float value, float step) => Mathf.Round(value / step) * step;

    /// Writes the painted positions into the scan and closes the cells that are not open.
    private sealed class ApplyRule : GridGraphRule
    {
        public Vector3[]? Positions { get; set; }
        public bool[]? Open { get; set; }

        public override void Register(GridGraphRules rules)
            => rules.AddMainThreadPass(Pass.BeforeCollision, Apply);

        private void Apply(GridGraphRules.Context context)
        {
            var positions = context.data.nodes.positions;
            var walkable = context.data.nodes.walkable;
            // The arrays must match the scanned grid's node count; otherwise the scan goes on
            // untouched.
            if (Positions is null || Open is null || positions.Length != Positions.Length) return;
            for (var i = 0; i < positions.Length; i++)
            {
                positions[i] = Positions[i];
                // Can only close cells, never open one the game's own tests closed.
                walkable[i] &= Open[i];
            }
        }
    }
}
