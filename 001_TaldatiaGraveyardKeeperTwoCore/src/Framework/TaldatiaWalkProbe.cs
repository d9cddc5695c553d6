using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Whether the player's body actually fits where the navmesh lets the player stand.
///
/// The player's colliders are measured from its rigidbody rather than assumed, and each is asked
/// with Unity's own physics whether it would sink into the obstacles around it.
/// </summary>
internal static class TaldatiaWalkProbe
{
    /// <summary>
    /// How deep a collider may sink into an obstacle before the body counts as not fitting; a depth
    /// equal to it still fits.
    /// </summary>
    internal const float Tolerance = 0.01f;

    /// <summary>How finely a checked line is stepped while it is walked.</summary>
    internal const float SampleStep = 0.05f;

    private const float _touchMargin = 0.1f;
    private const int _maxNamed = 3;
    private const int _pathDepth = 4;
    private const int _maxHits = 16;
    private const int _cellsPerJob = 64;

    private static Rigidbody? _body;
    private static float _reach;
    private static Vector3 _middle;

    // The corner walk's push away from a wall — how far each step goes and how far out to reach —
    // plus the margins kept off a wall and off the screen's edge.
    private const float _pushStep = 0.05f;
    private const float _pushReach = 0.4f;
    private const float _pushMargin = 0.05f;
    private const float _screenMargin = 0.03f;

    /// <summary>The player's colliders that hit obstacles.</summary>
    private static readonly List<Part> _parts = [];
    /// <summary>
    /// Shared by every Part query, so at most 32 nearby colliders are seen per query and queries
    /// must not overlap.
    /// </summary>
    private static readonly Collider[] _nearby = new Collider[32];

    /// <summary>Whether the player's body would fit with its feet at <paramref name="feet"/>.</summary>
    internal static bool Fits(Vector3 feet, int mask, float tolerance)
    {
        // With no measured body nothing can be tested, so every point fits.
        if (!Measure())
        {
            return true;
        }
        foreach (var part in _parts)
        {
            if (part.Penetrates(feet, mask, tolerance))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Switches off every walkable point the body would not fit, and records against
    /// <paramref name="why"/> that it was <paramref name="reason"/>, returning how many were lost.</summary>
    internal static int CloseWhereBodyDoesNotFit(Vector3[] positions, bool[] walkable,
        int start, int count, int mask, float tolerance, byte[] why, byte reason)
    {
        if (!Measure())
        {
            return 0;
        }
        // Only points walkable on entry are tested; the list is built once and reused for every
        // part.
        var tested = new List<int>();
        for (int i = start; i < start + count; i++)
        {
            if (walkable[i])
            {
                tested.Add(i);
            }
        }
        int lost = 0;
        // Caches colliders by instance ID across all parts, so each one is looked up once.
        var colliders = new Dictionary<int, Collider?>();
        foreach (var part in _parts)
        {
            int layers = mask & part.Mask;
            // Skips a part that collides with none of the asked layers, and never builds an empty
            // batch.
            if (layers == 0 || tested.Count == 0) continue;
            // The asked layers only, with triggers ignored, one hit per collider and no back
            // faces.
            var staticParams = new QueryParameters(layers, false, QueryTriggerInteraction.Ignore, false);
            var boxes = new NativeArray<OverlapBoxCommand>(tested.Count, Allocator.TempJob);
            var hits = new NativeArray<ColliderHit>(tested.Count * _maxHits, Allocator.TempJob);
            try
            {
                for (int i = 0; i < tested.Count; i++)
                {
                    // The box is the part's world bounds, axis aligned, so it only gathers
                    // candidates. Sinks does the exact test.
                    boxes[i] = new OverlapBoxCommand(positions[tested[i]] + part.BoundsOffset,
                        part.SearchExtents, Quaternion.identity, staticParams);
                }
                // Runs the whole batch and waits for it, so the hits are ready below. Each point
                // owns _maxHits slots, and colliders beyond that many are not seen.
                OverlapBoxCommand.ScheduleBatch(boxes, hits, _cellsPerJob, _maxHits).Complete();
                for (int t = 0; t < tested.Count; t++)
                {
                    int i = tested[t];
                    // A point closed by an earlier part is skipped, so lost counts each point once
                    // and why keeps the first reason.
                    if (!walkable[i]) continue;
                    for (int h = 0; h < _maxHits; h++)
                    {
                        var hit = hits[t * _maxHits + h];
                        // An instance ID of 0 ends a point's hits.
                        if (hit.instanceID == 0) break;
                        if (!colliders.TryGetValue(hit.instanceID, out var other))
                        {
                            colliders[hit.instanceID] = other = hit.collider;
                        }
                        // A collider destroyed since the query comes back null and is skipped, as
                        // are the player's own colliders.
                        if (other == null || IsPlayer(other) || !part.Sinks(positions[i], other, tolerance))
                        {
                            continue;
                        }
                        walkable[i] = false;
                        why[i] = reason;
                        lost++;
                        break;
                    }
                }
            }
            finally
            {
                // The native arrays are freed even when a query throws.
                boxes.Dispose();
                hits.Dispose();
            }
        }
        return lost;
    }

    /// <summary>
    /// The first point on the straight line between the two, each taken on the ground, where the
    /// body does not stand.
    /// </summary>
    /// <param name="at">The first point where the body does not stand, if there is one.</param>
    internal static bool TryFindBlock(Vector3 from, Vector3 to, out Vector3 at)
    {
        at = default;
        if (!Measure())
        {
            return false;
        }
        int mask = TaldatiaPlayerGrid.ObstacleMask;
        // At least one step, so equal points still test `to`. For example, 0.12 apart gives 3
        // steps, at one third, two thirds and the end. `from` itself is never tested.
        int steps = Mathf.Max(1, Mathf.CeilToInt(TaldatiaWorld.FlatDistance(from, to) / SampleStep));
        for (int i = 1; i <= steps; i++)
        {
            // Each step is dropped to the ground before it is tested.
            var point = TaldatiaPlayerGrid.GroundAt(Vector3.Lerp(from, to, (float)i / steps));
            if (!Stands(point, mask))
            {
                at = point;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the body stands up and fits at every point of the straight line between the two,
    /// stepped <paramref name="step"/> apart.
    /// </summary>
    internal static bool IsClear(Vector3 from, Vector3 to, float step)
    {
        if (!Measure())
        {
            return true;
        }
        int mask = TaldatiaPlayerGrid.ObstacleMask;
        // Steps are not dropped to the ground here; Stands finds the support below each one. With
        // no measured body the line counts as clear.
        int steps = Mathf.Max(1, Mathf.CeilToInt(TaldatiaWorld.FlatDistance(from, to) / step));
        for (int i = 1; i <= steps; i++)
        {
            if (!Stands(Vector3.Lerp(from, to, (float)i / steps), mask))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Whether the body stands up and fits with its feet at <paramref name="feet"/>.
    ///
    /// Standing up is asked of the ground itself (see <see cref="TaldatiaLedge"/>).
    /// </summary>
    internal static bool Stands(Vector3 feet, int mask)
        => TaldatiaLedge.TryFindSupport(feet, out var ground, out bool natural)
            && Fits(ground, mask, Tolerance)
            && TaldatiaLedge.StandsClear(ground, natural);

    /// <summary>
    /// Whether <paramref name="point"/> is in front of the main camera and inside the screen, a
    /// small margin in from its edges. Without a camera every point counts as loaded.
    /// </summary>
    internal static bool IsLoaded(Vector3 point)
    {
        var camera = CameraSystem.Instance != null && CameraSystem.Instance.MainCamera != null
            ? CameraSystem.Instance.MainCamera.Camera : null;
        if (camera == null) return true;
        // z above 0 means in front of the camera. x and y must lie between 0.03 and 0.97 of the
        // viewport.
        var view = camera.WorldToViewportPoint(point);
        return view.z > 0f && view.x >= _screenMargin && view.x <= 1f - _screenMargin && view.y >= _screenMargin && view.y <= 1f - _screenMargin;
    }

    /// <summary>Whether the body stands up and fits with its feet at <paramref name="feet"/>, against
    /// the usual obstacles.</summary>
    internal static bool Stands(Vector3 feet) => Stands(feet, TaldatiaPlayerGrid.ObstacleMask);

    /// <summary>
    /// <paramref name="point"/> moved out sideways from <paramref name="heading"/> to where the body
    /// stands — to the side <paramref name="side"/> names, or to either when it is 0, which then
    /// records the side taken.
    ///
    /// Once a step stands, the step beyond it is preferred when the body stands there too, so the
    /// pushed point is not left right at the edge of what fits.
    /// </summary>
    internal static bool TryPush(Vector3 point, Vector3 heading, ref int side, out Vector3 pushed)
    {
        pushed = point;
        int mask = TaldatiaPlayerGrid.ObstacleMask;
        // Perpendicular to heading on the ground; direction 1 runs along (-heading.z, 0,
        // heading.x). A zero heading gives no direction, so every step tests the point itself.
        var across = new Vector3(-heading.z, 0f, heading.x).normalized;
        // Steps run from 0.05 to 0.4, and the small extra keeps the last step despite rounding in
        // the sum. Each distance is tried on both sides before a farther one, with side 1 first.
        for (float distance = _pushStep; distance <= _pushReach + 0.001f; distance += _pushStep)
        {
            for (int direction = 1; direction >= -1; direction -= 2)
            {
                if (side != 0 && direction != side)
                {
                    continue;
                }
                var step = TaldatiaPlayerGrid.GroundAt(point + across * (direction * distance));
                if (Stands(step, mask))
                {
                    // This point may lie one step beyond _pushReach.
                    var further = TaldatiaPlayerGrid.GroundAt(point + across * (direction * (distance + _pushStep)));
                    pushed = Stands(further, mask) ? further : step;
                    side = direction;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>Why the body does not stand at <paramref name="feet"/> — nothing to stand on, something
    /// it sinks into, or a ledge — described for a log line.</summary>
    internal static string WhyBlocked(Vector3 feet)
    {
        if (!TaldatiaLedge.TryFindSupport(feet, out var ground, out bool natural))
        {
            return "finds nothing to stand on, " + TaldatiaLedge.DescribeSurfaces(feet);
        }
        // Positive when the support is above the navmesh point.
        float below = ground.y - feet.y;
        var standing = $"on {(natural ? "ground" : "a surface that is not ground")} {Mathf.Abs(below):0.00} {(below >= 0f ? "above" : "below")} the navmesh";
        // Checks run in the same order as Stands, so the first failing one is the one reported.
        if (!Fits(ground, TaldatiaPlayerGrid.ObstacleMask, Tolerance))
        {
            return $"{standing} {WhatOverlaps(ground)}";
        }
        return TaldatiaLedge.StandsClear(ground, natural)
            ? $"{standing} fits on a second look"
            : $"{standing} stands at a ledge, {TaldatiaLedge.DescribeMissing(ground)}, {TaldatiaLedge.DescribeSurfaces(feet)}";
    }

    /// <summary>The colliders the body sinks into at <paramref name="feet"/>.</summary>
    internal static string WhatOverlaps(Vector3 feet)
    {
        if (!Measure())
        {
            return "has no shape to test";
        }
        var found = new List<string>();
        foreach (var part in _parts)
        {
            part.Describe(feet, TaldatiaPlayerGrid.ObstacleMask, found);
        }
        // Names at most _maxNamed colliders.
        return found.Count > 0
            ? "sinks into " + string.Join("; ", found.Take(_maxNamed))
            : "sinks into nothing on a second look";
    }

    /// <summary>What is touching the body where the player currently stands, and how far the next
    /// corner is above or below it.</summary>
    internal static string WhatBlocks(Vector3 corner)
    {
        var player = MainGame.PlayerController;
        if (player == null || !Measure())
        {
            return "no player body found";
        }
        var middle = player.transform.position + _middle;
        var named = new List<string>();
        // Every layer is searched, in a sphere around the body's centre that reaches _touchMargin
        // past its widest side.
        foreach (var collider in Physics.OverlapSphere(middle, _reach + _touchMargin, ~0,
            QueryTriggerInteraction.Ignore))
        {
            if (IsPlayer(collider))
            {
                continue;
            }
            named.Add(Describe(collider));
            if (named.Count == _maxNamed)
            {
                break;
            }
        }
        float rise = corner.y - player.transform.position.y;
        return $"{(named.Count > 0 ? "touching " + string.Join("; ", named) : "touching nothing")}, next corner ({corner.x:0.00}, {corner.z:0.00}) is {Mathf.Abs(rise):0.00} {(rise >= 0f ? "above" : "below")}";
    }

    /// <summary>
    /// The body's colliders that hit obstacles, and the centre and sideways reach of their combined
    /// bounds. Read from the live rigidbody rather than assumed, and read again when the rigidbody
    /// changes. `false` before the player exists.
    /// </summary>
    private static bool Measure()
    {
        // Outside the game, or before the player exists, nothing is measured.
        var player = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
        if (player == null)
        {
            return false;
        }
        var rigidbody = player.PhysicalBody.Rb;
        // Measured once per rigidbody, so colliders changed on the same rigidbody are not picked
        // up. A destroyed rigidbody compares equal to null and is measured again.
        if (rigidbody == _body && _body != null)
        {
            return _parts.Count > 0;
        }
        _body = rigidbody;
        _parts.Clear();
        var feet = player.transform.position;
        Bounds? total = null;
        var lines = new List<string>();
        foreach (var collider in rigidbody.GetComponentsInChildren<Collider>())
        {
            // Triggers, disabled colliders and colliders moving with another rigidbody are not
            // part of the body.
            if (collider.isTrigger || !collider.enabled || collider.attachedRigidbody != rigidbody)
            {
                continue;
            }
            var bounds = collider.bounds;
            int mask = CollidesWith(collider.gameObject.layer);
            bool obstacles = (mask & TaldatiaPlayerGrid.ObstacleMask) != 0;
            lines.Add($"{collider.GetType().Name} '{collider.name}' on {LayerMask.LayerToName(collider.gameObject.layer)}, {bounds.size.x:0.00} by {bounds.size.z:0.00}, {(obstacles ? "hits" : "passes through")} obstacles");
            // Colliders that pass through obstacles are logged but never tested.
            if (!obstacles)
            {
                continue;
            }
            _parts.Add(new Part(collider, feet, mask));
            if (total.HasValue)
            {
                // Bounds is a struct and Value returns a copy, so the merge happens on a local
                // that is stored back.
                var merged = total.Value;
                merged.Encapsulate(bounds);
                total = merged;
            }
            else
            {
                total = bounds;
            }
        }
        // When no collider hits obstacles, _middle and _reach keep their last values and Measure
        // returns false.
        if (total.HasValue)
        {
            var bounds = total.Value;
            _middle = bounds.center - feet;
            _reach = Mathf.Max(bounds.extents.x, bounds.extents.z);
        }
        TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogDebug($"TaldatiaPluginPlayer.WalkTo|The player's body is {string.Join("; ", lines)}.");
        return _parts.Count > 0;
    }

    private static bool IsPlayer(Collider collider) => _body != null && collider.attachedRigidbody == _body;

    /// <summary>The layers <paramref name="layer"/> is set to collide with.</summary>
    private static int CollidesWith(int layer)
    {
        // Read from the physics layer collision matrix, across all 32 layers.
        int mask = 0;
        for (int other = 0; other < 32; other++)
        {
            if (!Physics.GetIgnoreLayerCollision(layer, other))
            {
                mask |= 1 << other;
            }
        }
        return mask;
    }

    /// <summary>A collider's hierarchy and layer and whether it is a trigger, for a log line.</summary>
    private static string Describe(Collider collider)
    {
        var names = new List<string>();
        // At most the nearest four levels, root-most first once reversed.
        for (var parent = collider.transform; parent != null && names.Count < _pathDepth; parent = parent.parent)
        {
            names.Add(parent.name);
        }
        names.Reverse();
        string layer = LayerMask.LayerToName(collider.gameObject.layer);
        return "'" + string.Join("/", names) + "' (" + layer + (collider.isTrigger ? ", trigger" : "") + ")";
    }

    /// <summary>One of the player's colliders, with its offsets from the player's feet and the
    /// layers it collides with.</summary>
    private readonly struct Part
    {
        private readonly Collider _collider;

        /// Where the collider's own transform sits, measured from the player's feet.
        private readonly Vector3 _offset;

        public Part(Collider collider, Vector3 feet, int mask)
        {
            var bounds = collider.bounds;
            _collider = collider;
            // Offsets are fixed at the feet where the body was measured, while the rotation is
            // read live at each query.
            _offset = collider.transform.position - feet;
            BoundsOffset = bounds.center - feet;
            SearchExtents = bounds.extents;
            Mask = mask;
        }

        /// Where to cast to find what the part could meet, measured from wherever the body stands.
        public Vector3 BoundsOffset { get; }
        public Vector3 SearchExtents { get; }
        public int Mask { get; }

        /// Whether the part would sink into <paramref name="other"/> by more than <paramref name="tolerance"/>.
        public bool Sinks(Vector3 feet, Collider other, float tolerance)
            => Physics.ComputePenetration(_collider, feet + _offset, _collider.transform.rotation, other,
                other.transform.position, other.transform.rotation, out _, out float depth)
               && depth > tolerance;

        /// The colliders the part would sink into, named.
        public void Describe(Vector3 feet, int mask, List<string> found)
        {
            int layers = mask & Mask;
            Vector3 position = feet + _offset;
            var rotation = _collider.transform.rotation;
            int near = Physics.OverlapBoxNonAlloc(feet + BoundsOffset, SearchExtents, _nearby, Quaternion.identity, layers,
                QueryTriggerInteraction.Ignore);
            for (int i = 0; i < near; i++)
            {
                var other = _nearby[i];
                // Lists any overlap, even one within the tolerance Fits allows, so this may name
                // colliders that Fits ignored.
                if (IsPlayer(other) || !Physics.ComputePenetration(_collider, position, rotation, other,
                        other.transform.position, other.transform.rotation, out _, out float depth))
                {
                    continue;
                }
                found.Add($"{TaldatiaWalkProbe.Describe(other)} {depth:0.00} deep");
            }
        }

        /// Whether the part would sink into anything by more than <paramref name="tolerance"/> at
        /// <paramref name="feet"/>.
        public bool Penetrates(Vector3 feet, int mask, float tolerance)
        {
            int layers = mask & Mask;
            if (layers == 0)
            {
                return false;
            }
            Vector3 position = feet + _offset;
            var rotation = _collider.transform.rotation;
            int near = Physics.OverlapBoxNonAlloc(feet + BoundsOffset, SearchExtents, _nearby, Quaternion.identity, layers,
                QueryTriggerInteraction.Ignore);
            for (int i = 0; i < near; i++)
            {
                var other = _nearby[i];
                if (IsPlayer(other) || !Physics.ComputePenetration(_collider, position, rotation, other,
                        other.transform.position, other.transform.rotation, out _, out float depth))
                {
                    continue;
                }
                // The first collider sunk into deeper than tolerance settles it.
                if (depth > tolerance)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
