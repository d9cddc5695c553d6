using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Pathfinding;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
	/// <summary>
	/// Keeps the nav graph in step with placed world objects: each object (except movables) that stands on the navmesh has the area
	/// around it rebuilt, with temporary stand-ins for colliders the graph scan cannot use as they are (unreadable meshes, mirrored
	/// colliders), and the area of an object that leaves is rebuilt once its colliders are gone.
	/// </summary>
	internal static class TaldatiaNavmeshBake
	{
		const float _sampleStep = 0.05f;
		const float _margin = 0.2f;
		const float _coveredHeight = 0.2f;
		const float _flatMatch = 0.05f;
		const float _flatHeight = 0.1f;
		const float _walkUnderHeight = 1f;
		const int _updatesPerFrame = 8;
		const int _mergeTiles = 3;
		const double _checkMilliseconds = 2;

		static readonly int _floorLayers = LayerMask.GetMask("Ground", "Step");
		static readonly int _solidLayers = LayerMask.GetMask("Default", "Interactable", "Obstacle");
		static readonly int _bakedLayers = LayerMask.GetMask("Ground", "Step", "Obstacle");
		static readonly int _obstacleLayer = LayerMask.NameToLayer("Obstacle");

		static readonly Action<AstarPath, GraphUpdateObject> _updateGraphs = TaldatiaReflection.TryDelegate<Action<AstarPath, GraphUpdateObject>>(() =>
			AccessTools.Method(typeof(AstarPath), "UpdateGraphs", new[] { typeof(GraphUpdateObject) }), "AstarPath.UpdateGraphs");
		static readonly Action<AstarPath> _flushGraphUpdates = TaldatiaReflection.TryDelegate<Action<AstarPath>>(() =>
			AccessTools.Method(typeof(AstarPath), "FlushGraphUpdates"), "AstarPath.FlushGraphUpdates");

		static GameObject _root;
		static readonly Dictionary<SGuid, Bounds> _baked = new Dictionary<SGuid, Bounds>();
		static readonly Dictionary<SGuid, Wgo> _waiting = new Dictionary<SGuid, Wgo>();
		static readonly List<(Bounds area, int frame)> _cleared = new List<(Bounds, int)>();

		/// <summary>
		/// Refreshes the stand-in of a placed object. The hull is read once the view is active, at most a few rebuilds per frame.
		/// </summary>
		internal static void Refresh(Wgo view)
		{
			var data = view ? view.Data : null;
			if (data == null) return;
			if (IsWorldObject(data))
			{
				// Start the runner before parking the object, so the queue gets processed.
				_ = Root;
				_waiting[data.UniqueId] = view;
				return;
			}
			_waiting.Remove(data.UniqueId);
			if (_baked.Remove(data.UniqueId, out var area)) _cleared.Add((area, Time.frameCount));
		}

		/// <summary>
		/// Removes the stand-in of an object leaving the world.
		/// </summary>
		internal static void Remove(WgoData data)
		{
			_waiting.Remove(data.UniqueId);
			if (_baked.Remove(data.UniqueId, out var area)) _cleared.Add((area, Time.frameCount));
		}

		internal static void OnLeftGame()
		{
			_baked.Clear();
			_waiting.Clear();
			_cleared.Clear();
		}

		/// <summary>
		/// The hidden object that hosts the runner and the stand-ins, kept across scene loads.
		/// </summary>
		static Transform Root
		{
			get
			{
				if (_root == null)
				{
					_root = new GameObject("TaldatiaNavmeshBake") { hideFlags = HideFlags.HideAndDontSave };
					_root.AddComponent<Runner>();
					UnityEngine.Object.DontDestroyOnLoad(_root);
				}
				return _root.transform;
			}
		}

		/// <summary>
		/// Bakes a few waiting objects per frame within a time budget, and rebuilds the areas of objects removed at least a frame ago.
		/// </summary>
		static void Tick()
		{
			if (_waiting.Count == 0 && _cleared.Count == 0) return;
			var bounds = new List<Bounds>();
			var sources = new List<Wgo>();
			if (_waiting.Count > 0 && TaldatiaWorld.TryGetNavGraph(null, out var graph))
			{
				var budget = new TaldatiaFrameBudget(_checkMilliseconds);
				// A copy is iterated because entries are removed from the dictionary inside the
				// loop.
				foreach (var pair in _waiting.ToList())
				{
					// Both caps end the pass; what is left stays queued for later frames.
					if (bounds.Count >= _updatesPerFrame) break;
					if (budget.IsSpent) break;
					var view = pair.Value;
					if (!view || view.Data == null)
					{
						_waiting.Remove(pair.Key);
						continue;
					}
					// An inactive object stays queued until it is active.
					if (!view.gameObject.activeInHierarchy) continue;
					_waiting.Remove(pair.Key);
					// An object that stopped being a world object while queued is dropped without
					// touching its earlier bake.
					if (!IsWorldObject(view.Data)) continue;
					var wasBaked = _baked.TryGetValue(pair.Key, out var previous);
					Bounds measured;
					if (BakeArea(view) is { } area) measured = area;
					else
					{
						// An object without colliders needs no stand-in; one baked before has its old area rebuilt.
						if (!wasBaked || !_baked.Remove(pair.Key)) continue;
						bounds.Add(previous);
						continue;
					}
					// The same area again, or no stand-in in it and nothing baked there before, is not worth a rebuild.
					if (wasBaked && previous == measured) continue;
					if (!wasBaked && !NeedsBake(view, graph)) continue;
					// An object that moved gets its old area rebuilt too.
					var cleared = measured;
					if (wasBaked) cleared.Encapsulate(previous);
					_baked[pair.Key] = measured;
					bounds.Add(cleared);
					sources.Add(view);
				}
			}
			// A removed object's colliders are gone a frame later.
			for (var i = _cleared.Count - 1; i >= 0; i--)
			{
				if (bounds.Count >= _updatesPerFrame) break;
				// A removal queued in frame N is rebuilt from frame N + 2 on, so the destroyed
				// colliders are surely out of the physics scene before the scan.
				if (Time.frameCount <= _cleared[i].frame + 1) continue;
				bounds.Add(_cleared[i].area);
				_cleared.RemoveAt(i);
			}
			if (bounds.Count > 0) Rebuild(bounds, sources);
		}

		/// <summary>
		/// Whether the data is a placed, non-movable world object held by the world, without navmesh cuts of its own.
		/// </summary>
		static bool IsWorldObject(WgoData data)
		{
			var def = data.Definition;
			if (!TaldatiaGame.IsInGame || def == null || def.isMovable) return false;
			// Only the data the world itself holds for the id is taken.
			if (data is ZombieWgoData) return false;
			// Only the data instance the world holds for the id passes, so a stale copy under the
			// same id is ignored.
			if (MainGame.WorldData.GetWgoData(data.UniqueId) != data) return false;
			return !GraphCustomNavMeshCutUnit.HasBakedCustomNavMeshCuts(data);
		}

		/// <summary>
		/// The bounds of the object's floor and solid colliders together, or null if it has none.
		/// </summary>
		static Bounds? BakeArea(Wgo view)
		{
			Bounds? area = null;
			foreach (var collider in Floors(view).Concat(Solids(view)))
			{
				var bounds = collider.bounds;
				if (area is { } grown) { grown.Encapsulate(bounds); area = grown; }
				else area = bounds;
			}
			return area;
		}

		/// <summary>
		/// Whether the object needs a bake: a solid collider standing on the navmesh, or a floor whose top is neither on the navmesh nor above it.
		/// </summary>
		static bool NeedsBake(Wgo view, NavGraph graph)
		{
			// A piece standing on nav ground is walked around.
			foreach (var collider in Solids(view))
				if (StandsOnNavmesh(graph, collider.bounds)) return true;
			// A floor is sampled at the top of its centre.
			foreach (var floor in Floors(view))
			{
				var bounds = floor.bounds;
				var sample = new Vector3(bounds.center.x, bounds.max.y, bounds.center.z);
				// The floor's top at its centre can lie below the bounds top, so a ray against
				// that floor alone finds the real surface when it can.
				if (Physics.Raycast(sample + Vector3.up, Vector3.down, out var hit, bounds.size.y + 2, 1 << floor.gameObject.layer) && hit.collider == floor)
					sample = hit.point;
				if (!Covered(graph, sample) && !OverNavmesh(graph, sample)) return true;
			}
			return false;
		}

		/// <summary>
		/// Whether the bottom of the bounds sits on walkable navmesh, at most a walk-under height above it.
		/// </summary>
		static bool StandsOnNavmesh(NavGraph graph, Bounds bounds)
		{
			var sample = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
			var constraint = NearestNodeConstraint.Walkable;
			constraint.distanceMetric = DistanceMetric.ClosestAsSeenFromAboveSoft();
			// Squared distance 1 limits the search to one unit from the bottom centre.
			constraint.maxDistanceSqr = 1;
			var nearest = graph.GetNearest(sample, constraint);
			if (nearest.node == null || TaldatiaWorld.FlatDistance(sample, nearest.position) > _flatMatch) return false;
			// The object's lowest collider can start above its ground.
			return bounds.min.y - nearest.position.y <= _walkUnderHeight && bounds.max.y >= nearest.position.y;
		}

		/// <summary>
		/// Whether a point lies on walkable navmesh.
		/// </summary>
		static bool Covered(NavGraph graph, Vector3 point)
		{
			var constraint = NearestNodeConstraint.Walkable;
			constraint.distanceMetric = DistanceMetric.ClosestAsSeenFromAboveSoft();
			constraint.maxDistanceSqr = 1;
			var nearest = graph.GetNearest(point, constraint);
			return nearest.node != null && TaldatiaWorld.FlatDistance(point, nearest.position) <= _flatMatch
				&& Mathf.Abs(point.y - nearest.position.y) <= _coveredHeight;
		}

		/// <summary>
		/// Whether walkable navmesh lies right below a point.
		/// </summary>
		static bool OverNavmesh(NavGraph graph, Vector3 point)
		{
			var constraint = NearestNodeConstraint.Walkable;
			constraint.distanceMetric = DistanceMetric.ClosestAsSeenFromAbove();
			// Only nodes almost straight below the point count, 0.05 in the flat plane.
			constraint.maxDistanceSqr = _flatMatch * _flatMatch;
			var nearest = graph.GetNearest(point, constraint);
			// A node at the same height as the point is on it, not below it, and does not count.
			return nearest.node != null && nearest.position.y < point.y;
		}

		/// <summary>
		/// Updates the nav graph over the given areas with temporary collider stand-ins.
		/// The stand-ins go on the layers the graphs are built out of, replaced colliders are disabled only meanwhile, and everything is 
		/// undone once the graphs have been updated.
		/// </summary>
		static void Rebuild(List<Bounds> requested, List<Wgo> sources)
		{
			var target = TaldatiaWorld.Pathfinding;
			if (target == null || _updateGraphs == null || !TaldatiaWorld.TryGetNavGraph(null, out var graph)) return;
			// A rebuild touches the whole region it covers, and areas a body or two apart would each pay for it.
			var tileSize = graph is RecastGraph recast ? recast.cellSize * Mathf.Max(recast.tileSizeX, recast.tileSizeZ) + _margin : 0;
			var areas = Merged(requested, tileSize);
			// Transforms moved this frame must reach the physics scene before OverlapBox and the
			// graph scan read it.
			Physics.SyncTransforms();
			var stand = new List<GameObject>();
			var patched = new List<Collider>();
			var collected = new HashSet<Collider>();
			try
			{
				foreach (var original in areas)
				{
					var area = original;
					// The search reaches two tiles past the area because the graph update redoes
					// whole tiles, and colliders in those tiles count too.
					area.Expand(new Vector3(tileSize * 2 + _margin * 2, _margin * 2, tileSize * 2 + _margin * 2));
					// A mesh collider whose mesh is not readable is replaced by a stand-in sampled from it.
					foreach (var collider in Physics.OverlapBox(area.center, area.extents, Quaternion.identity, _bakedLayers, QueryTriggerInteraction.Ignore))
					{
						if (collider is MeshCollider mesh && mesh.sharedMesh is { isReadable: false })
						{
							if (SampledStandIn(mesh, area) is { } sampled) stand.Add(sampled);
							// The collider is disabled even when sampling hit nothing, so it never
							// takes part in the scan as it is.
							if (collected.Add(collider)) patched.Add(collider);
							continue;
						}
						// A mirrored collider is replaced by a box around it while the graphs are updated.
						if (collected.Add(collider) && collider is not MeshCollider && IsMirrored(collider.transform)) { stand.Add(BoxStandIn(collider, collider.gameObject.layer)); patched.Add(collider); }
					}
				}
				// The solid colliders of the baked objects get boxes on the `Obstacle` layer.
				foreach (var source in sources)
					foreach (var collider in Solids(source))
						if (collider.gameObject.layer != _obstacleLayer && collected.Add(collider)) stand.Add(BoxStandIn(collider, _obstacleLayer));
				foreach (var collider in patched) collider.enabled = false;
				Physics.SyncTransforms();
				var mask = GraphMask.FromGraphIndex(graph.graphIndex);
				foreach (var original in areas)
				{
					var area = original;
					area.Expand(_margin);
					_updateGraphs(target, new GraphUpdateObject(area) { updatePhysics = true, graphMask = mask });
				}
				_flushGraphUpdates?.Invoke(target);
			}
			finally
			{
				// A patched collider may have been destroyed meanwhile, so only live ones are
				// enabled again.
				foreach (var collider in patched) if (collider) collider.enabled = true;
				foreach (var shell in stand)
				{
					// The sampled mesh is owned here and would leak if only the object were
					// destroyed.
					if (shell.TryGetComponent<MeshCollider>(out var meshCollider)) UnityEngine.Object.Destroy(meshCollider.sharedMesh);
					UnityEngine.Object.Destroy(shell);
				}
			}
		}

		/// <summary>
		/// Joins rebuild areas that are close enough that redoing the tiles between them is cheaper than several small updates.
		/// </summary>
		static List<Bounds> Merged(List<Bounds> areas, float tile)
		{
			// The whole point is to redo fewer tiles than the areas do separately, so a merged area is kept to a few of them.
			var limit = tile > 0 ? tile * _mergeTiles : float.MaxValue;
			var merged = new List<Bounds>(areas);
			for (var i = 0; i < merged.Count; i++)
			{
				var reach = merged[i];
				reach.Expand(tile * 2);
				for (var j = merged.Count - 1; j > i; j--)
				{
					if (!reach.Intersects(merged[j])) continue;
					var united = merged[i];
					united.Encapsulate(merged[j]);
					// A union over the limit is skipped, not an error; the two areas are rebuilt
					// separately.
					if (united.size.x > limit || united.size.z > limit) continue;
					merged[i] = united;
					merged.RemoveAt(j);
					reach = united;
					reach.Expand(tile * 2);
					// The union is now the area to check against.
					j = merged.Count;
				}
			}
			return merged;
		}

		/// <summary>
		/// Whether the transform's world scale is negative on any axis.
		/// </summary>
		static bool IsMirrored(Transform transform)
		{
			var scale = transform.lossyScale;
			return scale.x < 0 || scale.y < 0 || scale.z < 0;
		}

		/// <summary>
		/// A throwaway box with the same bounds as a collider, for the graphs and nothing else.
		/// </summary>
		static GameObject BoxStandIn(Collider source, int layer)
		{
			var bounds = source.bounds;
			var shell = new GameObject(source.name + " navmesh stand in") { layer = layer };
			shell.transform.SetParent(Root, false);
			shell.transform.position = bounds.center;
			shell.AddComponent<BoxCollider>().size = bounds.size;
			return shell;
		}

		/// <summary>
		/// A stand-in with the shape of an unreadable mesh collider, sampled from above over it, with a flat bottom sheet as well where it sits on the `Obstacle` layer. Null where nothing is hit.
		/// </summary>
		static GameObject SampledStandIn(MeshCollider source, Bounds within)
		{
			var bounds = source.bounds;
			// A wide object is cut to the pieces of its floor plan under the area being rebuilt.
			var min = Vector3.Max(bounds.min, new Vector3(within.min.x, bounds.min.y, within.min.z));
			var max = Vector3.Min(bounds.max, new Vector3(within.max.x, bounds.max.y, within.max.z));
			if (min.x > max.x || min.z > max.z) return null;
			var frame = new Bounds((min + max) / 2, max - min);
			// The extra column and row put samples on both edges; a frame 0.12 wide gives
			// ceil(2.4) + 1 = 4 columns at 0, 0.05, 0.1, 0.15.
			var columns = Mathf.CeilToInt(frame.size.x / _sampleStep) + 1;
			var rows = Mathf.CeilToInt(frame.size.z / _sampleStep) + 1;
			var heights = new float?[columns, rows];
			// Rays start half a unit above the top so the uppermost face is hit from outside.
			var start = frame.max.y + 0.5f;
			var hasHeights = false;
			for (var x = 0; x < columns; x++)
				for (var z = 0; z < rows; z++)
				{
					var point = new Vector3(frame.min.x + x * _sampleStep, start, frame.min.z + z * _sampleStep);
					// Rays reach the walk-under height below the bottom, matching the range
					// StandsOnNavmesh accepts.
					if (source.Raycast(new Ray(point, Vector3.down), out var hit, frame.size.y + _walkUnderHeight)) { heights[x, z] = hit.point.y; hasHeights = true; }
				}
			if (!hasHeights) return null;
			var vertices = new List<Vector3>();
			var triangles = new List<int>();
			AddSheet(vertices, triangles, heights, frame, null);
			// On the `Obstacle` layer the stand-in also gets a flat sheet at the bottom of the area.
			if (source.gameObject.layer == _obstacleLayer) AddSheet(vertices, triangles, heights, frame, frame.min.y);
			// 32-bit indices let a large frame sampled every 0.05 go past 65535 vertices.
			var mesh = new Mesh { name = source.sharedMesh.name + " stand in", indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
			mesh.SetVertices(vertices);
			mesh.SetTriangles(triangles, 0);
			mesh.RecalculateBounds();
			var shell = new GameObject(source.name + " navmesh stand in") { layer = source.gameObject.layer };
			shell.transform.SetParent(Root, false);
			shell.AddComponent<MeshCollider>().sharedMesh = mesh;
			return shell;
		}

		/// <summary>
		/// Adds a sheet of quads over the sampled heights, flat at the given height if one is set. Cells with a missing height are skipped.
		/// </summary>
		static void AddSheet(List<Vector3> vertices, List<int> triangles, float?[,] heights, Bounds bounds, float? flatAt)
		{
			var columns = heights.GetLength(0);
			var rows = heights.GetLength(1);
			for (var x = 0; x < columns - 1; x++)
				for (var z = 0; z < rows - 1; z++)
				{
					var first = heights[x, z];
					var second = heights[x + 1, z];
					var third = heights[x, z + 1];
					var fourth = heights[x + 1, z + 1];
					// A cell needs all four corner heights, so holes and edges of the mesh are
					// left open rather than bridged.
					if (first == null || second == null || third == null || fourth == null) continue;
					var index = vertices.Count;
					vertices.Add(Point(bounds, x, z, flatAt ?? first.Value));
					vertices.Add(Point(bounds, x + 1, z, flatAt ?? second.Value));
					vertices.Add(Point(bounds, x, z + 1, flatAt ?? third.Value));
					vertices.Add(Point(bounds, x + 1, z + 1, flatAt ?? fourth.Value));
					// Winding is chosen so the quad faces up, as the scan sees it from above.
					triangles.AddRange(new[] { index, index + 2, index + 1, index + 1, index + 2, index + 3 });
				}
		}

		static Vector3 Point(Bounds bounds, int x, int z, float y) => new Vector3(bounds.min.x + x * _sampleStep, y, bounds.min.z + z * _sampleStep);

		static IEnumerable<Collider> Floors(Wgo view) => Shown(view, _floorLayers);

		/// <summary>
		/// Moving non-kinematic bodies and pieces under 0.1 high are not treated as solid, so they
		/// are walked over.
		/// </summary>
		static IEnumerable<Collider> Solids(Wgo view) => Shown(view, _solidLayers).Where(collider => { var body = collider.attachedRigidbody; return (body == null || body.isKinematic) && collider.bounds.size.y >= _flatHeight; });

		/// <summary>
		/// Enabled, non-trigger colliders of an object on one of the layers in the mask.
		/// </summary>
		static IEnumerable<Collider> Shown(Wgo view, int layers)
		{
			foreach (var collider in view.GetComponentsInChildren<Collider>())
				if (!collider.isTrigger && collider.enabled && (layers & (1 << collider.gameObject.layer)) != 0) yield return collider;
		}

		/// <summary>
		/// Processes the queued bakes once a frame, after the frame's updates.
		/// </summary>
		sealed class Runner : MonoBehaviour
		{
			void LateUpdate()
			{
				TaldatiaSafe.Run(Tick, TaldatiaCorePlugin.Logger, "Navmesh bake");
			}
		}
	}
}
