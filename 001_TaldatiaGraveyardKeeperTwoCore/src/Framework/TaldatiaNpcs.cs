using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using Cysharp.Threading.Tasks;
using HarmonyLib;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// NPC groups, visitors, claimed points and the road between two of them.
    /// </summary>
    public static class TaldatiaNpcs
    {
        /// <summary>marks a body we spawned, so only those are ever taken back out of the world.</summary>
        internal const string SpawnTag = "taldatia_spawned_npc";

        /// <summary>the game resource that keeps the life simulator's hands off a body.</summary>
        internal const string LifeSimulatorHold = "npc_life_sim_disabled_flag";

        /// <summary>how close one has to be to count as standing on a point.</summary>
        internal const float TakenDistance = 1f;

        internal static TaldatiaPointClaims<WgoData> Claims => _claims;

        /// <summary>what <paramref name="groupId"/> has registered, sorted by id.</summary>
        /// <param name="prefix">only points whose id starts with it.</param>
        public static IReadOnlyList<string> GroupPoints(string groupId, string prefix = null)
        {
            if (!TaldatiaGame.IsInGame) return Array.Empty<string>();
            var configuration = MainGame.Instance.GameSave.npcLifeSimulatorData.GetGroupById(groupId)?.Configuration;
            // Ids are compared ordinally, so the prefix match and the order are case-sensitive and
            // do not depend on culture; duplicates in the group's list come out once.
            return configuration?.AllPonts?.Where(id => prefix == null || id.StartsWith(prefix, StringComparison.Ordinal))
                .Distinct().OrderBy(id => id, StringComparer.Ordinal).ToList() ?? new List<string>();
        }

        /// <summary>the kinds of the group's members, sorted, leaving out those we spawned.</summary>
        public static IReadOnlyList<string> GroupMemberIds(string groupId)
        {
            if (!TaldatiaGame.IsInGame) return Array.Empty<string>();
            var group = MainGame.Instance.GameSave.npcLifeSimulatorData.GetGroupById(groupId);
            if (group == null) return Array.Empty<string>();

            // A member whose data is gone is dropped rather than failing the whole list.
            return [.. group.Wgos.Select(uid => MainGame.WorldData.GetWgoData(uid))
                .Where(data => data != null && data.CustomTag != SpawnTag)
                .Select(data => data.MovableObjectId)
                .OrderBy(id => id, StringComparer.Ordinal)];
        }

        /// <summary>which way a point says he is to face once he has stopped.</summary>
        public static Direction? FacingAt(string pointId)
        {
            return TaldatiaWorld.Point(pointId)?.Direction;
        }

        /// <summary>whether nobody holds, takes or stands on the point.</summary>
        public static bool IsFree(string pointId)
        {
            // Out of a game every point counts as not free.
            return TaldatiaGame.IsInGame && WhyBlocked(pointId) == null;
        }

        /// <summary>the reputation resource of <paramref name="npcId"/>, or null when he has none.</summary>
        public static string ReputationOf(string npcId)
        {
            var reputation = TaldatiaBalance.Loaded?.GetDataOrNull<WGODef>(npcId)?.repResName;
            // An empty resource name is reported as null, so callers only have to test for null.
            return string.IsNullOrEmpty(reputation) ? null : reputation;
        }

        /// <summary>the game's own object of <paramref name="definitionId"/>, never one we spawned.</summary>
        internal static WgoData FindData(string definitionId)
        {
            if (!TaldatiaGame.IsInGame || definitionId == null) return null;
            // Spawned bodies share kinds with the game's own, so the tag check keeps a lookup from
            // landing on one of ours.
            return MainGame.WorldData.GetWgoDataList(definitionId)
                .FirstOrDefault(data => data != null && data.CustomTag != SpawnTag);
        }

        /// <summary>everything in the world that can move.</summary>
        internal static IEnumerable<WgoData> Walkers()
        {
            if (!TaldatiaGame.IsInGame) return Array.Empty<WgoData>();
            return MainGame.WorldData.Cache.wgoDataByUidCache.Values.Where(data => data.MovementComponent != null);
        }

        /// <summary>the point of the walking graph nearest to <paramref name="position"/>.</summary>
        internal static GDPointData NearestPoint(Vector3 position)
        {
            if (!TaldatiaGame.IsInGame) return null;
            var pathfinding = TaldatiaWorld.Pathfinding;
            var graph = pathfinding?.data.FindGraphOfType(typeof(GDPointGraph));
            if (graph == null) return null;
            // The nearest node may belong to another graph type; the cast then gives null and so
            // does the result.
            var node = graph.GetNearest(position).node as GDPointNode;
            return node?.GdPointData;
        }

        /// <summary>the point ids of the way from <paramref name="from"/> to <paramref name="toPointId"/>, or null when there is none.</summary>
        internal static List<string> Route(Vector3 from, string toPointId, out float length)
        {
            return RoutePoints(from, toPointId, out length)?.Select(point => point.Id).ToList();
        }

        /// <summary>the points of the way from <paramref name="from"/> to <paramref name="toPointId"/>, or null when there is none.</summary>
        internal static List<GDPointData> RoutePoints(Vector3 from, string toPointId, out float length)
        {
            length = 0f;
            var start = NearestPoint(from);
            // The target is not looked up when there is no start, since no route could come of it.
            var target = start == null ? null : TaldatiaWorld.Point(toPointId);
            if (target == null) return null;

            // A target that is disabled or has no node is replaced by the nearest graph point to
            // its position.
            var end = IsOnGraph(target) ? target : NearestPoint(target.Position);
            if (end == null) return null;

            // The incoming links are rebuilt on every call, so a route always sees points enabled
            // or disabled since the last one.
            var comingIn = ComingIn(MainGame.WorldData.gdPointsData);
            return TaldatiaGraphSearch.Route<GDPointData>(start, end, point => Links(point, comingIn),
                (a, b) => TaldatiaWorld.FlatDistance(a.Position, b.Position), out length);
        }

        internal static bool IsFree(string pointId, WgoData npc = null)
        {
            return WhyBlocked(pointId, npc) == null;
        }

        /// <summary>why <paramref name="npc"/> cannot stand on the point, or null when he can.</summary>
        internal static string WhyBlocked(string pointId, WgoData npc = null)
        {
            var point = TaldatiaWorld.Point(pointId);
            var scheduled = point == null ? null : SchedulePoint(pointId);
            // A point that is not in the world passes no position, so nobody can be standing on
            // it; a point that is not a schedule point counts as enabled.
            return _claims.WhyBlocked(pointId, npc, point != null, scheduled == null || scheduled.Enabled,
                IsTakenInGame(scheduled, npc), point == null ? null : WhoIsStandingOn(point.Position, npc));
        }

        internal static bool IsTakenInGame(string pointId, WgoData npc)
        {
            return IsTakenInGame(SchedulePoint(pointId), npc);
        }

        /// <summary>the player or a visible walker other than <paramref name="npc"/> standing on <paramref name="position"/>; null when nobody does.</summary>
        internal static string WhoIsStandingOn(Vector3 position, WgoData npc = null)
        {
            if (!TaldatiaGame.IsInGame) return null;
            // The player is checked first and blocks a point even when he is the only one there.
            if (TaldatiaWorld.FlatDistance(TaldatiaPlayer.Position, position) < TakenDistance) return "the player";
            // Only the flat distance counts, so a walker on a floor above or below still blocks.
            // Hidden walkers and the asking NPC himself never do.
            var taken = Walkers().FirstOrDefault(data => (npc == null || data.UniqueId != npc.UniqueId)
                && !data.IsHidden && TaldatiaWorld.FlatDistance(data.Position, position) < TakenDistance);

            return taken != null ? $"{taken.MovableObjectId} at ({taken.Position.x:0.0}, {taken.Position.z:0.0})" : null;
        }

        /// <summary>whether one of his animators overrides a clip named for the trigger's <c>_enter</c>/<c>_exit</c> prefix.</summary>
        /// <remarks>Null when he has no view, or when an animator's controller is not loaded yet.</remarks>
        internal static bool? HasClipFor(WgoData npc, string trigger)
        {
            Wgo view = TaldatiaWorld.ViewOf(npc);
            if (view == null) return null;

            // A trigger "sit_enter" and one named "sit_exit" both look for clips starting with
            // "sit"; any other trigger is used whole.
            var prefix = trigger.EndsWith("_enter", StringComparison.Ordinal) ? trigger[..^"_enter".Length]
                : trigger.EndsWith("_exit", StringComparison.Ordinal) ? trigger[..^"_exit".Length] : trigger;
            var pairs = new List<KeyValuePair<AnimationClip, AnimationClip>>();
            // answered notes that at least one controller was read; loading notes an animator whose
            // controller is still waiting on an addressable load.
            var answered = false; var loading = false;
            foreach (var animator in view.GetComponentsInChildren<Animator>(true))
            {
                var controller = animator.runtimeAnimatorController;
                // An animator without a controller and without an AssetReferenceAnimator is simply
                // skipped and does not make the answer unknown.
                if (controller == null) { loading |= animator.GetComponent<AssetReferenceAnimator>() != null; continue; }
                answered = true;
                if (controller is AnimatorOverrideController overriding)
                {
                    pairs.Clear();
                    overriding.GetOverrides(pairs);
                    if (pairs.Any(pair => pair.Value != null && pair.Key != null && pair.Key.name.StartsWith(prefix, StringComparison.Ordinal))) return true;
                }
            }

            // A match anywhere wins at once; otherwise false is only given when every controller
            // that could load has loaded.
            return !loading && answered ? false : null;
        }

        /// <summary>whether the group has at least as many members, visitors left out, as enabled points.</summary>
        /// <remarks>A group that is not there, or has no points, is full.</remarks>
        internal static bool IsGroupFull(string groupId)
        {
            var simulator = MainGame.Instance.GameSave.npcLifeSimulatorData;
            var group = simulator.GetGroupById(groupId);
            var points = group?.Configuration?.AllPonts;
            if (points == null) return true;

            // A point listed twice counts once, and a point the simulator does not know counts as
            // disabled.
            var enabled = points.Distinct().Count(id => simulator.GetPointById(id)?.Enabled ?? false);
            var taken = group.Wgos.Count(uid =>
            {
                var data = MainGame.WorldData.GetWgoData(uid);
                // A member whose data is gone still counts as taking a place, so a stale uid can
                // only make the group look fuller.
                return data == null || !IsVisitor(data);
            });

            // With no enabled points, even an empty group is full.
            return taken >= enabled;
        }

        /// <summary>takes a spawned body out of the world, schedule first.</summary>
        internal static void RemoveSpawned(WgoData data)
        {
            var simulator = MainGame.Instance.GameSave.npcLifeSimulatorData;
            // The action and animation data go before the body, so the simulator is never left
            // pointing at a removed uid.
            simulator.TryRemoveActionData(data.UniqueId);
            simulator.TryRemoveAnimationData(data.UniqueId);
            MainGame.WorldData.RemoveWgoDataFromGameScene(data, true);
        }

        /// <summary>rolls a new activity for him when another member of his group is at a point.</summary>
        internal static void JoinGroupDay(WgoData npc)
        {
            var group = MainGame.Instance.GameSave.npcLifeSimulatorData.GetGroupByWGOId(npc.UniqueId);
            if (group == null) return;
            // Only another member standing at a point counts; he himself, or a member whose data
            // is gone, does not.
            if (group.Wgos.Any(uid => uid != npc.UniqueId && !string.IsNullOrEmpty(MainGame.WorldData.GetWgoData(uid)?.occupiedPointOfInterest)))
                MainGame.Instance.npcLifeSimulator.RollActivityForWgo(npc.UniqueId, group, 0);
        }

        /// <summary>warms the idle-parts pool for the kinds we are about to spawn.</summary>
        /// <remarks>Asynchronous; a cancellation is not reported.</remarks>
        internal static void Preload(IEnumerable<string> npcIds, int copies, ManualLogSource logger)
        {
            if (!TaldatiaGame.IsInGame || copies < 1) return;
            var counts = new Dictionary<string, int>();
            foreach (var id in npcIds)
            {
                WGODef def = GameBalance.Me.GetDataOrNull<WGODef>(id);
                // Kinds resolving to the same addressable key share one entry, which asks for
                // copies, not their sum.
                if (def != null) counts[WgoPartPool.GetAddressableKey(def.ResolveAssetId(id))] = copies;
            }
            // Nothing waits on the preload; it finishes, or fails into the warning, some frames
            // later.
            LazyBearTechnology.LazySingleton<WgoPartPool>.Instance.EnsureIdleCountsAsync(counts)
                .Forget(exception =>
                {
                    // Leaving the game is not something to report.
                    if (exception is not OperationCanceledException)
                        logger.LogWarning($"Could not preload {counts.Count} kind(s) of people. {exception.Message}");
                });
        }

        internal static void TrackSpawned(TaldatiaNpc npc) => _spawned.Add(npc);

        internal static void ForgetSpawned(TaldatiaNpc npc) => _spawned.Remove(npc);

        /// <summary>takes everyone we put out of the world out of it before the game writes it down.</summary>
        /// <remarks>Each one gives up his claim first; disposing the result puts back everyone not disposed meanwhile.</remarks>
        internal static IDisposable RemoveSpawnedForSave()
        {
            var removed = new List<SavedSpawn>();
            // The list is copied, since removing a body may forget it from _spawned while the loop
            // runs. One failure is contained by TaldatiaSafe and does not stop the rest.
            foreach (var npc in _spawned.ToList()) if (!npc.IsGone) TaldatiaSafe.Run(() =>
            {
                var data = npc.Data;
                // The snapshot is taken before the claim is released and the body removed, or the
                // claim and the body's state would already be gone.
                removed.Add(new SavedSpawn(npc, data, _claims.PointOf(data), data.GetGameRes(LifeSimulatorHold) > 0));
                _claims.Release(data);
                RemoveSpawned(data);
            }, $"TaldatiaNpcs.RemoveSpawnedForSave|{npc.Id}");

            return new TaldatiaUndo(() =>
            {
                // A body disposed while the game was saving is not brought back.
                foreach (var saved in removed) if (!saved.Npc.IsDisposed)
                    TaldatiaSafe.Run(() => PutBack(saved), $"TaldatiaNpcs.RemoveSpawnedForSave|{saved.Kind}");
            });
        }

        /// <summary>lifts every claim we hold before the game writes, and puts it back after.</summary>
        /// <remarks>A claim is only put back while the same body still holds it.</remarks>
        internal static IDisposable ReleaseClaimsForSave()
        {
            // Copied, so the holders seen now are what the undo compares against later.
            var held = _claims.Held.ToList();
            foreach (var claim in held)
                TaldatiaSafe.Run(() => SchedulePoint(claim.Key)?.Deoccupy(), $"TaldatiaNpcs.ReleaseClaimsForSave|{claim.Key}");

            return new TaldatiaUndo(() =>
            {
                foreach (var claim in held)
                    if (_claims.HolderOf(claim.Key) == claim.Value)
                        TaldatiaSafe.Run(() => SchedulePoint(claim.Key)?.Occupy(claim.Value.UniqueId),
                            $"TaldatiaNpcs.ReleaseClaimsForSave|{claim.Key}");
            });
        }

        internal static void Tick()
        {
            TaldatiaSafe.Run(TaldatiaNpcTalk.Tick, "TaldatiaNpcs|TaldatiaNpcTalk");
            TaldatiaSafe.Run(TaldatiaGameMoves.Tick, "TaldatiaNpcs|TaldatiaGameMoves");
            TaldatiaSafe.Run(TaldatiaNpcCollision.Tick, "TaldatiaNpcs|TaldatiaNpcCollision");
            if (_nextUpdate.Count == 0) return;
            // A copy is run and the list cleared first, so actions queued by these actions run
            // next update, not in this loop.
            var pending = _nextUpdate.ToList();
            _nextUpdate.Clear();
            foreach (var action in pending) TaldatiaSafe.Run(action, $"TaldatiaNpcs|{TaldatiaSafe.Describe(action)}");
        }

        internal static void OnGameStarted()
        {
            // Claims from an earlier game are dropped, so none leak across loads.
            _claims = NewClaims();
            TaldatiaBaseGamePlaces.Reset();
            TaldatiaGameMoves.Reset();
            // A body we spawned that was left in the save is taken out again.
            foreach (var stray in TaldatiaWorld.Objects(data => data.CustomTag == SpawnTag).ToList())
                RemoveSpawned(stray);
        }

        internal static void OnLeftGame()
        {
            _nextUpdate.Clear();
            _claims = NewClaims();
            TaldatiaNpc.ForgetWalkers();
            TaldatiaBaseGamePlaces.Reset();
            TaldatiaGameMoves.Reset();
            TaldatiaNpcTalk.Reset();
            TaldatiaWalkPause.Reset();
            TaldatiaNpcCollision.Reset();
        }

        internal static void OnNextUpdate(Action action) => _nextUpdate.Add(action);

        /// <summary>gives up every point the save holds for him but the one we claimed for him.</summary>
        /// <returns>how many there were.</returns>
        internal static int ReleaseLeftoverClaims(WgoData npc)
        {
            var left = 0;
            var own = _claims.PointOf(npc);
            foreach (var point in MainGame.Instance.GameSave.npcLifeSimulatorData.AllPoints)
                if (point.Id != own && point.IsOccupied && _occupiedBy(point) == npc.UniqueId)
                {
                    point.Deoccupy();
                    left++;
                }
            return left;
        }

        private static TaldatiaPointClaims<WgoData> _claims = NewClaims();

        /// <summary>
        /// Field access by name; it breaks if the game renames occupiedBy.
        /// </summary>
        private static readonly AccessTools.FieldRef<NPCPointOfInterestData, SGuid> _occupiedBy =
            AccessTools.FieldRefAccess<NPCPointOfInterestData, SGuid>("occupiedBy");

        // Copied before it runs, so an action queued meanwhile waits for the next update.
        private static readonly List<Action> _nextUpdate = new List<Action>();

        private static readonly List<TaldatiaNpc> _spawned = new List<TaldatiaNpc>();

        /// <summary>what a spawned body was when it was taken out for a save.</summary>
        private sealed class SavedSpawn
        {
            internal SavedSpawn(TaldatiaNpc npc, WgoData data, string claim, bool held)
            {
                Npc = npc;
                Id = data.UniqueId;
                Kind = data.MovableObjectId;
                Position = data.Position;
                Direction = data.MovableDirection;
                World = data.WorldId;
                Claim = claim;
                Held = held;
                // Null movement counts as not walking.
                Walking = data.MovementComponent is { IsMoving: true };
                LifeSpot = string.IsNullOrEmpty(data.occupiedPointOfInterest) ? null : data.occupiedPointOfInterest;
                // Only the first action recorded for him is kept.
                var action = MainGame.Instance.GameSave.npcLifeSimulatorData.ActionsData
                    .FirstOrDefault(a => a.WgoId == data.UniqueId);
                if (action != null)
                    LifeAction = (action.ActionType, action.RemainingTimeToAction);
            }
            internal TaldatiaNpc Npc { get; }
            internal SGuid Id { get; }
            internal string Kind { get; }
            internal Vector3 Position { get; }
            internal Vector2 Direction { get; }
            internal string World { get; }
            internal string Claim { get; }
            internal bool Held { get; }
            internal bool Walking { get; }
            internal string LifeSpot { get; }
            internal (NPCLifeSimulatorActionType ActionType, float RemainingTimeToAction)? LifeAction { get; }
        }

        /// <summary>put a spawned body back exactly as it left.</summary>
        private static void PutBack(SavedSpawn saved)
        {
            // The body comes back as a new object with a new uid; if it cannot be added, the one
            // taken out stays gone.
            if (!MainGame.WorldData.AddWgoData(saved.Kind, saved.Position, saved.World, SpawnTag, out var data, false) || data == null) return;

            data.MovableDirection = saved.Direction;
            // A held body stays held; any other carries on the life it had.
            if (saved.Held) data.SetGameRes(LifeSimulatorHold, 1);
            else CarryOnLife(data, saved);

            // Anything keyed by the old uid is told of the new one before the claim and the
            // wrapper move to it.
            TaldatiaNpcCommand.Moved(saved.Id, data.UniqueId);
            // The claim goes back on the new body, as the old one no longer exists.
            if (saved.Claim != null) _claims.Claim(saved.Claim, data, false);
            saved.Npc.Rebind(data);
        }

        private static void CarryOnLife(WgoData data, SavedSpawn saved)
        {
            var simulator = MainGame.Instance.GameSave.npcLifeSimulatorData;
            if (saved.LifeSpot != null)
            {
                // A spot that is gone or taken meanwhile sends him back to his group's day.
                var point = simulator.GetPointById(saved.LifeSpot);
                if (point == null || point.IsOccupied) { JoinGroupDay(data); return; }
                data.occupiedPointOfInterest = saved.LifeSpot;
                point.Occupy(data.UniqueId);
            }

            if (saved.LifeAction is { } action)
                simulator.AddActionData(new NPCLifeSimulatorActionData(data.UniqueId, action.RemainingTimeToAction, action.ActionType));
            else if (saved.Walking)
                simulator.AddActionData(new NPCLifeSimulatorActionData(data.UniqueId, 0, saved.LifeSpot != null ? NPCLifeSimulatorActionType.LifeAction : NPCLifeSimulatorActionType.Walk));

            // Standing at his spot, he is told he has reached it.
            if (saved.LifeSpot != null && !saved.Walking && saved.LifeAction?.ActionType != NPCLifeSimulatorActionType.LifeAction)
                MainGame.Instance.npcLifeSimulator.OnWgoReachedPointOfInterest(data);
        }

        private static TaldatiaPointClaims<WgoData> NewClaims()
        {
            return new TaldatiaPointClaims<WgoData>(
                (point, owner) => SchedulePoint(point)?.Occupy(owner.UniqueId),
                point => SchedulePoint(point)?.Deoccupy());
        }

        // Null for a point that is no schedule point, and out of a game.
        private static NPCPointOfInterestData SchedulePoint(string point)
        {
            if (MainGame.Instance == null) return null;
            return MainGame.Instance.GameSave?.npcLifeSimulatorData?.GetPointById(point);
        }

        private static bool IsTakenInGame(NPCPointOfInterestData scheduled, WgoData npc)
        {
            // A point he holds himself does not count as taken for him; with no npc, any holder
            // does.
            return scheduled is { IsOccupied: true }
                && (npc == null || _occupiedBy(scheduled) != npc.UniqueId);
        }

        private static bool IsVisitor(WgoData data)
        {
            // A spawned body only counts as a visitor while the life simulator is kept off it.
            return data.CustomTag == SpawnTag && data.GetGameRes(LifeSimulatorHold) > 0;
        }

        /// <summary>a point on the walking graph: enabled, and with a node.</summary>
        private static bool IsOnGraph(GDPointData point)
        {
            return point.Enabled && point.Node != null;
        }

        private static IEnumerable<GDPointData> Links(GDPointData point, Dictionary<GDPointData, List<GDPointData>> comingIn)
        {
            // Forward links are followed whenever both ends are on the graph.
            foreach (var next in point.NextPointData)
                if (IsOnGraph(next)) yield return next;

            // A link is also walked backwards, but only where IsRoad allows it.
            if (comingIn.TryGetValue(point, out var preceding))
                foreach (var before in preceding)
                    if (IsRoad(before, point)) yield return before;
        }

        /// <summary>an edge that may be walked back along: neither end a transit point, no transition out, and both in one scene.</summary>
        private static bool IsRoad(GDPointData from, GDPointData to)
        {
            // Transit points and scene changes are one-way, so going back along them could leave a
            // route in the wrong scene.
            return !from.IsTransitPoint && !to.IsTransitPoint
                && string.IsNullOrEmpty(from.GameSceneDataIdToTransit)
                && from.GameSceneDataId == to.GameSceneDataId;
        }

        private static Dictionary<GDPointData, List<GDPointData>> ComingIn(GdPointsData points)
        {
            var result = new Dictionary<GDPointData, List<GDPointData>>();
            foreach (var point in points.Points)
            {
                if (!IsOnGraph(point)) continue;
                foreach (var next in point.NextPointData)
                {
                    if (!IsOnGraph(next)) continue;
                    if (!result.TryGetValue(next, out var preceding))
                        result[next] = preceding = new List<GDPointData>();
                    preceding.Add(point);
                }
            }
            return result;
        }
    }
}
