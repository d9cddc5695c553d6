using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>The world of the loaded save: its map points, objects, graves, weather and zones. Only meaningful while in game.</summary>
    public static class TaldatiaWorld
    {
        private const string _graveyard = "graveyard";

        /// <summary>The map point with that id, the world's or an object's own, or null.</summary>
        public static GDPointData Point(string pointId) =>
            pointId == null ? null : AllPoints().FirstOrDefault(point => point.Id == pointId);

        /// <summary>Every map point marked with <paramref name="tag"/>.</summary>
        public static IEnumerable<GDPointData> PointsWithTag(string tag) => AllPoints().Where(point => point.Tags.Contains(tag));

        /// <summary>The distance between two spots on the ground, height left out.</summary>
        public static float FlatDistance(Vector3 a, Vector3 b) => Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));

        /// <summary>Every object in the world that matches.</summary>
        public static IEnumerable<WgoData> Objects(Func<WgoData, bool> match) => TaldatiaGame.IsInGame
            ? MainGame.WorldData.gameSceneDataList.SelectMany(scene => scene.wgoDataList).Where(data => data != null && match(data)).ToList()
            : Enumerable.Empty<WgoData>();

        /// <summary>Every object in the world made from the definition <paramref name="objectId"/>.</summary>
        public static IReadOnlyList<WgoData> FindAll(string objectId) =>
            TaldatiaGame.IsInGame ? MainGame.WorldData.GetWgoDataList(objectId) : new List<WgoData>();

        /// <summary>The graves that hold a body.</summary>
        public static IEnumerable<WgoData> GravesWithBodies() => Objects(data => data.id.StartsWith("grave", StringComparison.Ordinal)
            && data.inventory?.Data.Inventory.Any(item => item.id.StartsWith("body", StringComparison.Ordinal)) == true);

        /// <summary>The extensions attached to <paramref name="station"/>.</summary>
        public static IEnumerable<WgoData> Extensions(WgoData station) =>
            station.AttachedWorkbenchExtensions.Select(uid => MainGame.WorldData.GetWgoData(uid)).Where(data => data != null).ToList();

        /// <summary>The id of the craft <paramref name="station"/> is making, or null.</summary>
        public static string RunningCraft(WgoData station) => station.CurrentCraft?.CraftId;

        public static string Weather => TaldatiaGame.IsInGame ? MainGame.Instance.GameSave.environmentData.weather : "";

        public static bool IsRaining => Weather.Contains("Rain") || Weather.Contains("Storm");

        /// <summary>How grateful the town is, which the player holds as town gratitude.</summary>
        public static int TownGratitude => TaldatiaGame.IsInGame
            ? MainGame.PlayerData.Inventory.Data.Inventory.Where(item => item.id == TaldatiaGameIds.Items.TownGratitude).Sum(item => item.Count)
            : 0;

        /// <summary>The ground (x, z) the graveyard's zone covers.</summary>
        public static Rect GraveyardBounds => AllZones().Where(zone => zone.id == _graveyard).Select(Bounds).FirstOrDefault();

        /// <summary>The zones whose ground holds <paramref name="pos"/>.</summary>
        public static IEnumerable<string> ZonesAt(Vector3 pos) =>
            AllZones().Where(zone => Bounds(zone).Contains(new Vector2(pos.x, pos.z))).Select(zone => zone.id).ToList();

        /// <summary>The walkable spot of the navmesh nearest <paramref name="near"/>, within <paramref name="radius"/>.</summary>
        public static bool TryFindWalkable(Vector3 near, float radius, out Vector3 spot)
        {
            spot = near;
            if (!TryGetNavGraph(null, out NavGraph graph)) return false;
            var walkable = NearestNodeConstraint.Walkable;
            walkable.maxDistance = radius;
            NNInfo nearest = graph.GetNearest(near, walkable);
            if (nearest.node == null) return false;
            spot = nearest.position;
            return true;
        }

        /// <summary>The pathfinding of the loaded scene.</summary>
        internal static AstarPath Pathfinding => TaldatiaGame.IsInGame ? AstarPath.active : null;

        /// <summary>The navmesh of the scene <paramref name="sceneId"/>; null is the player's.</summary>
        internal static bool TryGetNavGraph(string sceneId, out NavGraph graph)
        {
            graph = sceneId == null || sceneId == TaldatiaPlayer.SceneId
                ? Pathfinding?.data.graphs.OfType<NavmeshBase>().FirstOrDefault()
                : null;
            return graph != null;
        }

        /// <summary>The view showing <paramref name="data"/>, while there is one.</summary>
        internal static Wgo ViewOf(WgoData data) => Resources.FindObjectsOfTypeAll<Wgo>().FirstOrDefault(view => view.Data == data);

        private static IEnumerable<GDPointData> AllPoints() => TaldatiaGame.IsInGame
            ? MainGame.WorldData.gdPointsData.Points.Concat(Objects(_ => true).SelectMany(data => data.gdPointsData))
            : Enumerable.Empty<GDPointData>();

        private static IEnumerable<WorldZoneData> AllZones() => TaldatiaGame.IsInGame
            ? MainGame.WorldData.gameSceneDataList.SelectMany(scene => scene.worldZones)
            : Enumerable.Empty<WorldZoneData>();

        /// <summary>The ground the zone's objects stand on, from the first to the last.</summary>
        private static Rect Bounds(WorldZoneData zone)
        {
            var spots = zone.wgoDataList.Select(uid => MainGame.WorldData.GetWgoData(uid)).Where(data => data != null)
                .Select(data => new Vector2(data.Position.x, data.Position.z)).ToList();
            if (spots.Count == 0) return default;
            return Rect.MinMaxRect(spots.Min(p => p.x), spots.Min(p => p.y), spots.Max(p => p.x), spots.Max(p => p.y));
        }
    }
}
