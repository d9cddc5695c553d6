using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BepInEx.Logging;
using HarmonyLib;
using LazyBearTechnology;
using Pathfinding;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Walks the player to a spot. The navmesh's route is checked against where the body fits,
/// detoured round on the grid where it does not, and the body is steered along it a leg at a time.
/// </summary>
internal sealed class TaldatiaPlayerWalk : IDisposable
{
    const double _frameBudget = 4;
    const int _maxRepairs = 4;
    const float _startSlack = 0.2f;
    const float _sameStart = 0.3f;
    const float _arriveRadius = 0.15f;
    const float _legEndRadius = 0.3f;
    const float _endTolerance = 0.5f;
    const float _reachTolerance = 0.3f;
    const float _depthMovementScale = 0.8f;
    const float _lookahead = 0.5f;
    const float _shortestAim = 0.1f;
    const float _aimStep = 0.1f;
    const float _simplifyTolerance = 0.02f;
    const float _searchAhead = 1f;
    const float _legLength = 16f;
    const float _handover = 4f;
    const float _screenHandover = 2f;
    const float _legWait = 5f;
    const float _joinGap = 2.5f;
    const float _detourPad = 1f;
    const float _boxReach = 2f;
    const int _maxReroutes = 3;
    const float _avoidStep = 0.25f;
    const int _maxRecoveries = 2;
    const float _stallRadius = 0.25f;
    const float _progressStep = 0.02f;
    const float _stuckSeconds = 0.6f;
    const float _pausedSeconds = 0.25f;

    // ReSharper disable once InconsistentNaming
    static readonly AccessTools.FieldRef<GlobalNavigationManager, Pool>? _pathUnits =
        TaldatiaReflection.TryField<GlobalNavigationManager, Pool>("pathCalculationUnitPool");

    static TaldatiaPlayerWalk? _current;
    static TaldatiaPlayerWalk? _latest;
    static bool _driving;
    static TaldatiaPlayerWalk? _gridUser;
    static int _gridGeneration;

    readonly Vector3 _target;
    readonly Action? _arrived;
    readonly ManualLogSource _logger;
    readonly TaldatiaFrameBudget _budget = new(_frameBudget);
    readonly HashSet<uint> _avoided = [];
    readonly List<Vector3> _stalls = [];
    TaldatiaRoute? _route;
    List<Vector3> _noWayStretch = [];
    string? _noWay;
    int _reroutes;
    int _recoveries;
    int _generation;
    bool _replanning;
    float _aimAhead;
    float _requestedAt;
    bool _final;
    bool _held;
    bool _cutShort;
    string? _scene;
    int _legs;
    int _requestedFrame;
    IDisposable? _unfrozen;
    float _progress;
    float _best;
    float _lastProgress;
    float _lastSteer;
    float _started;
    float _length;

    TaldatiaPlayerWalk(Vector3 target, Action? arrived, ManualLogSource logger)
    {
        _target = target;
        _arrived = arrived;
        _logger = logger;
    }

    internal bool IsDone { get; private set; }

    internal Action? Ended { get; set; }

    /// <summary>Whether the walk reached its spot.</summary>
    internal bool Arrived { get; private set; }

    string Where => $"TaldatiaPluginPlayer.WalkTo|({_target.x:0.00}, {_target.z:0.00})";

    bool IsAbandoned
    {
        get
        {
            // A walk carried from one scene into another would be steered at a spot
            // nothing is standing on.
            if (!IsDone && TaldatiaGame.IsInGame && MainGame.PlayerData.currentGameSceneId != _scene)
            {
                Stop(Where + " The player left the scene, so the walk stops.");
            }

            // Before its first leg a walk is live only while it is the latest one asked for; after
            // that, only while it is the one being steered.
            return IsDone || (_route != null ? _current != this : _latest != this);
        }
    }

    /// <summary>
    /// Recover bumps the generation, so a Plan coroutine from an earlier generation stops at its
    /// next check instead of laying a leg over the new one.
    /// </summary>
    bool IsStale(int generation) => IsAbandoned || generation != _generation;

    internal static TaldatiaPlayerWalk Start(Vector3 position, Action? arrived, ManualLogSource logger)
    {
        TaldatiaPlayerWalk walk = new(position, arrived, logger);
        PlayerController? player = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
        if (player == null)
        {
            walk.IsDone = true;
            return walk;
        }

        // A walk that has not started walking yet holds nothing and its plan would
        // be thrown away, so it yields to the one that came next.
        if (_latest is { IsDone: false, _route: null } waiting)
        {
            // Ending it also releases it from the latest slot before this walk takes that slot.
            waiting.End();
        }

        _latest = walk;

        TaldatiaPlayerControl.ReleaseFacing(player);
        // Records whether a plugin held the controls when the walk was asked for. A walk the
        // player started is stopped if a plugin takes hold later.
        walk._held = TaldatiaPlayerControl.HasPluginHolds;
        walk._scene = MainGame.PlayerData.currentGameSceneId;
        walk._requestedAt = Time.realtimeSinceStartup;
        walk._requestedFrame = Time.frameCount;
        if (TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Instance is not { } core)
        {
            walk.Stop(walk.Where + " Core is not running, so the player stays put.");
            return walk;
        }

        core.StartCoroutine(walk.Plan(walk._generation));
        return walk;
    }

    internal static void Steer(PlayerPhysicalBody body, ref Vector2 direction)
    {
        TaldatiaPlayerWalk? walk = _current;
        if (walk is not { _route: not null } || _driving || TaldatiaPlayerControl.IsHeldByPlugins)
        {
            return;
        }

        // Any direction the player gives, controls being off, or the steer having paused
        // stops the walk; a state other than the free one owns the direction of its own.
        PlayerController? player = MainGame.PlayerController;
        // No steer for more than 0.25 seconds of fixed time means the walk was not being driven,
        // so it ends rather than resuming with a stale state.
        if (direction != Vector2.zero
            || player == null
            || !player.IsControlsEnabled
            || Time.fixedTime - walk._lastSteer > _pausedSeconds)
        {
            walk.End();
            return;
        }

        // The walk is kept but not steered while another state owns the direction.
        if (player.Ssm.CurState is not FreePlayerState)
        {
            return;
        }

        walk._lastSteer = Time.fixedTime;
        direction = walk.NextDirection(body.transform.position);
    }

    // Drives the body itself while a plugin holds the player's controls.
    internal static void FixedTick()
    {
        TaldatiaPlayerWalk? walk = _current;
        if (walk is not { _route: not null })
        {
            return;
        }

        PlayerController? player = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
        if (player == null || TaldatiaPlayerControl.IsTakenByGame())
        {
            walk.End();
            return;
        }

        if (!TaldatiaPlayerControl.IsHeldByPlugins)
        {
            walk.Unfreeze(false);
            return;
        }

        if (!walk._held)
        {
            walk.Stop(walk.Where + " A plugin took control, so the walk the player started stops.");
            return;
        }

        walk.Unfreeze(true);
        walk._lastSteer = Time.fixedTime;
        PlayerPhysicalBody body = player.PhysicalBody;
        Vector2 direction = walk.NextDirection(body.transform.position);
        // Steer returns at once while this is set, so the move made here is not read as the
        // player's own input.
        _driving = true;
        try
        {
            body.MoveByDirection(direction);
        }
        finally
        {
            _driving = false;
        }
    }

    public void Dispose()
    {
        if (IsDone)
        {
            return;
        }

        IsDone = true;
        Forget();
    }

    IEnumerator Plan(int generation)
    {
        GlobalNavigationManager navigation = LazySingleton<GlobalNavigationManager>.Instance;
        if (navigation == null || !TaldatiaWorld.TryGetNavGraph(null, out NavGraph? graph))
        {
            Fail(Where + " No navmesh here, so the player stays put.");
            yield break;
        }

        GraphMask navmeshMask = GraphMask.FromGraphIndex(graph.graphIndex);
        while (true)
        {
            if (_route != null)
            {
                // The first pass keeps the time and frame of the click; later legs are timed from
                // when they are asked for.
                _requestedAt = Time.realtimeSinceStartup;
                _requestedFrame = Time.frameCount;
            }

            // Asks the navmesh for the way there, round any triangles ruled out so far.
            StrongBox<Path?> guide = new();
            yield return NavmeshRoute(generation, navigation, navmeshMask, guide);
            if (IsStale(generation))
            {
                yield break;
            }

            PlayerController? player = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
            if (player == null
                || guide.Value is not { error: false, vectorPath.Count: > 0 })
            {
                Fail(Where + " No way there over the navmesh" + (_avoided.Count > 0
                    ? $" round the {_avoided.Count} triangles the player does not fit through"
                    : "") + ", so the player stays put.");
                yield break;
            }

            // The leg starts where the player stands, and the navmesh's first point is
            // dropped when it is next to that.
            Vector3 start = player.transform.position;
            // For example, a first navmesh point 0.2 away is dropped, so the leg does not double
            // back to it.
            int first = TaldatiaWorld.FlatDistance(guide.Value.vectorPath[0], start) < _sameStart
                ? 1
                : 0;
            TaldatiaRoute nav = new([start, ..guide.Value.vectorPath.Skip(first), _target]);
            StrongBox<TaldatiaRoute?> leg = new();
            StrongBox<bool> final = new();
            StrongBox<bool> atScreenEdge = new();
            yield return PlanLeg(generation, nav, leg, final, atScreenEdge);
            if (IsStale(generation))
            {
                yield break;
            }

            if (leg.Value is not { } route)
            {
                // No leg fits: the triangles under the stretch that did not fit are
                // avoided and the navmesh is asked again.
                if (_noWay is not { } found)
                {
                    // A leg that stopped because the walk went stale leaves no reason, and the
                    // plan simply ends.
                    yield break;
                }

                _noWay = null;
                // After three reroutes the walk fails instead of asking the navmesh yet again.
                if (_reroutes >= _maxReroutes)
                {
                    Fail(found + ", so the player stays put.");
                    yield break;
                }

                _reroutes++;
                int nodes = Avoid(graph, start);
                _logger.LogDebug($"{found}. Asking the navmesh again round {nodes} more triangles.");
                continue;
            }

            Walk(route, final.Value);

            if (final.Value)
            {
                yield break;
            }

            // The next leg is asked for once the player is near enough the end of this one,
            // nearer still where the leg stopped at unloaded ground.
            float handover = atScreenEdge.Value ? _screenHandover : _handover;
            while (!IsStale(generation) && Remaining() > handover)
            {
                yield return null;
                _budget.Restart();
            }

            if (IsStale(generation))
            {
                yield break;
            }
        }
    }

    // Every triangle under the stretch that did not fit is added to the avoided set, so
    // the navmesh's next route goes round it.
    int Avoid(NavGraph graph, Vector3 start)
    {
        // Where the body stands and where it was aimed stay open.
        HashSet<uint> kept = [];
        // The nodes under the body and under the spot are never avoided. Otherwise the navmesh
        // would have no start or end node to route from.
        foreach (Vector3 spot in new[] { start, _target })
        {
            if (graph.GetNearest(spot, NearestNodeConstraint.Walkable).node is { } node)
            {
                kept.Add(node.NodeIndex);
            }
        }

        int added = 0;
        TaldatiaRoute route = new(_noWayStretch);
        // Steps of 0.25 along the stretch; the half step in the bound lets float drift still take
        // the end. For example, a stretch 1 unit long samples 0, 0.25, 0.5, 0.75 and 1.
        for (float distance = 0; distance <= route.Length + _avoidStep / 2; distance += _avoidStep)
        {
            if (graph.GetNearest(route.PointAt(distance), NearestNodeConstraint.Walkable).node is { } node
                && !kept.Contains(node.NodeIndex) && _avoided.Add(node.NodeIndex))
            {
                added++;
            }
        }

        return added;
    }

    // Records why no way was found and the stretch of the route it was found on.
    void NoWayRound(string why, TaldatiaRoute route, float from, float to)
    {
        _noWay = why;
        _noWayStretch = route.Slice(from, to);
    }

    // Walks the navmesh route ahead in small steps, moves spots the body does not fit at
    // off what is in the way, and detours round the stretches that stay blocked.
    IEnumerator PlanLeg(int generation, TaldatiaRoute route, StrongBox<TaldatiaRoute?> result,
        StrongBox<bool> final, StrongBox<bool> atScreenEdge)
    {
        List<Vector3> points = [route.PointAt(0)];
        List<float> blocked = [];
        float lastBlocked = float.MinValue;
        float length = 0;
        int side = 0;
        int pushed = 0;
        bool unseen = false;
        final.Value = true;
        // Samples every 0.05 units. The bound runs half a step past the end and the Min clamps it,
        // so the last sample lands exactly on the route's end.
        for (float distance = _aimStep / 2; distance < route.Length + _aimStep / 2; distance += _aimStep / 2)
        {
            float at = Mathf.Min(distance, route.Length);
            Vector3 ground = TaldatiaPlayerGrid.GroundAt(route.PointAt(at));

            // Ground that is not loaded cannot be judged, so the leg runs up to it.
            if (at > _startSlack && !TaldatiaWalkProbe.IsLoaded(ground))
            {
                unseen = true;
                final.Value = false;
                atScreenEdge.Value = true;
                break;
            }

            // A spot the body does not fit at is pushed to one side of the route if
            // the body fits there.
            bool stands = at <= _startSlack || TaldatiaWalkProbe.Stands(ground) && !NearStall(ground);
            bool placed = stands;
            if (stands)
            {
                side = 0;
            }
            else if (TaldatiaWalkProbe.TryPush(ground, route.HeadingAt(at), ref side, out Vector3 found)
                && !NearStall(found))
            {
                ground = found;
                placed = true;
                pushed++;
            }
            else
            {
                side = 0;
            }

            length += TaldatiaWorld.FlatDistance(points[^1], ground);
            points.Add(ground);
            if (!placed)
            {
                blocked.Add(length);
                lastBlocked = length;
            }

            // A long enough leg that has been clear for a while ends here, and the rest
            // is planned as the next leg.
            if (stands && at >= _legLength && length - lastBlocked >= _joinGap
                && route.Length - at > _handover)
            {
                final.Value = false;
                break;
            }

            if (_budget.IsSpent)
            {
                yield return null;
                _budget.Restart();
                if (IsStale(generation))
                {
                    yield break;
                }
            }
        }

        TaldatiaRoute head = new(points);
        List<(float From, float To)> stretches = TaldatiaRoute.Stretches(blocked, _joinGap);
        // A blocked stretch that runs to within 2.5 units of unloaded ground cannot be detoured
        // with what is known. The leg is cut short before it, by the pad, and that stretch is left
        // to the next leg.
        if (unseen && stretches.Count > 0 && length - stretches[^1].To < _joinGap)
        {
            // Max keeps the cut from going below zero when the stretch starts within the pad of
            // the leg's start.
            head = new TaldatiaRoute(head.Slice(0, Mathf.Max(0, stretches[^1].From - _detourPad)));
            stretches.RemoveAt(stretches.Count - 1);
        }

        // The stretches are detoured from the far end back, so the earlier ones keep
        // their distances along the route.
        for (int i = stretches.Count - 1; i >= 0; i--)
        {
            StrongBox<TaldatiaRoute?> detoured = new();
            yield return Detour(generation, head, stretches[i].From, stretches[i].To, final.Value,
                detoured);
            if (IsStale(generation) || detoured.Value is not { } spliced)
            {
                yield break;
            }

            head = spliced;
        }

        result.Value = head.Simplified(_simplifyTolerance);
        _logger.LogDebug($"{Where} Checked {length:0.0} units of the navmesh route every {_aimStep / 2:0.00}"
                         + (unseen ? ", up to the edge of the screen" : "")
                         + $", {pushed} spots moved off what is in the way and {stretches.Count}"
                         + " stretches detoured round.");
    }

    // Only one walk at a time lays the grid, so this waits its turn.
    IEnumerator Detour(int generation, TaldatiaRoute route, float from, float to, bool final,
        StrongBox<TaldatiaRoute?> result)
    {
        // Waits while another walk that is still live holds the grid. A holder that has gone stale
        // no longer blocks, and the same walk on the same generation goes straight in, because
        // each stretch calls this in turn.
        while (_gridUser is { } busy
               && !(busy == this && _gridGeneration == generation)
               && !busy.IsStale(_gridGeneration))
        {
            yield return null;
            _budget.Restart();
            if (IsStale(generation))
            {
                yield break;
            }
        }

        _gridUser = this;
        _gridGeneration = generation;
        try
        {
            yield return DetourOnGrid(generation, route, from, to, final, result);
        }
        finally
        {
            // Releases the grid only if this walk and generation still own it, so a walk that took
            // over a stale holder's grid is not cut off.
            if (_gridUser == this && _gridGeneration == generation)
            {
                _gridUser = null;
            }
        }
    }

    IEnumerator DetourOnGrid(int generation, TaldatiaRoute route, float from, float to, bool final,
        StrongBox<TaldatiaRoute?> result)
    {
        // A stretch is detoured with a little of the route either side of it.
        float begin = Mathf.Max(0, from - _detourPad);
        float end = Mathf.Min(route.Length, to + _detourPad);
        Vector3 entry = route.PointAt(begin);
        Vector3 exit = route.PointAt(end);
        // Only the last detour of the last leg ends the walk. There the spot itself may not fit
        // the body, so a wider tolerance is allowed.
        bool endsWalk = final && end >= route.Length;
        float tolerance = endsWalk ? _endTolerance : _legEndRadius;
        Vector3 ground = TaldatiaPlayerGrid.GroundAt(route.PointAt(from));
        List<Vector3> stretch = route.Slice(begin, end);

        // The grid is laid over a wider piece of the route than the detour, so the way
        // round has room either side.
        List<Vector3> area = route.Slice(from - _boxReach, to + _boxReach);
        StrongBox<bool> covered = new();
        yield return TaldatiaPlayerGrid.Cover(area, Box(area, _boxReach), _budget,
            () => IsStale(generation), covered);
        if (IsStale(generation))
        {
            yield break;
        }

        string asked = TaldatiaPlayerGrid.LastScan;
        if (!covered.Value)
        {
            NoWayRound($"{Where} The player does not fit at ({ground.x:0.00}, {ground.z:0.00}), where the body {TaldatiaWalkProbe.WhyBlocked(ground)}, and no way round could be laid, planned on {asked}",
                route, from, to);
            yield break;
        }

        StrongBox<Path?> guide = new();
        yield return GridRoute(generation, entry, exit, guide);
        if (IsStale(generation))
        {
            yield break;
        }

        Vector3 reached = guide.Value is { error: false, vectorPath.Count: > 0 } found
            ? found.vectorPath[^1]
            : entry;
        float gap = TaldatiaWorld.FlatDistance(reached, exit);
        if (guide.Value is not { error: false, vectorPath.Count: > 0 } || gap > tolerance)
        {
            NoWayRound(
                $"{Where} The navmesh route does not fit the player first at ({ground.x:0.00}, {ground.z:0.00}), where the body {TaldatiaWalkProbe.WhyBlocked(ground)}. "
                + $"The closest spot past it the player can reach and fit is {gap:0.00} away at ({reached.x:0.00}, {reached.z:0.00}), "
                + TaldatiaPlayerGrid.WhyCutOff(stretch, reached) + ", planned on " + asked,
                route, from, to);
            yield break;
        }

        // What the grid settles on is checked again, and the tight spots on it are closed
        // and planned round.
        List<Vector3> corners = guide.Value.vectorPath;
        StrongBox<List<Vector3>?> made = new();
        StrongBox<int> repairs = new();
        StrongBox<Vector3?> stuck = new();
        yield return Check(generation, corners, entry, exit, endsWalk, tolerance, made, repairs, stuck);
        if (IsStale(generation))
        {
            yield break;
        }

        if (made.Value is { } way)
        {
            _logger.LogDebug($"{Where} The navmesh route does not fit the player from {from:0.0} to {to:0.0}"
                             + $" along it, first at ({ground.x:0.00}, {ground.z:0.00}) where the body {TaldatiaWalkProbe.WhyBlocked(ground)}. "
                             + $"It goes round over {way.Count} corners, planned on {asked}, {repairs.Value} tight"
                             + " spots closed.");
            // When the detour ends the walk, it replaces all the rest of the route, because its
            // last corner may stop short of the spot.
            result.Value = route.Splice(begin, endsWalk ? route.Length : end, way);
        }
        else
        {
            Vector3 spot = stuck.Value ?? ground;
            NoWayRound($"{Where} No way round fits the player, the best one is blocked at ({spot.x:0.00}, {spot.z:0.00}), where the body {TaldatiaWalkProbe.WhyBlocked(spot)}, planned on {asked}",
                route, from, to);
        }
    }

    // Straightens the grid's route and walks it again, closing each spot the body does not
    // fit at and planning round it, up to `_maxRepairs` times.
    IEnumerator Check(int generation, List<Vector3> corners, Vector3 entry, Vector3 exit, bool endsWalk,
        float tolerance, StrongBox<List<Vector3>?> result, StrongBox<int> repairs, StrongBox<Vector3?> stuck)
    {
        // For the walk's end, the spot is joined on only if the body stands there. Otherwise the
        // detour ends at the grid's last corner, which is within tolerance of it.
        bool joinsExit = !endsWalk || TaldatiaWalkProbe.Stands(exit, TaldatiaPlayerGrid.ObstacleMask);
        while (true)
        {
            List<Vector3> detour = [entry];
            yield return Straighten(generation, corners, detour);
            if (IsStale(generation))
            {
                yield break;
            }

            if (joinsExit)
            {
                detour.Add(exit);
            }

            StrongBox<Vector3?> blocked = new();
            yield return FindBlockedLeg(generation, detour, blocked);
            if (IsStale(generation))
            {
                yield break;
            }

            if (blocked.Value is not { } at)
            {
                result.Value = detour;
                yield break;
            }

            if (repairs.Value >= _maxRepairs)
            {
                stuck.Value = at;
                yield break;
            }

            repairs.Value++;
            // The blocking spot is closed on the grid before asking again, so the next grid route
            // cannot go through it.
            TaldatiaPlayerGrid.Close(at);
            StrongBox<Path?> repaired = new();
            yield return GridRoute(generation, entry, exit, repaired);
            if (IsStale(generation))
            {
                yield break;
            }

            // A repaired route that no longer reaches the exit within tolerance counts as stuck at
            // the spot just closed.
            if (repaired.Value is not { error: false, vectorPath.Count: > 0 } path
                || TaldatiaWorld.FlatDistance(path.vectorPath[^1], exit) > tolerance)
            {
                stuck.Value = at;
                yield break;
            }

            corners = path.vectorPath;
        }
    }

    // The flat box round the points, widened by reach on every side.
    static Rect Box(List<Vector3> points, float reach)
    {
        // Needs at least one point.
        float west = points[0].x, south = points[0].z, east = points[0].x, north = points[0].z;
        foreach (Vector3 p in points)
        {
            west = Mathf.Min(west, p.x);
            south = Mathf.Min(south, p.z);
            east = Mathf.Max(east, p.x);
            north = Mathf.Max(north, p.z);
        }

        return Rect.MinMaxRect(west - reach, south - reach, east + reach, north + reach);
    }

    // Asks the navmesh for the way from the player to the spot, round the avoided
    // triangles once there are any.
    IEnumerator NavmeshRoute(int generation, GlobalNavigationManager navigation, GraphMask mask,
        StrongBox<Path?> result)
    {
        PlayerController? player = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
        if (player == null)
        {
            yield break;
        }

        Vector3 from = player.transform.position;
        if (_avoided.Count != 0 && _pathUnits?.Invoke(navigation) is { } units)
        {
            PathCalculationUnit unit = units.GetOrCreateObject<PathCalculationUnit>();
            unit.transform.position = from;
            ABPath asked = ABPath.Construct(from, _target);
            // A copy is handed to the path search, so later Avoid calls do not change the set a
            // search already running is using.
            HashSet<uint> avoided = [];
            foreach (uint node in _avoided)
            {
                avoided.Add(node);
            }

            asked.traversalConstraint.traversalProvider = new Avoiding(avoided);
            // The same provider rules both which nodes may be crossed and their costs, so the
            // search sees one set of avoided nodes.
            asked.traversalCosts.traversalProvider = asked.traversalConstraint.traversalProvider;

            // The unit goes back to the game's pool once the path is done.
            unit.seeker.StartPath(asked, done =>
            {
                // The unit is released before the result is set, so it is back in the pool by the
                // time the waiting coroutine resumes.
                units.ReleaseObject(unit);
                result.Value = done;
            }, mask);
        }
        else
        {
            navigation.CalculatePath(mask, from, _target, path => result.Value = path);
        }

        yield return Wait(generation, result);
    }

    /// <summary>Whether the point is near a spot the walk has stalled at before.</summary>
    bool NearStall(Vector3 point)
    {
        foreach (Vector3 stall in _stalls)
        {
            if (TaldatiaWorld.FlatDistance(point, stall) < _stallRadius)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Marks the route ahead as stalled and plans the walk again from where the player is. Caps
    /// at <see cref="_maxRecoveries"/> so a spot with nothing round it settles the walk.
    /// </summary>
    bool Recover(TaldatiaRoute route)
    {
        if (_recoveries >= _maxRecoveries
            || TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Instance is not { } core)
        {
            return false;
        }

        _recoveries++;
        // Marks five spots, at 0.1, 0.2, 0.3, 0.4 and 0.5 ahead of progress. The bound's half step
        // keeps the 0.5 one despite float drift.
        for (float ahead = _shortestAim; ahead <= _lookahead + _shortestAim / 2; ahead += _shortestAim)
        {
            _stalls.Add(route.PointAt(_progress + ahead));
        }

        _replanning = true;
        _generation++;
        _requestedAt = Time.realtimeSinceStartup;
        _requestedFrame = Time.frameCount;
        core.StartCoroutine(Plan(_generation));
        return true;
    }

    IEnumerator GridRoute(int generation, Vector3 from, Vector3 to, StrongBox<Path?> result)
    {
        Path asked = ABPath.Construct(from, to, done => result.Value = done);
        asked.traversalConstraint.graphMask = TaldatiaPlayerGrid.Mask;
        AstarPath.StartPath(asked, false, false);
        yield return Wait(generation, result);
    }

    IEnumerator Wait(int generation, StrongBox<Path?> result)
    {
        while (result.Value == null && !IsStale(generation))
        {
            yield return null;
            _budget.Restart();
        }
    }

    // Drops every corner the grid is open past, from the last corner kept to the one after it.
    IEnumerator Straighten(int generation, List<Vector3> corners, List<Vector3> kept)
    {
        Vector3 from = corners[0];
        kept.Add(from);
        // Keeps a corner only when the grid is not open from the last kept corner to the corner
        // after it. Fewer than two corners yield just the first.
        for (int i = 1; i < corners.Count - 1; i++)
        {
            if (!TaldatiaPlayerGrid.IsOpenAlong(from, corners[i + 1]))
            {
                from = corners[i];
                kept.Add(from);
            }

            if (_budget.IsSpent)
            {
                yield return null;
                _budget.Restart();
                if (IsStale(generation))
                {
                    yield break;
                }
            }
        }

        if (corners.Count > 1)
        {
            kept.Add(corners[^1]);
        }
    }

    IEnumerator FindBlockedLeg(int generation, List<Vector3> corners,
        StrongBox<Vector3?> blocked)
    {
        for (int i = 1; i < corners.Count; i++)
        {
            if (TaldatiaWalkProbe.TryFindBlock(corners[i - 1], corners[i], out Vector3 blocker)
                && (i > 1 || TaldatiaWorld.FlatDistance(blocker, corners[0]) > _startSlack))
            {
                blocked.Value = blocker;
                yield break;
            }

            if (_budget.IsSpent)
            {
                yield return null;
                _budget.Restart();
                if (IsStale(generation))
                {
                    yield break;
                }
            }
        }
    }

    void Walk(TaldatiaRoute route, bool final)
    {
        bool started = _route == null;
        _length += _progress;
        _route = route;
        _progress = 0;
        _best = float.MinValue;
        _final = final;
        _replanning = false;
        _cutShort = false;

        // A leg shorter than the leg-end radius does not reset the stall clock, so a run of tiny
        // legs cannot put off the stuck and leg-wait checks.
        if (started || route.Length >= _legEndRadius)
        {
            _lastProgress = Time.fixedTime;
        }

        _legs++;

        if (started)
        {
            _started = _lastSteer = Time.fixedTime;
            // Once steering starts, this walk no longer counts as waiting, and any walk being
            // steered before it is ended.
            _latest = null;
            _current?.End();
            _current = this;
        }

        _logger.LogDebug($"{Where} Leg {_legs}{(final ? ", the last" : "")}, {route.Length:0.0} units over {route.Points.Count} corners, "
                         + $"ready {(Time.realtimeSinceStartup - _requestedAt) * 1000:0} ms and {Time.frameCount - _requestedFrame} frames after "
                         + $"{(started ? "the click" : "it was asked for")}.");
    }

    float Remaining() => _route is { } route ? route.Length - _progress : 0;

    /// <summary>Where the body is going from where it is, or nothing while the walk is being planned again.</summary>
    Vector2 NextDirection(Vector3 position)
    {
        TaldatiaRoute route = _route!;

        if (_replanning)
        {
            return Vector2.zero;
        }

        // Progress along the route that has already been won is never given back.
        _progress = Mathf.Max(_progress, route.Project(position, _progress, _searchAhead));
        // Near the end means within the lookahead of the leg's end along the route.
        bool nearEnd = route.Length - _progress <= _lookahead;
        Vector3 end = route.Points[^1];
        float gap = TaldatiaWorld.FlatDistance(position, end);
        if (nearEnd && gap < (_final ? _arriveRadius : _legEndRadius))
        {
            if (_final && _cutShort)
            {
                End();
            }
            else if (_final)
            {
                Arrive();
            }
            else if (Time.fixedTime - _lastProgress > _legWait)
            {
                _logger.LogWarning($"{Where} The next leg was not ready in time, so the walk stops"
                                   + $" at ({position.x:0.00}, {position.z:0.00}).");
                End();
            }

            return Vector2.zero;
        }

        Vector3 aim = Aim(route, position);
        // Rises as the body moves along or closes on the end, and must beat the best by 0.02 to
        // count as progress. For example, progress 3.0 with a gap of 1.0 gives 2.0, so the best
        // must have been below 1.98.
        float covered = _progress - gap;
        Vector3 difference;
        if (covered > _best + _progressStep)
        {
            _best = covered;
            _lastProgress = Time.fixedTime;
        }
        else
        {
            // The player has stopped close to the end of the last leg, which is as near
            // as they get, so that is where the walk ends.
            if (Time.fixedTime - _lastProgress > _stuckSeconds && _final && !_cutShort
                && nearEnd && gap < _endTolerance)
            {
                _logger.LogDebug(
                    $"{Where} Stopped {gap:0.00} short of the spot, as near as the player gets.");
                Arrive();
                return Vector2.zero;
            }

            if (Time.fixedTime - _lastProgress > _stuckSeconds)
            {
                float off = TaldatiaWorld.FlatDistance(position, route.PointAt(_progress));
                string why = $"{Where} Blocked at ({position.x:0.00}, {position.z:0.00}), "
                             + $"{_progress:0.0} of {route.Length:0.0} along leg {_legs} and {off:0.00} off it, "
                             + $"aiming {_aimAhead:0.0} ahead. The player {(TaldatiaWalkProbe.Stands(position) ? "stands clear" : "does not stand clear")} "
                             + $"and is {TaldatiaWalkProbe.WhatBlocks(aim)}";
                // Recover starts a new Plan and stops steering until that plan lays a leg.
                if (Recover(route))
                {
                    _logger.LogInfo(why + ", so the walk is planned again from there.");
                    return Vector2.zero;
                }

                _logger.LogWarning(why + ", so the walk stops there.");
                End();
                return Vector2.zero;
            }
        }

        difference = aim - position;
        // Depth is divided by 0.8 before normalising, so movement along z is weighted up. For
        // example, an offset of (0.4, 0.4) steers as (0.4, 0.5) normalised.
        return new Vector2(difference.x, difference.z / _depthMovementScale).normalized;
    }

    /// <summary>
    /// The farthest spot ahead, within <see cref="_lookahead"/>, that the body has a clear way
    /// to, or the nearest spot ahead when there is none.
    /// </summary>
    Vector3 Aim(TaldatiaRoute route, Vector3 position)
    {
        // Tries 0.5, 0.4, 0.3 and 0.2 ahead; the loop stops once ahead is at most 0.15, leaving
        // 0.1 for the fallback.
        for (float ahead = _lookahead; ahead > _shortestAim + _shortestAim / 2; ahead -= _aimStep)
        {
            Vector3 spot = route.PointAt(_progress + ahead);
            if (TaldatiaWalkProbe.IsClear(position, spot, _shortestAim))
            {
                _aimAhead = ahead;
                return spot;
            }
        }

        _aimAhead = _shortestAim;
        return route.PointAt(_progress + _shortestAim);
    }

    void Unfreeze(bool unfrozen)
    {
        if (unfrozen)
        {
            _unfrozen ??= TaldatiaPlayerControl.LetMove();
        }
        else
        {
            _unfrozen?.Dispose();
            _unfrozen = null;
        }
    }

    void Arrive()
    {
        float seconds = Time.fixedTime - _started;
        float length = _length + _progress;
        string speed = seconds > 0 ? $", {length / seconds:0.00} units a second" : "";
        _logger.LogInfo($"{Where} Arrived, {length:0.0} units in {seconds:0.0} seconds over {_legs} legs{speed}.");
        Arrived = true;
        End();
        if (_arrived is not null)
        {
            TaldatiaSafe.Run(_arrived, _logger, "TaldatiaPluginPlayer.WalkTo|" + TaldatiaSafe.Describe(_arrived));
        }
    }

    // A walk already under way carries on to the end of the leg it is on and stops there,
    // rather than standing still.
    void Fail(string why)
    {
        // A walk with no leg yet, not the one being steered, or in the middle of a replan has
        // nothing to finish, so it stops at once.
        if (_route == null || IsDone || _current != this || _replanning)
        {
            Stop(why);
            return;
        }

        // Drops the stays-put ending from the message, since this walk still carries on to the end
        // of its leg.
        _logger.LogInfo(why.Replace(", so they stay put.", ".").Replace(", so the player stays put.", ".")
                        + " The player walks to the end of the leg they are on and stops there.");
        // Makes the current leg the last one; reaching its end then ends the walk without counting
        // as arrived.
        _final = true;
        _cutShort = true;
    }

    void Stop(string why)
    {
        _logger.LogInfo(why);
        End();
    }

    void End()
    {
        if (IsDone)
        {
            return;
        }

        IsDone = true;
        Forget();
        // Ended runs after the walk has let go of the current and latest slots, so a new walk
        // started from it is not cleared.
        Ended?.Invoke();
    }

    void Forget()
    {
        // Lets go of any movement the walk was given while a plugin held the controls.
        Unfreeze(false);
        if (_current == this)
        {
            _current = null;
        }

        if (_latest == this)
        {
            _latest = null;
        }
    }

    /// <summary>Wraps the default traversal rules with a set of nodes the body is not to be routed through.</summary>
    sealed class Avoiding : ITraversalProvider
    {
        readonly HashSet<uint> _nodes;

        public Avoiding(HashSet<uint> nodes)
        {
            _nodes = nodes;
        }

        /// <summary>
        /// A node must pass the default rules and not be in the avoided set.
        /// </summary>
        public bool CanTraverse(ref TraversalConstraint traversalConstraint, GraphNode node) =>
            DefaultITraversalProvider.CanTraverse(ref traversalConstraint, node)
            && !_nodes.Contains(node.NodeIndex);

        /// <summary>
        /// A link is judged only by the node it leads to.
        /// </summary>
        public bool CanTraverse(ref TraversalConstraint traversalConstraint, GraphNode from,
            GraphNode to) => CanTraverse(ref traversalConstraint, to);
    }
}
