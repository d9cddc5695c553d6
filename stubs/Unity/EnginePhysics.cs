// Stand-in for Unity's 3D physics queries (Physics, colliders, Rigidbody, RaycastHit, LayerMask, the
// batched RaycastCommand/OverlapBoxCommand with QueryParameters and ColliderHit) and for the native
// containers and job handles they use (Unity.Collections.NativeArray, Unity.Jobs.JobHandle). There is
// no simulation: the queries are answered at once, with plain geometry, over the enabled colliders on
// active GameObjects. Boxes and meshes are taken by their world bounds, spheres as spheres, and a ray
// against a mesh collider is tested against the mesh's triangles.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Jobs;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    /// <summary>A set of the 32 layers, one bit each.</summary>
    public struct LayerMask
    {
        private static readonly string[] _names = new string[32];

        static LayerMask()
        {
            // Unity's built-in layers; the game's own are named by the host with SetLayerName.
            _names[0] = "Default";
            _names[1] = "TransparentFX";
            _names[2] = "Ignore Raycast";
            _names[4] = "Water";
            _names[5] = "UI";
        }

        private int _mask;

        public int value { get => _mask; set => _mask = value; }

        public static implicit operator int(LayerMask mask) => mask._mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { _mask = intVal };

        /// <summary>Host side: names a layer, as the game's project settings do.</summary>
        public static void SetLayerName(int layer, string layerName) => _names[layer] = layerName;

        public static int NameToLayer(string layerName) => Array.IndexOf(_names, layerName);

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? _names[layer] ?? "" : "";

        /// <summary>The mask of the named layers; names that are no layer add nothing.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    /// <summary>Unity's object handle; a valid one names a live object.</summary>
    public struct EntityId
    {
        private readonly int _id;

        internal EntityId(int id) => _id = id;

        public bool IsValid() => _id != 0;
    }

    public struct RaycastHit
    {
        internal Collider Hit;
        internal Vector3 Point;
        internal float Distance;

        public Collider collider => Hit;
        public Vector3 point => Point;
        public float distance => Distance;
        public EntityId colliderEntityId => new EntityId(Hit is null ? 0 : Hit.GetInstanceID());
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }

    /// <summary>A shape other objects bump into, on its GameObject's layer.</summary>
    public class Collider : Component
    {
        /// <summary>Every collider made, for the queries (destroyed ones are skipped and dropped).</summary>
        internal static readonly List<Collider> All = new List<Collider>();

        public Collider() => All.Add(this);

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>Layers this collider does not collide with (kept; the stand-in simulates no contacts).</summary>
        public LayerMask excludeLayers { get; set; }

        /// <summary>The rigidbody on this GameObject or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);

        /// <summary>The world-space box around the collider; empty while it is disabled or inactive.</summary>
        public Bounds bounds => IsLive ? Shape(transform.localToWorldMatrix, transform.lossyScale).Box : default;

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!IsLive || !HitDistance(ray, out float distance) || distance > maxDistance) return false;
            hitInfo = new RaycastHit { Hit = this, Point = ray.GetPoint(distance), Distance = distance };
            return true;
        }

        /// <summary>The point of the collider nearest to <paramref name="position"/> (the point itself when inside).</summary>
        public Vector3 ClosestPoint(Vector3 position)
        {
            PhysicsShape shape = Shape(transform.localToWorldMatrix, transform.lossyScale);
            if (!shape.IsSphere) return shape.Box.ClosestPoint(position);
            Vector3 offset = position - shape.Center;
            return offset.magnitude <= shape.Radius ? position : shape.Center + offset.normalized * shape.Radius;
        }

        internal bool IsLive => !Destroyed && !Dying && enabled && gameObject.activeInHierarchy;

        /// <summary>The box the collider covers in its own space.</summary>
        internal virtual Bounds LocalBounds => default;

        /// <summary>The collider's shape placed by <paramref name="toWorld"/>.</summary>
        internal virtual PhysicsShape Shape(Matrix4x4 toWorld, Vector3 scale) => PhysicsShape.OfBox(Transformed(LocalBounds, toWorld));

        /// <summary>How far along the ray it first meets the collider from outside.</summary>
        internal virtual bool HitDistance(Ray ray, out float distance) =>
            Shape(transform.localToWorldMatrix, transform.lossyScale).HitDistance(ray, out distance);

        internal static Bounds Transformed(Bounds local, Matrix4x4 toWorld)
        {
            Vector3 min = local.min, max = local.max;
            var box = new Bounds(toWorld.MultiplyPoint3x4(min), Vector3.zero);
            for (int corner = 1; corner < 8; corner++)
            {
                box.Encapsulate(toWorld.MultiplyPoint3x4(new Vector3(
                    (corner & 1) == 0 ? min.x : max.x,
                    (corner & 2) == 0 ? min.y : max.y,
                    (corner & 4) == 0 ? min.z : max.z)));
            }
            return box;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds LocalBounds => new Bounds(center, Vector3.one * (radius * 2f));

        internal override PhysicsShape Shape(Matrix4x4 toWorld, Vector3 scale) =>
            PhysicsShape.OfSphere(toWorld.MultiplyPoint3x4(center),
                radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z))));
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : default;

        /// <summary>A ray meets the mesh's triangles (either face), or its box when the mesh has none.</summary>
        internal override bool HitDistance(Ray ray, out float distance)
        {
            distance = float.PositiveInfinity;
            if (sharedMesh == null || sharedMesh.Triangles.Count < 3) return base.HitDistance(ray, out distance);
            Matrix4x4 toWorld = transform.localToWorldMatrix;
            List<Vector3> vertices = sharedMesh.Vertices;
            List<int> triangles = sharedMesh.Triangles;
            for (int i = 0; i + 2 < triangles.Count; i += 3)
            {
                if (PhysicsShape.HitTriangle(ray, toWorld.MultiplyPoint3x4(vertices[triangles[i]]),
                        toWorld.MultiplyPoint3x4(vertices[triangles[i + 1]]), toWorld.MultiplyPoint3x4(vertices[triangles[i + 2]]), out float at)
                    && at < distance)
                {
                    distance = at;
                }
            }
            return !float.IsPositiveInfinity(distance);
        }
    }

    /// <summary>A collider's shape in the world: a box, or a sphere.</summary>
    internal readonly struct PhysicsShape
    {
        internal readonly bool IsSphere;
        internal readonly Vector3 Center;
        internal readonly float Radius;
        internal readonly Bounds Box;

        private PhysicsShape(bool isSphere, Vector3 center, float radius, Bounds box)
        {
            IsSphere = isSphere;
            Center = center;
            Radius = radius;
            Box = box;
        }

        internal static PhysicsShape OfBox(Bounds box) => new PhysicsShape(false, box.center, 0f, box);

        internal static PhysicsShape OfSphere(Vector3 center, float radius) =>
            new PhysicsShape(true, center, radius, new Bounds(center, Vector3.one * (radius * 2f)));

        /// <summary>Whether the two overlap (touching counts).</summary>
        internal bool Overlaps(PhysicsShape other)
        {
            if (IsSphere && other.IsSphere) return (Center - other.Center).magnitude <= Radius + other.Radius;
            if (IsSphere) return (other.Box.ClosestPoint(Center) - Center).magnitude <= Radius;
            if (other.IsSphere) return (Box.ClosestPoint(other.Center) - other.Center).magnitude <= other.Radius;
            return Box.Intersects(other.Box);
        }

        /// <summary>How far this shape sinks into <paramref name="other"/>, and the way out of it.</summary>
        internal bool Penetration(PhysicsShape other, out Vector3 direction, out float depth)
        {
            direction = Vector3.zero;
            depth = 0f;
            if (IsSphere && other.IsSphere)
            {
                Vector3 apart = Center - other.Center;
                float distance = apart.magnitude;
                depth = Radius + other.Radius - distance;
                direction = distance > 1e-6f ? apart / distance : Vector3.up;
                return depth > 0f;
            }
            if (IsSphere) return SphereInBox(Center, Radius, other.Box, out direction, out depth);
            if (other.IsSphere)
            {
                bool sinks = SphereInBox(other.Center, other.Radius, Box, out direction, out depth);
                direction = -direction;
                return sinks;
            }
            depth = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float overlap = Math.Min(Box.max[axis], other.Box.max[axis]) - Math.Max(Box.min[axis], other.Box.min[axis]);
                if (overlap <= 0f)
                {
                    depth = 0f;
                    direction = Vector3.zero;
                    return false;
                }
                if (overlap < depth)
                {
                    depth = overlap;
                    direction = Vector3.zero;
                    direction[axis] = Box.center[axis] >= other.Box.center[axis] ? 1f : -1f;
                }
            }
            return true;
        }

        private static bool SphereInBox(Vector3 center, float radius, Bounds box, out Vector3 direction, out float depth)
        {
            Vector3 closest = box.ClosestPoint(center);
            Vector3 apart = center - closest;
            float distance = apart.magnitude;
            if (distance > 1e-6f)
            {
                depth = radius - distance;
                direction = apart / distance;
                return depth > 0f;
            }
            // The centre is inside the box: out through the nearest face.
            depth = float.PositiveInfinity;
            direction = Vector3.up;
            for (int axis = 0; axis < 3; axis++)
            {
                float toMin = center[axis] - box.min[axis], toMax = box.max[axis] - center[axis];
                if (toMin < depth) { depth = toMin; direction = Vector3.zero; direction[axis] = -1f; }
                if (toMax < depth) { depth = toMax; direction = Vector3.zero; direction[axis] = 1f; }
            }
            depth += radius;
            return true;
        }

        /// <summary>Where a ray from outside first meets the shape; a ray starting inside meets nothing.</summary>
        internal bool HitDistance(Ray ray, out float distance)
        {
            if (!IsSphere)
            {
                return Box.IntersectRay(ray, out distance) && !Box.Contains(ray.origin);
            }
            distance = 0f;
            Vector3 offset = ray.origin - Center;
            float b = Vector3.Dot(offset, ray.direction);
            float c = offset.sqrMagnitude - Radius * Radius;
            if (c <= 0f) return false;
            float discriminant = b * b - c;
            if (discriminant < 0f) return false;
            distance = -b - (float)Math.Sqrt(discriminant);
            return distance >= 0f;
        }

        /// <summary>Möller–Trumbore: where the ray meets the triangle, from either side.</summary>
        internal static bool HitTriangle(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float distance)
        {
            distance = 0f;
            Vector3 edge1 = b - a, edge2 = c - a;
            Vector3 p = Vector3.Cross(ray.direction, edge2);
            float det = Vector3.Dot(edge1, p);
            if (Math.Abs(det) < 1e-9f) return false;
            float inv = 1f / det;
            Vector3 t = ray.origin - a;
            float u = Vector3.Dot(t, p) * inv;
            if (u < 0f || u > 1f) return false;
            Vector3 q = Vector3.Cross(t, edge1);
            float v = Vector3.Dot(ray.direction, q) * inv;
            if (v < 0f || u + v > 1f) return false;
            distance = Vector3.Dot(edge2, q) * inv;
            return distance >= 0f;
        }
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static readonly HashSet<(int, int)> _ignored = new HashSet<(int, int)>();

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) =>
            _ignored.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

        /// <summary>Sets whether the two layers pass through each other, as the game's collision matrix does.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var pair = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) _ignored.Add(pair);
            else _ignored.Remove(pair);
        }

        /// <summary>Queries read the transforms as they are, so there is nothing to push across.</summary>
        public static void SyncTransforms() { }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Hits(origin, direction, maxDistance, layerMask, queryTriggerInteraction).Any();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = Hits(origin, direction, maxDistance, layerMask, queryTriggerInteraction).FirstOrDefault();
            return hitInfo.Hit is not null;
        }

        /// <summary>Every collider the ray meets, in no set order (here: nearest first).</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Hits(origin, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(results, Hits(origin, direction, maxDistance, layerMask, queryTriggerInteraction));

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Overlapping(PhysicsShape.OfSphere(position, radius), layerMask, queryTriggerInteraction).ToArray();

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(results, Overlapping(PhysicsShape.OfSphere(position, radius), layerMask, queryTriggerInteraction));

        /// <summary>The colliders touching the box (a turned box is taken by the box around it).</summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Overlapping(QueryBox(center, halfExtents, orientation), layerMask, queryTriggerInteraction).ToArray();

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation,
            int mask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(results, Overlapping(QueryBox(center, halfExtents, orientation), mask, queryTriggerInteraction));

        /// <summary>
        /// Whether collider A, placed at positionA/rotationA, sinks into collider B placed at positionB/rotationB;
        /// <paramref name="direction"/> and <paramref name="distance"/> are the shortest way to move A out.
        /// </summary>
        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA,
            Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero;
            distance = 0f;
            if (colliderA == null || colliderB == null || !colliderA.enabled || !colliderB.enabled) return false;
            PhysicsShape a = colliderA.Shape(Matrix4x4.TRS(positionA, rotationA, colliderA.transform.lossyScale), colliderA.transform.lossyScale);
            PhysicsShape b = colliderB.Shape(Matrix4x4.TRS(positionB, rotationB, colliderB.transform.lossyScale), colliderB.transform.lossyScale);
            return a.Penetration(b, out direction, out distance);
        }

        private static PhysicsShape QueryBox(Vector3 center, Vector3 halfExtents, Quaternion orientation) =>
            PhysicsShape.OfBox(Collider.Transformed(new Bounds(Vector3.zero, halfExtents * 2f), Matrix4x4.TRS(center, orientation, Vector3.one)));

        private static int Fill<T>(T[] results, IEnumerable<T> found)
        {
            int count = 0;
            foreach (T item in found)
            {
                if (count == results.Length) break;
                results[count++] = item;
            }
            return count;
        }

        /// <summary>The live colliders a query with this mask and trigger setting sees.</summary>
        internal static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
        {
            Collider.All.RemoveAll(c => c.Destroyed);
            return Collider.All.Where(c => c.IsLive
                && (layerMask & (1 << c.gameObject.layer)) != 0
                && (!c.isTrigger || triggers != QueryTriggerInteraction.Ignore)).ToList();
        }

        internal static IEnumerable<Collider> Overlapping(PhysicsShape shape, int layerMask, QueryTriggerInteraction triggers) =>
            Candidates(layerMask, triggers).Where(c => c.Shape(c.transform.localToWorldMatrix, c.transform.lossyScale).Overlaps(shape)).ToList();

        internal static IEnumerable<RaycastHit> Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        {
            var ray = new Ray(origin, direction);
            var hits = new List<RaycastHit>();
            foreach (Collider collider in Candidates(layerMask, triggers))
            {
                if (collider.HitDistance(ray, out float distance) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { Hit = collider, Point = ray.GetPoint(distance), Distance = distance });
                }
            }
            return hits.OrderBy(h => h.Distance).ToList();
        }
    }

    /// <summary>What a batched query looks at: which layers, and whether triggers count.</summary>
    public struct QueryParameters
    {
        internal int LayerMask;
        internal QueryTriggerInteraction HitTriggers;

        public QueryParameters(int layerMask = Physics.DefaultRaycastLayers, bool hitMultipleFaces = false,
            QueryTriggerInteraction hitTriggers = QueryTriggerInteraction.UseGlobal, bool hitBackfaces = false)
        {
            LayerMask = layerMask;
            HitTriggers = hitTriggers;
        }
    }

    public struct RaycastCommand
    {
        private readonly Vector3 _from;
        private readonly Vector3 _direction;
        private readonly QueryParameters _query;
        private readonly float _distance;

        public RaycastCommand(Vector3 from, Vector3 direction, QueryParameters queryParameters, float distance = float.MaxValue)
        {
            _from = from;
            _direction = direction;
            _query = queryParameters;
            _distance = distance;
        }

        /// <summary>
        /// Runs every ray at once. Ray i fills results i*maxHits onwards, nearest first, and a hit whose
        /// colliderEntityId is not valid ends its hits.
        /// </summary>
        public static JobHandle ScheduleBatch(NativeArray<RaycastCommand> commands, NativeArray<RaycastHit> results,
            int minCommandsPerJob, int maxHits, JobHandle dependsOn = default)
        {
            for (int i = 0; i < commands.Length; i++)
            {
                RaycastCommand command = commands[i];
                List<RaycastHit> hits = Physics.Hits(command._from, command._direction, command._distance, command._query.LayerMask, command._query.HitTriggers).Take(maxHits).ToList();
                for (int h = 0; h < maxHits && i * maxHits + h < results.Length; h++)
                {
                    results[i * maxHits + h] = h < hits.Count ? hits[h] : default;
                }
            }
            return default;
        }
    }

    public struct OverlapBoxCommand
    {
        private readonly Vector3 _center;
        private readonly Vector3 _halfExtents;
        private readonly Quaternion _orientation;
        private readonly QueryParameters _query;

        public OverlapBoxCommand(Vector3 center, Vector3 halfExtents, Quaternion orientation, QueryParameters queryParameters)
        {
            _center = center;
            _halfExtents = halfExtents;
            _orientation = orientation;
            _query = queryParameters;
        }

        /// <summary>
        /// Runs every box at once. Box i fills results i*maxHits onwards, and a hit with instance id 0
        /// ends its hits.
        /// </summary>
        public static JobHandle ScheduleBatch(NativeArray<OverlapBoxCommand> commands, NativeArray<ColliderHit> results,
            int minCommandsPerJob, int maxHits, JobHandle dependsOn = default)
        {
            for (int i = 0; i < commands.Length; i++)
            {
                OverlapBoxCommand command = commands[i];
                List<Collider> found = Physics.Overlapping(
                        PhysicsShape.OfBox(Collider.Transformed(new Bounds(Vector3.zero, command._halfExtents * 2f), Matrix4x4.TRS(command._center, command._orientation, Vector3.one))),
                        command._query.LayerMask, command._query.HitTriggers)
                    .Take(maxHits).ToList();
                for (int h = 0; h < maxHits && i * maxHits + h < results.Length; h++)
                {
                    results[i * maxHits + h] = h < found.Count ? new ColliderHit(found[h].GetInstanceID()) : default;
                }
            }
            return default;
        }
    }

    public struct ColliderHit
    {
        private readonly int _instanceId;

        internal ColliderHit(int instanceId) => _instanceId = instanceId;

        public int instanceID => _instanceId;

        /// <summary>The collider hit, or null once it has been destroyed.</summary>
        public Collider collider => _instanceId != 0 && Object.Live.TryGetValue(_instanceId, out Object found) ? found as Collider : null;
    }
}

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp = 2,
        TempJob = 3,
        Persistent = 4,
    }

    /// <summary>A fixed-length buffer shared by its copies; reading it after Dispose throws.</summary>
    public struct NativeArray<T> : IDisposable where T : struct
    {
        private sealed class Buffer
        {
            internal T[] Items;
        }

        private readonly Buffer _buffer;

        public NativeArray(int length, Allocator allocator) => _buffer = new Buffer { Items = new T[length] };

        internal int Length => Items.Length;

        private T[] Items => _buffer?.Items ?? throw new ObjectDisposedException("The NativeArray has been deallocated.");

        public T this[int index]
        {
            get => Items[index];
            set => Items[index] = value;
        }

        public void Dispose()
        {
            if (_buffer?.Items == null) throw new ObjectDisposedException("The NativeArray has already been deallocated.");
            _buffer.Items = null;
        }
    }
}

namespace Unity.Jobs
{
    /// <summary>A scheduled job; the stand-in runs jobs when they are scheduled, so it is always complete.</summary>
    public struct JobHandle
    {
        public void Complete() { }
    }
}
