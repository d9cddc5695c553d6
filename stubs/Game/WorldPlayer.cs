// Stand-in for the game's player in the world: PlayerController and the parts it puts on the
// player (physical body, view and animation, local area movement, interaction reach, input) and
// the player's states. Plain: the body moves by the direction it is given, the controller walks
// its movement each frame and keeps the save's player position up to date; the interaction reach
// tints the nearest object and hands it the interaction keys.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LazyBearTechnology;
using Pathfinding;
using UnityEngine;

// Several private fields below are read by name (reflection) by the mods.
#pragma warning disable CS0169, CS0414, CS0649

/// <summary>The ways the game can take the controls from the player.</summary>
public enum TakenControlType
{
    Cinematic,
    Locked,
}

/// <summary>The player in the world.</summary>
public class PlayerController : MonoBehaviour
{
    private readonly HashSet<TakenControlType> _taken = new HashSet<TakenControlType>();
    private readonly PlayerInputHandler _input = new PlayerInputHandler();

    /// <summary>Where the player stands.</summary>
    public Vector3 MovablePosition
    {
        get => transform.position;
        set => transform.position = value;
    }

    public MovementComponent MovementComponent { get; private set; }

    public PlayerPhysicalBody PhysicalBody { get; private set; }

    public PlayerView View { get; private set; }

    public PlayerLocalAreaMovement PlayerLocalAreaMovement { get; private set; }

    public PlayerInteractionComponent PlayerInteractionComponent { get; private set; }

    /// <summary>The player's state machine.</summary>
    public PlayerStateMachine Ssm { get; } = new PlayerStateMachine();

    /// <summary>Whether the player has the controls, none taken by the game.</summary>
    public bool IsControlsEnabled => _taken.Count == 0;

    public bool IsControlEnabledByType(TakenControlType type) => !_taken.Contains(type);

    /// <summary>The game takes the controls for a reason.</summary>
    public void TakeControl(TakenControlType type) => _taken.Add(type);

    /// <summary>The game gives back the controls it took for a reason.</summary>
    public void ReturnControl(TakenControlType type) => _taken.Remove(type);

    /// <summary>A path walk of the player is over: the player is free again.</summary>
    public void OnPathComplete(MovementComponent movement)
    {
        if (movement != null && movement.IsMoving)
        {
            movement.ForceStop();
        }

        Ssm.SetState(new FreePlayerState());
    }

    private void Awake()
    {
        MovementComponent = new MovementComponent(() => MovablePosition, value => MovablePosition = value);
        PhysicalBody = gameObject.AddComponent<PlayerPhysicalBody>();
        View = gameObject.AddComponent<PlayerView>();
        PlayerLocalAreaMovement = gameObject.AddComponent<PlayerLocalAreaMovement>();
        PlayerInteractionComponent = gameObject.AddComponent<PlayerInteractionComponent>();
    }

    private void Update()
    {
        if (IsControlsEnabled)
        {
            _input.UpdateInput();
        }
        else
        {
            _input.UpdateInputInteractionOnly();
        }

        MovementComponent.Tick(Time.deltaTime);
        if (MainGame.PlayerData != null && MainGame.PlayerController == this)
        {
            MainGame.PlayerData.position = MovablePosition;
        }
    }

    private void FixedUpdate() => PhysicalBody.MoveByDirection(IsControlsEnabled ? _input.Direction : Vector2.zero);
}

/// <summary>A state of the player's state machine.</summary>
public abstract class PlayerState
{
}

/// <summary>The player is free to walk about.</summary>
public class FreePlayerState : PlayerState
{
}

public class PlayerStateMachine
{
    public PlayerState CurState { get; private set; } = new FreePlayerState();

    internal void SetState(PlayerState state) => CurState = state;
}

/// <summary>Reads the player's input each frame.</summary>
public class PlayerInputHandler
{
    /// <summary>The direction the player's input asks to move in.</summary>
    internal Vector2 Direction { get; private set; }

    /// <summary>Reads the walking and interaction keys; no input device is read here, so nothing is asked.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateInput() => Direction = Vector2.zero;

    /// <summary>Reads only the interaction keys, while the controls are taken; no input device is read here.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateInputInteractionOnly() => Direction = Vector2.zero;
}

/// <summary>The player's body: it moves by a direction at its speed.</summary>
public class PlayerPhysicalBody : MonoBehaviour
{
    private const float _speed = 3f;

    private PlayerInvisibleWalls invisibleWalls = new PlayerInvisibleWalls();
    private bool _directionLocked;
    private Vector2 _facing = new Vector2(0f, -1f);

    public float SpeedMultiplier { get; set; } = 1f;

    public Rigidbody Rb => GetComponent<Rigidbody>();

    /// <summary>The body is a rigidbody with a small box round the feet.</summary>
    private void Awake()
    {
        gameObject.AddComponent<Rigidbody>();
        gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 1f, 0.3f);
    }

    /// <summary>Moves the body a frame's way along <paramref name="direction"/> (x, z), and turns it there unless its facing is locked.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MoveByDirection(Vector2 direction)
    {
        if (direction == Vector2.zero)
        {
            return;
        }

        float step = _speed * SpeedMultiplier * Time.deltaTime;
        transform.position += new Vector3(direction.x, 0f, direction.y) * step;
        if (!_directionLocked)
        {
            _facing = direction / direction.magnitude;
        }
    }

    public void SetDirectionLock(bool locked) => _directionLocked = locked;

    public void SetFacingDirection(Vector2 direction) => _facing = direction;
}

/// <summary>How far from the body the game looks for a ledge.</summary>
public class PlayerInvisibleWalls
{
    private float edgeCheckDistanceX = 0.25f;
    private float edgeCheckDistanceZPlus = 0.4f;
    private float edgeCheckDistanceZMinus = 0.1f;
    private float edgeCheckDistanceDiagonalX = 0.25f;
    private float edgeCheckDistanceDiagonalZPlus = 0.4f;
    private float edgeCheckDistanceDiagonalZMinus = 0.1f;
    private float edgeRaycastLength = 0.6f;
    private float raycastYOffset = 0.05f;
}

/// <summary>The player's look.</summary>
public class PlayerView : MonoBehaviour
{
    public PlayerAnimation PlayerAnimation { get; private set; }

    private void Awake() => PlayerAnimation = gameObject.AddComponent<PlayerAnimation>();
}

/// <summary>The states the player's animation can be in.</summary>
public enum AnimationState
{
    Idle,
    TileSelected,
}

public class PlayerAnimation : AnimationComponentBase
{
    public AnimationState AnimationState { get; private set; }

    public void SetState(AnimationState state) => AnimationState = state;
}

/// <summary>Walks the player over the small grid around them.</summary>
public class PlayerLocalAreaMovement : MonoBehaviour
{
    /// <summary>The graph index of the player's grid.</summary>
    private const int _playerGraph = (int)AstarPath.PlayerGraph;

    public Seeker Seeker { get; private set; }

    private void Awake() => Seeker = gameObject.AddComponent<Seeker>();

    /// <summary>Lays the player's grid again around where the player is.</summary>
    public void RescanPlayerGraph()
    {
        NavGraph[] graphs = AstarPath.active?.data.graphs;
        if (graphs != null && graphs.Length > _playerGraph && graphs[_playerGraph] is GridGraph grid)
        {
            grid.center = transform.position;
            grid.Scan();
        }
    }
}

/// <summary>What the player can reach to interact with: the nearest object in reach is tinted and takes the interaction keys.</summary>
public class PlayerInteractionComponent : MonoBehaviour
{
    private const float _reach = 1.5f;

    private BoxCollider interactionCollider;
    private Wgo _selected;

    private void Update()
    {
        float Distance(Wgo wgo) => Vector3.Distance(wgo.transform.position, transform.position);
        Wgo nearest = FindObjectsByType<Wgo>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
            .Where(wgo => wgo.InteractionHandler != null && Distance(wgo) <= _reach).OrderBy(Distance).FirstOrDefault();
        if (nearest != _selected)
        {
            if (_selected != null) _selected.SetSelectionTint(Color.white, 0f);
            if (nearest != null) nearest.SetSelectionTint(Color.yellow, 0.3f);
            _selected = nearest;
        }

        if (nearest == null) return;
        PlayerController player = GetComponent<PlayerController>();
        if (LazyInput.GetKeyDown(GameKey.Interaction) && nearest.InteractionHandler.HasInteraction(player)) nearest.InteractionHandler.Interact(player);
        else if (LazyInput.GetKeyDown(GameKey.Action) && nearest.InteractionHandler.HasInteraction2(player)) nearest.InteractionHandler.Interact2(player);
    }
}
