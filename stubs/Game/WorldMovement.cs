// Stand-in for the game's walking: the world's map points (GDPointData, GdPointsData) and the graph
// made of them, the MovementComponent that walks an object or the player to a destination, and the
// navigation manager that works paths out with pooled path units. A walk asks the pathfinding for
// its path at once and then takes a step toward its next point every frame, at its speed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Pathfinding;
using UnityEngine;

// Several private fields below are read and written by name (reflection) by the mods.
#pragma warning disable CS0169, CS0414, CS0649

/// <summary>A point of the world's map: a place to walk to, linked on to the points after it.</summary>
public class GDPointData
{
    private GDPointNode _node;

    public string Id { get; set; }

    public Vector3 Position { get; set; }

    /// <summary>The way to face once there; none when the point does not say.</summary>
    public Direction Direction { get; set; }

    public bool Enabled { get; set; } = true;

    /// <summary>What the point is marked as (a pew, a post, ...).</summary>
    public List<string> Tags { get; set; } = new List<string>();

    /// <summary>The id of the game scene the point is in.</summary>
    public string GameSceneDataId { get; set; }

    /// <summary>Whether walking through the point takes one to another point.</summary>
    public bool IsTransitPoint { get; set; }

    /// <summary>The scene the point takes one to, if any.</summary>
    public string GameSceneDataIdToTransit { get; set; }

    /// <summary>The point the point takes one to, if any.</summary>
    public string TransitToGdPointId { get; set; }

    /// <summary>The points one can walk on to from this one.</summary>
    public List<GDPointData> NextPointData { get; set; } = new List<GDPointData>();

    /// <summary>The point's node in the graph of map points.</summary>
    [Newtonsoft.Json.JsonIgnore]
    public GDPointNode Node => _node ??= new GDPointNode(this);
}

/// <summary>The map points of the world's scenes.</summary>
public class GdPointsData
{
    public List<GDPointData> scenePoints = new List<GDPointData>();

    public IEnumerable<GDPointData> Points => scenePoints;
}

/// <summary>The node of a map point; it is walkable while the point is enabled.</summary>
public class GDPointNode : GraphNode
{
    public GDPointNode(GDPointData point)
        : base(AstarPath.PointGraph, point.Position)
    {
        GdPointData = point;
    }

    public GDPointData GdPointData { get; }

    public override Vector3 position => GdPointData.Position;

    internal override bool Walkable
    {
        get => GdPointData.Enabled;
        set => GdPointData.Enabled = value;
    }

    internal override IEnumerable<GraphNode> Connections => GdPointData.NextPointData.Where(next => next != null).Select(next => next.Node);
}

/// <summary>The graph of the world's map points.</summary>
public class GDPointGraph : NavGraph
{
    internal override IEnumerable<GraphNode> Nodes() =>
        MainGame.WorldData?.gdPointsData.Points.Select(point => point.Node) ?? Enumerable.Empty<GraphNode>();
}

public enum MovementType
{
    /// <summary>Along the map points.</summary>
    Paths,

    /// <summary>Over the navmesh.</summary>
    Navmesh,

    /// <summary>Straight to the destination.</summary>
    Straight,

    PathOverNavmesh,

    /// <summary>Over the grid of the fields.</summary>
    PathOverField,
}

/// <summary>One point of a walk.</summary>
public class MovementData
{
    public MovementData(Vector3 position)
    {
        this.position = position;
    }

    public Vector3 position;
}

/// <summary>Walks an object to a destination: the path is asked for, then walked a step per frame at the walk's speed.</summary>
public class MovementComponent
{
    private const float _reached = 0.0001f;

    private readonly Func<Vector3> _read;
    private readonly Action<Vector3> _write;

    private Status status;
    private List<MovementData> movementData = new List<MovementData>();
    private int currentMovementDataIndex;
    private int currentPathTargetIndex;
    private Action onFinishPath;
    private Action onFinishAction;
    private Action<float> onStartAction;
    private float speed;
    private ABPath wholePath;
    private bool useVectorPathAsSource = true;
    private Vector3 _destination;
    private Seeker _seeker;
    private GraphMask _mask;

    internal MovementComponent(Func<Vector3> read, Action<Vector3> write)
    {
        _read = read;
        _write = write;
    }

    public enum Status
    {
        NotMoving,

        /// <summary>The walk is starting: its path is being handed over.</summary>
        Walking,

        IsWalkingOnPath,
        IsWalkingAnywhere,
    }

    public enum CompletionState
    {
        None,
        Complete,
        Unreachable,
        Failed,
    }

    public enum StartPathResult
    {
        Ok,
        InvalidTarget,
    }

    public enum DestinationType
    {
        Point,
    }

    public bool IsMoving => status != Status.NotMoving;

    /// <summary>A paused walk keeps its path and takes no steps.</summary>
    public bool IsPaused { get; set; }

    /// <summary>How the last walk ended.</summary>
    public CompletionState Completion { get; private set; }

    /// <summary>
    /// Starts a walk to <paramref name="destination"/> in the scene <paramref name="destinationWorldId"/>,
    /// by the way <paramref name="movementType"/> says; <paramref name="onFinish"/> runs when it ends other than by ForceStop.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public StartPathResult StartPath(
        Vector3 destination,
        string fromWorldId,
        string destinationWorldId,
        MovementType movementType,
        float speed,
        string animation,
        Action onFinish,
        Seeker seeker = null,
        DestinationType destinationType = DestinationType.Point)
    {
        GraphMask mask = movementType switch
        {
            MovementType.Paths => GraphMask.FromGraphIndex(AstarPath.PointGraph),
            MovementType.PathOverField => GraphMask.FromGraphIndex(AstarPath.FieldGraph),
            _ => GraphMask.FromGraphIndex(AstarPath.NavmeshGraph),
        };
        if (!Begin(destination, destinationWorldId, speed, onFinish, seeker, mask))
        {
            return StartPathResult.InvalidTarget;
        }

        switch (movementType)
        {
            case MovementType.Straight:
                Walk(new List<Vector3> { destination }, Status.IsWalkingAnywhere);
                break;
            case MovementType.Paths:
                FindPathGDGraph();
                break;
            default:
                FindPathRecastGraph();
                break;
        }

        return StartPathResult.Ok;
    }

    /// <summary>Starts a walk to <paramref name="destination"/> over the graphs of <paramref name="graphMask"/>.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public StartPathResult StartPath(
        Vector3 destination,
        GraphMask graphMask,
        string destinationWorldId,
        float speed,
        string animation,
        Action onFinish,
        DestinationType destinationType = DestinationType.Point)
    {
        if (!Begin(destination, destinationWorldId, speed, onFinish, null, graphMask))
        {
            return StartPathResult.InvalidTarget;
        }

        RequestPath(graphMask);
        return StartPathResult.Ok;
    }

    /// <summary>Asks for the path over the map points.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FindPathGDGraph() => RequestPath(GraphMask.FromGraphIndex(AstarPath.PointGraph));

    /// <summary>Asks for the path over the walk's graph: the navmesh, or the grid of the fields.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FindPathRecastGraph() => RequestPath(_mask);

    /// <summary>Stops where it stands; the walk counts as failed and its finish does not run.</summary>
    public void ForceStop()
    {
        if (!IsMoving)
        {
            return;
        }

        Completion = CompletionState.Failed;
        status = Status.NotMoving;
        movementData = new List<MovementData>();
        onFinishPath = null;
        IsPaused = false;
        onFinishAction?.Invoke();
    }

    /// <summary>A step of the walk, <paramref name="deltaTime"/> seconds long.</summary>
    internal void Tick(float deltaTime)
    {
        if ((status != Status.IsWalkingOnPath && status != Status.IsWalkingAnywhere) || IsPaused)
        {
            return;
        }

        if (currentMovementDataIndex < movementData.Count)
        {
            Vector3 target = movementData[currentMovementDataIndex].position;
            Vector3 next = Vector3.MoveTowards(_read(), target, speed * deltaTime);
            _write(next);
            if ((next - target).sqrMagnitude <= _reached)
            {
                currentMovementDataIndex++;
                currentPathTargetIndex = currentMovementDataIndex;
            }
        }

        if (currentMovementDataIndex >= movementData.Count)
        {
            Completion = CompletionState.Complete;
            Finish();
        }
    }

    private bool Begin(Vector3 destination, string destinationWorldId, float speed, Action onFinish, Seeker seeker, GraphMask mask)
    {
        if (string.IsNullOrEmpty(destinationWorldId))
        {
            return false;
        }

        status = Status.NotMoving;
        movementData = new List<MovementData>();
        wholePath = null;
        useVectorPathAsSource = true;
        IsPaused = false;
        Completion = CompletionState.None;
        _destination = destination;
        _seeker = seeker;
        _mask = mask;
        this.speed = speed;
        onFinishPath = onFinish;
        status = Status.Walking;
        return true;
    }

    private void RequestPath(GraphMask mask)
    {
        if (!IsMoving)
        {
            return;
        }

        ABPath path = ABPath.Construct(_read(), _destination, OnPathCalculated);
        if (_seeker != null)
        {
            _seeker.StartPath(path, null, mask);
        }
        else
        {
            path.traversalConstraint.graphMask = mask;
            AstarPath.StartPath(path);
        }
    }

    /// <summary>The path is worked out: the walk follows it, or ends as unreachable.</summary>
    private void OnPathCalculated(Path path)
    {
        if (!IsMoving)
        {
            return;
        }

        if (path == null || path.error)
        {
            Completion = CompletionState.Unreachable;
            Finish();
            return;
        }

        wholePath ??= new ABPath();
        wholePath.path.AddRange(path.path);
        wholePath.vectorPath.AddRange(path.vectorPath);
        List<Vector3> points = useVectorPathAsSource
            ? path.vectorPath.ToList()
            : path.path.Select(node => node.position).ToList();
        if (points.Count == 0)
        {
            Completion = CompletionState.Unreachable;
            Finish();
            return;
        }

        Walk(points, Status.IsWalkingOnPath);
    }

    private void Walk(List<Vector3> points, Status walking)
    {
        movementData = points.Select(point => new MovementData(point)).ToList();
        currentMovementDataIndex = 0;
        currentPathTargetIndex = 0;
        status = walking;
        onStartAction?.Invoke(speed);
    }

    private void Finish()
    {
        Action finished = onFinishPath;
        status = Status.NotMoving;
        movementData = new List<MovementData>();
        onFinishPath = null;
        onFinishAction?.Invoke();
        finished?.Invoke();
    }
}

/// <summary>Keeps objects of a kind for reuse: a released one is handed out again before a new one is made.</summary>
public class Pool
{
    private readonly Dictionary<Type, Stack<Component>> _free = new Dictionary<Type, Stack<Component>>();

    public T GetOrCreateObject<T>() where T : Component
    {
        if (_free.TryGetValue(typeof(T), out Stack<Component> free) && free.Count > 0)
        {
            T reused = (T)free.Pop();
            reused.gameObject.SetActive(true);
            return reused;
        }

        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    public void ReleaseObject(Component obj)
    {
        if (obj == null)
        {
            return;
        }

        obj.gameObject.SetActive(false);
        if (!_free.TryGetValue(obj.GetType(), out Stack<Component> free))
        {
            _free[obj.GetType()] = free = new Stack<Component>();
        }

        free.Push(obj);
    }
}

/// <summary>Something that works one path out, with a seeker of its own.</summary>
public class PathCalculationUnit : MonoBehaviour
{
    public Seeker seeker;

    private void Awake() => seeker = gameObject.AddComponent<Seeker>();
}

/// <summary>Works paths out for the game with pooled path units.</summary>
public class GlobalNavigationManager : MonoBehaviour
{
    private Pool pathCalculationUnitPool = new Pool();

    /// <summary>Works out the path from <paramref name="from"/> to <paramref name="to"/> over the graphs of the mask.</summary>
    public void CalculatePath(GraphMask mask, Vector3 from, Vector3 to, OnPathDelegate callback)
    {
        PathCalculationUnit unit = pathCalculationUnitPool.GetOrCreateObject<PathCalculationUnit>();
        unit.transform.position = from;
        unit.seeker.StartPath(ABPath.Construct(from, to), done =>
        {
            pathCalculationUnitPool.ReleaseObject(unit);
            callback?.Invoke(done);
        }, mask);
    }
}

/// <summary>Cuts an object's own shape out of the navmesh.</summary>
public class GraphCustomNavMeshCutUnit : MonoBehaviour
{
    private static readonly List<GraphCustomNavMeshCutUnit> _units = new List<GraphCustomNavMeshCutUnit>();

    private WgoData wgoData;

    private void Awake() => _units.Add(this);

    private void OnDestroy() => _units.Remove(this);

    /// <summary>Whether a cut of the object's own is in the navmesh.</summary>
    public static bool HasBakedCustomNavMeshCuts(WgoData data) => data != null && _units.Any(unit => unit.wgoData == data);
}
