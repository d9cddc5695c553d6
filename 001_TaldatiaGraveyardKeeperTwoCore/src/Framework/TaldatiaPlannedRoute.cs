using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Pathfinding;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The walk a story graph has planned: instead of the cheapest way to a character's destination inside the graph they are standing in, exactly the way the graph wrote.
/// <br />
/// 
/// The route is handed to the game as a finished path, as if its own
/// pathfinding had just answered with it, and only to the one movement
/// component it was given for.
/// </summary>
internal static class TaldatiaPlannedRoute
{
    private static readonly AccessTools.FieldRef<MovementComponent, ABPath> _wholePath =
        TaldatiaReflection.TryField<MovementComponent, ABPath>("wholePath");
    private static readonly AccessTools.FieldRef<MovementComponent, bool> _useVectorPath =
        TaldatiaReflection.TryField<MovementComponent, bool>("useVectorPathAsSource");
    private static readonly Action<MovementComponent, Path> _onPathCalculated = TaldatiaReflection.TryDelegate<
        Action<MovementComponent, Path>
    >(
        () => AccessTools.Method(typeof(MovementComponent), "OnPathCalculated",
            new[] { typeof(Path) }),
        "MovementComponent.OnPathCalculated"
    );
    private static readonly Action<Path, PathCompleteState> _setCompleteState =
        TaldatiaReflection.TryDelegate<Action<Path, PathCompleteState>>(
            () => AccessTools.PropertySetter(typeof(Path), "CompleteState"),
            "Path.CompleteState setter"
        );

    /// <summary>
    /// Everything is looked up by name; if any member is missing, routes are never handed over and
    /// the game paths as usual.
    /// </summary>
    private static readonly bool _isAvailable =
        TaldatiaWalkState.Status is not null &&
        _wholePath is not null &&
        _useVectorPath is not null &&
        _onPathCalculated is not null &&
        _setCompleteState is not null &&
        AccessTools.Method(typeof(MovementComponent), "FindPathGDGraph", null, null) is not null &&
        AccessTools.Method(typeof(MovementComponent), "FindPathRecastGraph", null, null) is not null;

    private static MovementComponent _movement;
    private static List<GDPointData> _route;
    private static List<Vector3> _corners;
    private static bool _used;

    internal static bool IsAvailable => _isAvailable;

    /// <summary>
    /// Runs <paramref name="start" /> with <paramref name="route" /> waiting for <paramref name="movement" />'s
    /// pathfinding to take; <paramref name="used" /> says whether it was taken. The route is forgotten once
    /// <paramref name="start" /> returns, taken or not.
    /// </summary>
    internal static T Walk<T>(MovementComponent movement, List<GDPointData> route, Func<T> start, out bool used)
    {
        // Only one route waits at a time; a nested Walk replaces it until the inner call forgets
        // its own.
        _movement = movement;
        _route = route;
        _used = false;
        try
        {
            T result = start();
            used = _used;
            return result;
        }
        finally
        {
            // Forgets only if still waiting for this component, so a nested call for another keeps
            // its route.
            Forget(movement);
        }
    }

    /// <summary>
    /// As <see cref="Walk{T}" />, for a walk straight through <paramref name="corners" />.
    /// </summary>
    internal static T WalkCorners<T>(MovementComponent movement, IReadOnlyList<Vector3> corners, Func<T> start,
        out bool used)
    {
        _movement = movement;
        // Copied, so later changes to the caller's list do not reach the walk.
        _corners = corners.ToList();
        _used = false;
        try
        {
            T result = start();
            used = _used;
            return result;
        }
        finally
        {
            Forget(movement);
        }
    }

    /// <summary>
    /// Forgets the waiting route, if it was waiting for <paramref name="movement" />: a call nested inside this
    /// one for another component keeps its own.
    /// </summary>
    internal static void Forget(MovementComponent movement)
    {
        if (_movement != movement)
        {
            return;
        }

        _movement = null;
        _route = null;
        _corners = null;
    }

    /// <summary>
    /// Hands the waiting corners to <paramref name="movement" /> as a walk straight through them; false when
    /// none are waiting for it.
    /// </summary>
    internal static bool TryUseCorners(MovementComponent movement)
    {
        if (_movement != movement || _corners is not { Count: > 0 } route || !_isAvailable)
        {
            return false;
        }

        // Forgotten before use so the route is taken at most once, even if what follows fails.
        Forget(movement);

        // Set before the path is handed over, because the game's own callback expects a walk in
        // progress.
        TaldatiaWalkState.Status(movement) = MovementComponent.Status.Walking;
        _useVectorPath(movement) = true;
        ref ABPath whole = ref _wholePath(movement);
        // Reset to an empty whole path, so no earlier path is carried into the new walk.
        whole = new ABPath { path = new List<GraphNode>(), vectorPath = new List<Vector3>() };
        var path = new ABPath { path = new List<GraphNode>(), vectorPath = route };
        // Marked complete, or the game would treat the handed path as still being calculated or
        // failed.
        _setCompleteState(path, PathCompleteState.Complete);
        // Set before the callback, so used is true even if the callback throws.
        _used = true;
        _onPathCalculated(movement, path);
        return true;
    }

    /// <summary>
    /// Hands the waiting route to <paramref name="movement" /> as a walk along its points' nodes; false when
    /// none is waiting for it, or a point has no node.
    /// </summary>
    internal static bool TryUse(MovementComponent movement)
    {
        if (_movement != movement || _route is not { Count: > 0 } route || !_isAvailable)
        {
            return false;
        }

        Forget(movement);

        // A point without a node cannot be handed as a graph path; the game's own pathfinding
        // takes over.
        if (route.Any(point => point.Node is null))
        {
            return false;
        }

        var used = route.ToList();

        if (StartsThroughItsTransit(route))
        {
            // The transit point is listed twice, so the walk starts at it before going on to the
            // next point.
            used.Insert(0, route[0]);
        }

        TaldatiaWalkState.Status(movement) = MovementComponent.Status.Walking;
        // False here: this walk follows the nodes, while corners walk the vector path only.
        _useVectorPath(movement) = false;
        ref ABPath whole = ref _wholePath(movement);
        whole = new ABPath { path = new List<GraphNode>(), vectorPath = new List<Vector3>() };
        var path = new ABPath
        {
            path = used.Select<GDPointData, GraphNode>(point => point.Node).ToList(),
            vectorPath = used.Select(point => (Vector3)point.Node.position).ToList(),
        };
        _setCompleteState(path, PathCompleteState.Complete);
        _used = true;
        _onPathCalculated(movement, path);
        return true;
    }

    /// <summary>
    /// Whether a route starts at a transit point that leads straight on to its second point.
    /// </summary>
    private static bool StartsThroughItsTransit(List<GDPointData> route)
    {
        // A transit counts either by its flag or by naming a scene to move to.
        return route.Count > 1 &&
               (route[0].IsTransitPoint || !string.IsNullOrEmpty(route[0].GameSceneDataIdToTransit)) &&
               route[0].TransitToGdPointId == route[1].Id;
    }
}
