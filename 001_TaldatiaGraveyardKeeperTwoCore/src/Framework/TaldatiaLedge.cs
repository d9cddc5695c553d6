namespace Taldatia.GraveyardKeeperTwo.Core.Framework {
    using System.Collections.Generic;
    using System.Linq;
    using HarmonyLib;
    using UnityEngine;
    using Unity.Collections;
    using Unity.Jobs;
    /// <summary>
    /// Works out where the player can stand, using the ledge distances of the player's invisible
    /// walls, and closes path cells that hang over a drop.
    /// </summary>
    internal static class TaldatiaLedge {
        private static readonly AccessTools.FieldRef<PlayerPhysicalBody, PlayerInvisibleWalls> _walls =
            TaldatiaReflection.TryField<PlayerPhysicalBody, PlayerInvisibleWalls>("invisibleWalls");
        private static readonly AccessTools.FieldRef<PlayerInvisibleWalls, float> _sideX =
            TaldatiaReflection.TryField<PlayerInvisibleWalls, float>("edgeCheckDistanceX");
        private static readonly AccessTools.FieldRef<PlayerInvisibleWalls, float> _ahead =
            TaldatiaReflection.TryField<PlayerInvisibleWalls, float>("edgeCheckDistanceZPlus");
        private static readonly AccessTools.FieldRef<PlayerInvisibleWalls, float> _behind =
            TaldatiaReflection.TryField<PlayerInvisibleWalls, float>("edgeCheckDistanceZMinus");
        private static readonly AccessTools.FieldRef<PlayerInvisibleWalls, float> _cornerX =
            TaldatiaReflection.TryField<PlayerInvisibleWalls, float>("edgeCheckDistanceDiagonalX");
        private static readonly AccessTools.FieldRef<PlayerInvisibleWalls, float> _cornerAhead =
            TaldatiaReflection.TryField<PlayerInvisibleWalls, float>("edgeCheckDistanceDiagonalZPlus");
        private static readonly AccessTools.FieldRef<PlayerInvisibleWalls, float> _cornerBehind =
            TaldatiaReflection.TryField<PlayerInvisibleWalls, float>("edgeCheckDistanceDiagonalZMinus");
        private static readonly AccessTools.FieldRef<PlayerInvisibleWalls, float> _rayLength =
            TaldatiaReflection.TryField<PlayerInvisibleWalls, float>("edgeRaycastLength");
        private static readonly AccessTools.FieldRef<PlayerInvisibleWalls, float> _rayLift =
            TaldatiaReflection.TryField<PlayerInvisibleWalls, float>("raycastYOffset");
        private const float _searchAbove = 1.5f;   // how far above a candidate ground surface to start looking for the support
        private const float _searchBelow = 1.5f;   // how far below the surface to keep looking
        private const int _cellsPerJob = 64;
        private const int _maxGroundHits = 4;
        private static readonly List<Vector3> _probes = new List<Vector3>();
        private static readonly RaycastHit[] _groundHits = new RaycastHit[_maxGroundHits];
        private static int _supportMask;           // lazily built layer mask
        private static int GroundMask => LayerMask.GetMask("Ground", "Step");
        // Every layer the player collides with, minus what is not solid here: the player's own
        // collider, the invisible walls, drop volumes.
        private static int SupportMask {
            get {
                // Zero means the mask is not built yet, so a mask that comes out zero is rebuilt
                // on every call.
                if (_supportMask != 0) return _supportMask;
                int player = LayerMask.NameToLayer("Player");
                int solid = 0;
                for (int layer = 0; layer < 32; layer++) {
                    // With no Player layer, no layer is taken from the collision matrix, which
                    // leaves only the ground layers.
                    if (player < 0 || Physics.GetIgnoreLayerCollision(player, layer)) continue;
                    solid |= 1 << layer;
                }
                solid &= ~LayerMask.GetMask("Obstacle", "Water", "Player", "PlayerInvisibleWalls", "PlayerDrop", "Ignore Raycast");
                // Ground and Step are added after the removals, so they stay even if the matrix
                // ignores them.
                _supportMask = solid | GroundMask;   // ground is there regardless of the layer matrix
                return _supportMask;
            }
        }
        // The surface a point stands on is the one nearest to it in height, found by a downward
        // ray that starts above it. The player's own collider is skipped.
        internal static bool TryFindSupport(Vector3 near, out Vector3 feet, out bool onGround) {
            feet = near;
            onGround = false;
            Vector3 from = near + Vector3.up * _searchAbove;
            // Only up to four hits are looked at, so further surfaces in the span are not seen.
            int count = Physics.RaycastNonAlloc(from, Vector3.down, _groundHits, _searchAbove + _searchBelow, SupportMask, QueryTriggerInteraction.Ignore);
            float nearest = float.MaxValue;
            for (int i = 0; i < count; i++) {
                RaycastHit hit = _groundHits[i];
                float difference = Mathf.Abs(hit.point.y - near.y);
                // The hit nearest the point in height wins, not the first one along the ray. A
                // point slightly under a floor therefore still stands on that floor.
                if (difference >= nearest) continue;
                if (IsPlayer(hit.collider)) continue;
                nearest = difference;
                feet = hit.point;
                onGround = IsGround(hit.collider);
            }
            // This is false when nothing but the player was hit, and feet then stays at the given
            // point.
            return nearest < float.MaxValue;
        }
        // A surface other than ground counts as clear; ground must have ground around it.
        internal static bool StandsClear(Vector3 feet, bool onGround) {
            return !onGround || HasGroundAround(feet);
        }
        // Every surface above and below the point, nearest to the ray's start first, for the situation log.
        internal static string DescribeSurfaces(Vector3 near) {
            // This uses all layers, unlike SupportMask, so the log also shows surfaces the support
            // search leaves out.
            RaycastHit[] hits = Physics.RaycastAll(near + Vector3.up * _searchAbove, Vector3.down, _searchAbove + _searchBelow, Physics.AllLayers, QueryTriggerInteraction.Ignore);
            List<string> surfaces = new List<string>();
            // RaycastAll returns hits in no set order, hence the sort.
            foreach (RaycastHit hit in hits.OrderBy(h => h.distance)) {
                if (IsPlayer(hit.collider)) continue;
                float rise = hit.point.y - near.y;
                surfaces.Add($"'{hit.collider.name}' on {LayerMask.LayerToName(hit.collider.gameObject.layer)} {Mathf.Abs(rise):0.00} {(rise >= 0f ? "above" : "below")}");
            }
            return surfaces.Count > 0 ? "surfaces " + string.Join(", ", surfaces) : "no surface within reach";
        }
        // The one place that says which surfaces the game counts as walkable ground: the
        // Ground and Step layers.
        private static bool IsGround(Collider collider) {
            return collider != null && (GroundMask & (1 << collider.gameObject.layer)) != 0;
        }
        private static bool IsPlayer(Collider collider) {
            return collider != null && TaldatiaGame.IsInGame && MainGame.PlayerController is PlayerController player
                && collider.attachedRigidbody == player.PhysicalBody.Rb;
        }

        // A point only counts as standing when every ledge ray around it finds ground.
        internal static bool HasGroundAround(Vector3 ground) {
            return MissingRays(ground) == 0;
        }

        // The same test as HasGroundAround, but it names the probes that find nothing, for
        // the situation log. Names nothing when every ray finds ground.
        internal static string DescribeMissing(Vector3 ground) {
            if (!Measure()) return "no ledge rays to test";
            List<string> missing = new List<string>();
            // Rays start this small lift above the ground point so that ground at the same height
            // is still hit. With the fallbacks, 0.05 up and 0.6 long, they reach 0.55 below it.
            Vector3 top = ground + Vector3.up * _lift;
            for (int i = 0; i < _probes.Count; i++) {
                if (Physics.Raycast(top + _probes[i], Vector3.down, _length, GroundMask, QueryTriggerInteraction.Ignore)) continue;
                missing.Add($"({_probes[i].x:0.00}, {_probes[i].z:0.00})");
            }
            return missing.Count > 0 ? "the ledge rays at " + string.Join(", ", missing) + " find no ground" : "every ledge ray finds ground";
        }
        private static int MissingRays(Vector3 ground) {
            // Without the player's invisible walls nothing is measured, so no ray is reported
            // missing and HasGroundAround holds for every point.
            if (!Measure()) return 0;
            int missing = 0;
            Vector3 top = ground + Vector3.up * _lift;
            foreach (Vector3 probe in _probes)
                if (!Physics.Raycast(top + probe, Vector3.down, _length, GroundMask, QueryTriggerInteraction.Ignore)) missing++;
            return missing;
        }
        // Cells whose foot would hang over a drop are taken out of the graph before the path
        // is searched. The support under each open cell is found first, in one batch of rays;
        // a cell with no support is closed. A cell standing on ground is then closed when any
        // of its ledge rays, from the lifted support point, finds no ground.
        internal static int CloseOffLedges(Vector3[] positions, bool[] open, int start, int count, byte[] why, byte reason) {
            // Without the walls no cell is closed.
            if (!Measure()) return 0;
            List<int> in_chunk = new List<int>();
            // Only cells still open in start to start+count-1 are tested. The list maps each batch
            // slot back to its index in the arrays.
            for (int i = start; i < start + count; i++) {
                if (open[i]) in_chunk.Add(i);
            }
            if (in_chunk.Count == 0) return 0;
            QueryParameters ground_only = new QueryParameters(GroundMask, false, QueryTriggerInteraction.Ignore, false);
            QueryParameters any_solid = new QueryParameters(SupportMask, false, QueryTriggerInteraction.Ignore, false);
            int closed = 0;
            NativeArray<RaycastCommand> supports = new NativeArray<RaycastCommand>(in_chunk.Count, Allocator.TempJob);
            // Each cell has four hit slots, so cell i's hits sit at i*4 through i*4+3.
            NativeArray<RaycastHit> support_hits = new NativeArray<RaycastHit>(in_chunk.Count * _maxGroundHits, Allocator.TempJob);
            int ray_count = _probes.Count;
            NativeArray<RaycastCommand> commands = new NativeArray<RaycastCommand>(in_chunk.Count * ray_count, Allocator.TempJob);
            NativeArray<RaycastHit> results = new NativeArray<RaycastHit>(in_chunk.Count * ray_count, Allocator.TempJob);
            bool[] found = new bool[in_chunk.Count];
            bool[] standing = new bool[in_chunk.Count];
            try {
                for (int i = 0; i < in_chunk.Count; i++) {
                    supports[i] = new RaycastCommand(positions[in_chunk[i]] + Vector3.up * _searchAbove, Vector3.down, any_solid, _searchAbove + _searchBelow);
                }
                // The batch must finish before its hits are read.
                RaycastCommand.ScheduleBatch(supports, support_hits, _cellsPerJob, _maxGroundHits).Complete();
                for (int i = 0; i < in_chunk.Count; i++) {
                    float level = positions[in_chunk[i]].y;
                    float nearest = float.MaxValue;
                    for (int h = 0; h < _maxGroundHits; h++) {
                        RaycastHit hit = support_hits[i * _maxGroundHits + h];
                        // Each command owns four hit slots, and unused slots hold an invalid hit,
                        // so the first invalid one ends that cell's hits.
                        if (!hit.colliderEntityId.IsValid()) break;
                        if (Mathf.Abs(hit.point.y - level) >= nearest) continue;
                        if (IsPlayer(hit.collider)) continue;
                        nearest = Mathf.Abs(hit.point.y - level);
                        // The caller's position is moved onto the chosen support height. It keeps
                        // that height even when the cell is closed below.
                        positions[in_chunk[i]].y = hit.point.y;
                        found[i] = true;
                        standing[i] = IsGround(hit.collider);
                    }
                    // With no support the cell is closed whatever these rays hit, since all_found
                    // starts from found. The commands are still filled so that every slot in the
                    // batch holds a ray. With the 1.5 search height this start is 150 units up.
                    Vector3 top = found[i] ? positions[in_chunk[i]] + Vector3.up * _lift : positions[in_chunk[i]] + Vector3.up * _searchAbove * 100f;
                    for (int r = 0; r < ray_count; r++)
                        commands[i * ray_count + r] = new RaycastCommand(top + _probes[r], Vector3.down, ground_only, _length);
                }
                // One hit per ledge ray is enough, since only whether ground was hit matters.
                RaycastCommand.ScheduleBatch(commands, results, _cellsPerJob, 1).Complete();
                for (int i = 0; i < in_chunk.Count; i++) {
                    bool all_found = found[i];
                    // Ledge rays only count for a cell that stands on ground; any other support
                    // leaves it open, as in StandsClear. A cell with no support skips this loop
                    // and is closed.
                    for (int r = 0; all_found && standing[i] && r < ray_count; r++)
                        all_found = results[i * ray_count + r].colliderEntityId.IsValid();
                    if (all_found) continue;
                    open[in_chunk[i]] = false;
                    why[in_chunk[i]] = reason;
                    closed++;
                }
                return closed;
            } finally {
                supports.Dispose();
                support_hits.Dispose();
                commands.Dispose();
                results.Dispose();
            }
        }
        // The distances are the player's own invisible-wall settings, read once the walls
        // exist and again whenever the walls change.
        private static PlayerInvisibleWalls _measured;
        private static float _length;
        private static float _lift;
        private static bool Measure() {
            PlayerController player = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
            PlayerInvisibleWalls walls = player != null && _walls != null ? _walls(player.PhysicalBody) : null;
            if (walls == null) return false;
            // Values are cached per walls object, and a change to the fields of the same object is
            // not read again.
            if (walls == _measured) return true;
            _measured = walls;
            // The fallbacks are used only when a field was not found by name.
            _length = Read(_rayLength, walls, 0.6f);
            _lift = Read(_rayLift, walls, 0.05f);
            float side_x = Read(_sideX, walls, 0.25f);
            float forward = Read(_ahead, walls, 0.4f);
            float backward = Read(_behind, walls, 0.1f);
            float corner_x = Read(_cornerX, walls, 0.25f);
            float corner_forward = Read(_cornerAhead, walls, 0.4f);
            float corner_backward = Read(_cornerBehind, walls, 0.1f);
            _probes.Clear();
            // Offsets are in world X and Z and do not turn with the player. With the fallbacks
            // they are (±0.25, 0), (0, 0.4), (0, -0.1), and the corners (±0.25, 0.4) and (±0.25,
            // -0.1).
            _probes.Add(new Vector3(side_x, 0, 0));
            _probes.Add(new Vector3(-side_x, 0, 0));
            _probes.Add(new Vector3(0, 0, forward));
            _probes.Add(new Vector3(0, 0, -backward));
            _probes.Add(new Vector3(corner_x, 0, corner_forward));
            _probes.Add(new Vector3(-corner_x, 0, corner_forward));
            _probes.Add(new Vector3(corner_x, 0, -corner_backward));
            _probes.Add(new Vector3(-corner_x, 0, -corner_backward));
            return true;
        }
        private static float Read(AccessTools.FieldRef<PlayerInvisibleWalls, float> field, PlayerInvisibleWalls walls, float fallback) {
            return field == null ? fallback : field(walls);
        }
    }
}
