// Stand-in for the game's world objects: their unique ids (SGuid), their data (WgoData and its
// zombie and conveyor kinds), their views (Wgo) and view parts (WgoPart, the part pool and the baked
// part data), interactions and their handlers, dock points, build areas and dropped-item views.
// Plain state: data keeps what it is given, views follow their data, handlers answer from the
// object they are assigned to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

// Several private fields below are read and written by name (reflection) by the mods.
#pragma warning disable CS0169, CS0414, CS0649

/// <summary>A serializable unique id; two SGuids with the same Guid are equal.</summary>
public class SGuid : IEquatable<SGuid>
{
    private readonly Guid _guid;

    public SGuid(Guid guid)
    {
        _guid = guid;
    }

    /// <summary>Reads an id written by <see cref="Id"/>; anything unreadable is the empty id.</summary>
    [Newtonsoft.Json.JsonConstructor]
    public SGuid(string id)
    {
        _guid = System.Guid.TryParse(id, out Guid parsed) ? parsed : System.Guid.Empty;
    }

    public static readonly SGuid Empty = new SGuid(System.Guid.Empty);

    public Guid Guid => _guid;

    public string Id => _guid.ToString();

    [Newtonsoft.Json.JsonIgnore]
    public bool IsEmpty => _guid == System.Guid.Empty;

    public static bool IsNullOrEmpty(SGuid id) => id is null || id.IsEmpty;

    public bool Equals(SGuid other) => other is not null && _guid == other._guid;

    public override bool Equals(object obj) => obj is SGuid other && Equals(other);

    public override int GetHashCode() => _guid.GetHashCode();

    public override string ToString() => Id;

    public static bool operator ==(SGuid a, SGuid b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(SGuid a, SGuid b) => !(a == b);
}

/// <summary>The data of one object in the world: where it is, what it holds and what it is doing.</summary>
public class WgoData : ObjectLinkedToDefinition<WGODef>
{
    private readonly List<InteractionEvent> _interactionEvents = new List<InteractionEvent>();
    [NonSerialized]
    private MovementComponent _movement;
    private CraftElementBase _runningCraft;
    private string _animatorTrigger;

    // What the save keeps of the object besides its public state.
    [Newtonsoft.Json.JsonProperty]
    private Dictionary<string, float> _gameRes = new Dictionary<string, float>();

    [Newtonsoft.Json.JsonProperty]
    private string customAnimationTrigger = "";

    [Newtonsoft.Json.JsonProperty]
    private bool isInteractable = true;

    [Newtonsoft.Json.JsonProperty]
    private List<SGuid> attachedWorkbenchExtensions = new List<SGuid>();

    [Newtonsoft.Json.JsonProperty]
    private List<SGuid> workbenchParents = new List<SGuid>();

    public Inventory inventory;

    public WgoData(string id, Vector3 position, string worldId)
    {
        this.id = id;
        Position = position;
        WorldId = worldId;
        UniqueId = new SGuid(System.Guid.NewGuid());
    }

    public SGuid UniqueId { get; set; }

    public Vector3 Position { get; set; }

    /// <summary>The way the object faces, on the ground plane.</summary>
    public Vector2 MovableDirection { get; set; } = new Vector2(0f, -1f);

    /// <summary>The id of the game scene the object is in.</summary>
    public string WorldId { get; set; }

    /// <summary>The id a movable object goes by, which is its definition id.</summary>
    public string MovableObjectId => id;

    public string CustomTag { get; set; }

    public bool IsHidden { get; set; }

    public bool isTempObject;

    /// <summary>The point of interest of the life simulator the object stands at, if any.</summary>
    public string occupiedPointOfInterest;

    /// <summary>What walks the object about; null for an object its definition says does not move.</summary>
    [Newtonsoft.Json.JsonIgnore]
    public MovementComponent MovementComponent =>
        Definition?.isMovable == false ? null : _movement ??= new MovementComponent(() => Position, value => Position = value);

    public CraftComponent CraftComponent { get; set; } = new CraftComponent();

    /// <summary>The craft the station is making now, or null.</summary>
    public CraftElementBase CurrentCraft => _runningCraft;

    /// <summary>The extensions attached to this station.</summary>
    public List<SGuid> AttachedWorkbenchExtensions => attachedWorkbenchExtensions;

    public List<WgoPartData> AdditionalWgoPartsData { get; set; } = new List<WgoPartData>();

    /// <summary>The object's own map points.</summary>
    public List<GDPointData> gdPointsData = new List<GDPointData>();

    /// <summary>The view showing this object, while there is one.</summary>
    internal Wgo View { get; set; }

    public float GetGameRes(string resId) => _gameRes.TryGetValue(resId, out float value) ? value : 0f;

    public void SetGameRes(string resId, float value) => _gameRes[resId] = value;

    public void SetCustomAnimationTrigger(string trigger) => customAnimationTrigger = trigger ?? "";

    /// <summary>Sends a trigger to the object's animator; the last one sent is kept, since no animator runs here.</summary>
    public void SetTriggerToAnimator(string trigger) => _animatorTrigger = trigger;

    /// <summary>Queues an interaction event on the object.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddInteractionEvent(string id) => _interactionEvents.Add(new InteractionEvent(id));

    /// <summary>Takes the first queued interaction event of that id off the object.</summary>
    public void RemoveInteractionEvent(string id) => _interactionEvents.Remove(_interactionEvents.Find(each => each.str == id));

    /// <summary>The interaction event queued first, or null.</summary>
    public InteractionEvent PeekFirstAddedEvent() => _interactionEvents.FirstOrDefault();

    /// <summary>Fires the interaction event queued first; false when none is queued.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool FireInteractionEvent()
    {
        InteractionEvent first = PeekFirstAddedEvent();
        if (first == null)
        {
            return false;
        }

        _interactionEvents.Remove(first);
        FireEvent(first.str);
        return true;
    }

    /// <summary>Hands the event to the script running for this object.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FireEvent(string eventName) => WgoDataScriptsManager.Instance?.OnWgoEvent(this, eventName);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnCraftStart(CraftElementBase ce) => _runningCraft = ce;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnCraftEnd(CraftElementBase ce)
    {
        if (_runningCraft == ce)
        {
            _runningCraft = null;
        }
    }
}

public enum ZombieType
{
    Zombie,
}

/// <summary>A zombie worker: it may be attached to a station and hold a dock there.</summary>
public class ZombieWgoData : WgoData
{
    [Newtonsoft.Json.JsonProperty]
    private SGuid attachedWgoDataUniqueId = SGuid.Empty;

    [Newtonsoft.Json.JsonProperty]
    private ZombieType zombieType;

    public ZombieWgoData(string id, Vector3 position, string worldId)
        : base(id, position, worldId)
    {
    }

    /// <summary>The parent object of the dock the zombie has taken.</summary>
    public SGuid takenDockPointsParentSGuid;

    /// <summary>The station the zombie works at, while it is in the world.</summary>
    [Newtonsoft.Json.JsonIgnore]
    public WgoData AttachedWgoData => SGuid.IsNullOrEmpty(attachedWgoDataUniqueId)
        ? null
        : MainGame.WorldData?.GetWgoData(attachedWgoDataUniqueId);

    /// <summary>Gives the player the tech points the zombie earned at <paramref name="table"/>.</summary>
    public void DoTechPointsReward(WgoData table, int red, int green, int blue)
    {
        PlayerData player = MainGame.PlayerData;
        if (player == null || table == null)
        {
            return;
        }

        player.AddRes("tech_red", red);
        player.AddRes("tech_green", green);
        player.AddRes("tech_blue", blue);
    }

    /// <summary>The zombie's behaviour for this frame.</summary>
    internal void UpdateBehaviour() => CaretakerUpdateBehaviour();

    /// <summary>A caretaker goes back to its station when it has wandered more than a unit off it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CaretakerUpdateBehaviour()
    {
        WgoData station = AttachedWgoData;
        if (station != null && !MovementComponent.IsMoving && Vector3.Distance(Position, station.Position) > 1f)
        {
            MovementComponent.StartPath(station.Position, WorldId, station.WorldId, MovementType.Straight, 1f, "", null);
        }
    }
}

/// <summary>A filter slot of a conveyor chest.</summary>
public class ConveyorChestSlotData
{
    public string slotItemId = "";
}

public class ConveyorComponent
{
}

public class ConveyorChestComponent : ConveyorComponent
{
    public List<ConveyorChestSlotData> SlotsData { get; set; } = new List<ConveyorChestSlotData>();
}

public class ConveyorChestOutComponent : ConveyorComponent
{
    public List<ConveyorChestSlotData> SlotsData { get; set; } = new List<ConveyorChestSlotData>();
}

/// <summary>A conveyor piece in the world.</summary>
public class ConveyorWgoData : WgoData
{
    public ConveyorWgoData(string id, Vector3 position, string worldId)
        : base(id, position, worldId)
    {
    }

    public ConveyorComponent ConveyorComponent { get; set; }
}

/// <summary>What a zombie works on at a station.</summary>
public class ZombieCraftActivity
{
    public SGuid WgoUniqueId { get; set; }

    public SGuid ZombieUniqueId { get; set; }
}

/// <summary>The directions something can face.</summary>
public enum Direction
{
    None = 0,
    Up = 1,
    U = Up,
    North = Up,
    Down = 2,
    D = Down,
    South = Down,
    Left = 3,
    West = Left,
    East = 4,
    RIGHT = East,
    Center = 5,
}

public static class DirectionExtensions
{
    /// <summary>The direction as a unit vector on the ground plane (x, z); none and centre give zero.</summary>
    public static Vector2 ConvertToVector2XZ(this Direction direction)
    {
        switch (direction)
        {
            case Direction.Up: return new Vector2(0f, 1f);
            case Direction.Down: return new Vector2(0f, -1f);
            case Direction.Left: return new Vector2(-1f, 0f);
            case Direction.East: return new Vector2(1f, 0f);
            default: return Vector2.zero;
        }
    }
}

/// <summary>A named event queued on a world object, such as a talk.</summary>
public class InteractionEvent
{
    private readonly string _icon;

    public InteractionEvent(string str, bool isFake = false, string icon = "")
    {
        this.str = str;
        this.isFake = isFake;
        _icon = icon;
    }

    public string str;

    /// <summary>Fake events are shown but are not a real talk.</summary>
    public bool isFake;

    /// <summary>The icon shown over the object for this event.</summary>
    public string CustomIcon
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _icon;
    }
}

/// <summary>One key hint of an interaction.</summary>
public class InteractionInfo
{
    public InteractionInfo(string text)
    {
        this.text = text;
    }

    public string text;
}

/// <summary>The key hints an object shows.</summary>
public class InteractionInfos
{
    public List<InteractionInfo> list = new List<InteractionInfo>();

    public void Add(InteractionInfo info) => list.Add(info);
}

/// <summary>What happens when the player interacts with a world object; by default nothing.</summary>
public class WGOInteractionHandlerBase
{
    private readonly Wgo assignedWgo;

    public WGOInteractionHandlerBase(Wgo assignedWgo)
    {
        this.assignedWgo = assignedWgo;
    }

    protected Wgo AssignedWgo => assignedWgo;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool HasInteraction(PlayerController player) => false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool Interact(PlayerController player) => false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool HasInteraction2(PlayerController player) => false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool Interact2(PlayerController player) => false;

    /// <summary>The key hints to show for the object.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public InteractionInfos GetInteractionInfos() => FormInteractionInfo();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual InteractionInfos FormInteractionInfo() => new InteractionInfos();
}

/// <summary>A chest: it opens when interacted with.</summary>
public class ChestInteractionHandler : WGOInteractionHandlerBase
{
    public ChestInteractionHandler(Wgo assignedWgo)
        : base(assignedWgo)
    {
    }

    /// <summary>Whether the chest is open.</summary>
    public bool IsOpen { get; private set; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool HasInteraction(PlayerController player) => player != null && AssignedWgo != null;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool Interact(PlayerController player)
    {
        if (!HasInteraction(player))
        {
            return false;
        }

        IsOpen = true;
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override InteractionInfos FormInteractionInfo()
    {
        InteractionInfos infos = new InteractionInfos();
        infos.Add(new InteractionInfo("open"));
        return infos;
    }
}

/// <summary>A zombie the player can put what is carried overhead onto.</summary>
public class ZombieDropInteractionHandler : WGOInteractionHandlerBase
{
    public ZombieDropInteractionHandler(Wgo assignedWgo)
        : base(assignedWgo)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool HasInteraction(PlayerController player) =>
        player != null && AssignedWgo?.Data != null && MainGame.PlayerData?.overheadItem != null;

    /// <summary>Moves the item carried overhead into the zombie's inventory.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool Interact(PlayerController player)
    {
        if (!HasInteraction(player))
        {
            return false;
        }

        Item item = MainGame.PlayerData.overheadItem;
        MainGame.PlayerData.RemoveOverheadItem(item);
        WgoData zombie = AssignedWgo.Data;
        if (zombie.inventory == null)
        {
            zombie.inventory = Inventory.Create(1, false, null, zombie.UniqueId.Id, zombie.id);
        }

        zombie.inventory.AddItemToInventory(item, null);
        return true;
    }
}

/// <summary>The view of a world object; it stands where its data is, with its widgets in its bubble.</summary>
public class Wgo : MonoBehaviour, IBubbleDrawable
{
    private bool wgoPartsLoaded;
    private Color _tint = Color.white;
    private float _tintAmount;

    public WgoData Data { get; private set; }

    /// <summary>The definition id of the object shown.</summary>
    public string Id => Data?.id;

    public WGOInteractionHandlerBase InteractionHandler { get; set; }

    public WgoPart MainWgoPart { get; private set; }

    public List<WgoPart> AdditionalWgoParts { get; } = new List<WgoPart>();

    /// <summary>Shows <paramref name="data"/> with this view, with a part for the object itself.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init(WgoData data)
    {
        Data = data;
        data.View = this;
        gameObject.name = data.id;
        transform.position = data.Position;
        InteractionHandler ??= data.Definition?.interactionType == WGODef.InteractionType.Chest
            ? new ChestInteractionHandler(this)
            : new WGOInteractionHandlerBase(this);
        RefreshVisuals(true);
    }

    private void Update()
    {
        if (Data != null)
        {
            transform.position = Data.Position;
        }
    }

    private void OnDestroy()
    {
        if (Data != null && Data.View == this)
        {
            Data.View = null;
        }
    }

    /// <summary>Tints the object, as when the player points at it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetSelectionTint(Color color, float amount)
    {
        _tint = color;
        _tintAmount = amount;
    }

    /// <summary>The widgets shown over the object; a plain object shows none.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<LazyBearTechnology.LazyWidgetDataBase> GetWidgetData() => new List<LazyBearTechnology.LazyWidgetDataBase>();

    public SGuid BubbleDrawableUniqueId => Data?.UniqueId;

    public List<LazyBearTechnology.LazyWidgetDataBase> BubbleDrawableWidgets => GetWidgetData();

    public Vector3 BubbleDrawablePosition => transform.position;

    private void DeInitVisualBindings()
    {
        _tint = Color.white;
        _tintAmount = 0f;
    }

    private void ReleaseWgoPartsToPool()
    {
        if (MainWgoPart != null)
        {
            WgoPartPool.Release(MainWgoPart);
        }

        foreach (WgoPart part in AdditionalWgoParts)
        {
            if (part != null)
            {
                WgoPartPool.Release(part);
            }
        }

        MainWgoPart = null;
        AdditionalWgoParts.Clear();
    }

    /// <summary>Puts the object's parts on it again when they are not there.</summary>
    private void RefreshVisuals(bool force)
    {
        if (Data == null || (wgoPartsLoaded && !force))
        {
            return;
        }

        if (MainWgoPart == null)
        {
            MainWgoPart = WgoPartPool.Take(WgoPartPool.GetAddressableKey(Data.id), transform);
        }

        wgoPartsLoaded = true;
    }
}

/// <summary>The state a part shows: its variation and rotation.</summary>
public class WgoPartState
{
    public string variationId = "";

    public int rotationIndex;
}

/// <summary>The saved data of one part on an object.</summary>
public class WgoPartData
{
    public string id;

    public string variationId = "";

    public int rotationIndex;

    /// <summary>The key of a variation and rotation in the baked data; the same for the same state.</summary>
    public static int GetStateHash(string variationId, int rotationIndex)
    {
        unchecked
        {
            int hash = (int)2166136261;
            foreach (char c in variationId ?? "")
            {
                hash = (hash ^ c) * 16777619;
            }

            return hash * 31 + rotationIndex;
        }
    }
}

/// <summary>One look of a part, for a variation and rotation.</summary>
public class WgoPartVariation
{
    public string variationId = "";

    public int rotationIndex;

    public GameObject gameObject;

    public bool mirror;

    public bool isDefault;

    public List<string> customEvents = new List<string>();
}

/// <summary>A piece of an object's view.</summary>
public class WgoPart : MonoBehaviour
{
    private List<Collider> interactableColliders = new List<Collider>();
    private List<DockPoint> dockPoints = new List<DockPoint>();
    private List<Object3D> cachedObjects3D = new List<Object3D>();
    private ZombieWgoData _zombie;

    public WgoPartData WgoPartData { get; set; }

    /// <summary>The pool key the part was taken under.</summary>
    public string PooledAddressableKey { get; set; }

    public List<WgoPartVariation> Variations { get; } = new List<WgoPartVariation>();

    public List<DockPoint> DockPoints => dockPoints;

    /// <summary>Dresses the part for the zombie it shows.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetupZombieSkin(ZombieWgoData zombieWgoData) => _zombie = zombieWgoData;

    /// <summary>Shows the variation of the state and hides the others.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ApplyWgoPartState(WgoPartState state)
    {
        if (WgoPartData != null && state != null)
        {
            WgoPartData.variationId = state.variationId;
            WgoPartData.rotationIndex = state.rotationIndex;
        }

        WgoPartVariation shown = Variations.FirstOrDefault(v => state != null
                && v.variationId == state.variationId && v.rotationIndex == state.rotationIndex)
            ?? Variations.FirstOrDefault(v => v.isDefault);
        foreach (WgoPartVariation variation in Variations)
        {
            if (variation.gameObject != null)
            {
                variation.gameObject.SetActive(false);
            }
        }

        if (shown?.gameObject != null)
        {
            shown.gameObject.SetActive(true);
        }
    }
}

/// <summary>Keeps part views for reuse, by key.</summary>
public class WgoPartPool : MonoBehaviour
{
    private const string _keyPrefix = "Assets/AddressableAssets/WGOs/";
    private const string _keySuffix = ".prefab";

    private static WgoPartPool _instance;

    private Dictionary<string, Stack<WgoPart>> pools = new Dictionary<string, Stack<WgoPart>>();
    private Dictionary<string, AsyncOperationHandle<GameObject>> loadedHandles =
        new Dictionary<string, AsyncOperationHandle<GameObject>>();

    private void Awake() => _instance = this;

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>The addressable key of an object's prefab.</summary>
    public static string GetAddressableKey(string assetId) => _keyPrefix + assetId + _keySuffix;

    /// <summary>The load of a part prefab; a key loaded before gives its handle, others a handle to nothing, since no assets are loaded here.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public AsyncOperationHandle<GameObject> LoadPrefabAsync(string addressableKey) =>
        loadedHandles.TryGetValue(addressableKey, out AsyncOperationHandle<GameObject> handle) ? handle : default;

    /// <summary>Makes sure each key has at least the given number of idle parts.</summary>
    public UniTask EnsureIdleCountsAsync(Dictionary<string, int> counts)
    {
        foreach (KeyValuePair<string, int> count in counts)
        {
            Stack<WgoPart> idle = Idle(count.Key);
            while (idle.Count < count.Value)
            {
                WgoPart part = NewPart(count.Key, transform);
                part.gameObject.SetActive(false);
                idle.Push(part);
            }
        }

        return default;
    }

    internal static WgoPart Take(string key, Transform parent)
    {
        WgoPart part = null;
        if (_instance != null && _instance.Idle(key).Count > 0)
        {
            part = _instance.Idle(key).Pop();
        }

        part ??= NewPart(key, parent);
        part.transform.SetParent(parent, false);
        part.gameObject.SetActive(true);
        return part;
    }

    internal static void Release(WgoPart part)
    {
        if (_instance == null || part.PooledAddressableKey == null)
        {
            UnityEngine.Object.Destroy(part.gameObject);
            return;
        }

        part.gameObject.SetActive(false);
        part.transform.SetParent(_instance.transform, false);
        _instance.Idle(part.PooledAddressableKey).Push(part);
    }

    private Stack<WgoPart> Idle(string key)
    {
        if (!pools.TryGetValue(key, out Stack<WgoPart> idle))
        {
            pools[key] = idle = new Stack<WgoPart>();
        }

        return idle;
    }

    /// <summary>A copy of the key's loaded prefab, or a bare part when the load gives nothing.</summary>
    private static WgoPart NewPart(string key, Transform parent)
    {
        GameObject prefab = LazyBearTechnology.LazySingleton<WgoPartPool>.Instance.LoadPrefabAsync(key).Result;
        GameObject view = prefab != null ? UnityEngine.Object.Instantiate(prefab, parent) : new GameObject(key);
        view.transform.SetParent(parent, false);
        WgoPart part = view.GetComponent<WgoPart>() ?? view.AddComponent<WgoPart>();
        part.PooledAddressableKey = key;
        part.WgoPartData = new WgoPartData { id = key };
        return part;
    }
}

/// <summary>What is known about a part ahead of time, by state: its footprint, docks, map points and chunk bounds.</summary>
public class WgoPartBakedData
{
    // The lookups by state, copied from the data written; cleared, they are copied again on the next write.
    private Dictionary<int, Rect> variationCollisionBoundsRectDict = new Dictionary<int, Rect>();
    private Dictionary<int, List<DockPointData.Baked>> variationDockPointsDict = new Dictionary<int, List<DockPointData.Baked>>();
    private readonly Dictionary<int, Rect> _collisionBoundsRects = new Dictionary<int, Rect>();
    private readonly Dictionary<int, List<DockPointData.Baked>> _dockPoints = new Dictionary<int, List<DockPointData.Baked>>();
    private readonly Dictionary<int, List<GDPointBakedData>> _gdPoints = new Dictionary<int, List<GDPointBakedData>>();
    private ChunkBoundsData _chunkBounds;

    public WgoPartBakedData(string assetId)
    {
        this.assetId = assetId;
    }

    public string assetId;

    public void SetCollisionBoundsRect(Rect rect, int stateHash)
    {
        _collisionBoundsRects[stateHash] = rect;
        variationCollisionBoundsRectDict = new Dictionary<int, Rect>(_collisionBoundsRects);
    }

    public void SetDockPointsData(List<DockPointData.Baked> dockPoints, int stateHash)
    {
        _dockPoints[stateHash] = dockPoints;
        variationDockPointsDict = new Dictionary<int, List<DockPointData.Baked>>(_dockPoints);
    }

    public void SetGDPointsBakedData(List<GDPointBakedData> points, int stateHash) => _gdPoints[stateHash] = points;

    public void SetChunkBounds(ChunkBoundsData bounds) => _chunkBounds = bounds;

    /// <summary>A map point a part brings, relative to the part.</summary>
    public class GDPointBakedData
    {
        public string id;

        public string customTag;

        public Direction direction;

        public Vector3 localPosition;

        public string transitToGdPointId;

        public string worldIdToTransit;

        public bool enabled;
    }

    /// <summary>The bounds a part takes in the world's chunks: its body and its look.</summary>
    public struct ChunkBoundsData
    {
        public ChunkBoundsData(Bounds bounds, Bounds visualBounds)
        {
            this.bounds = bounds;
            this.visualBounds = visualBounds;
        }

        public Bounds bounds;

        public Bounds visualBounds;
    }
}

/// <summary>The baked data of every part, by asset id.</summary>
public class WgoPartBakedDataCollection
{
    private Dictionary<string, WgoPartBakedData> cachedData = new Dictionary<string, WgoPartBakedData>();

    /// <summary>Makes sure the lookup by asset id is there to be read.</summary>
    public void LoadCache() => cachedData ??= new Dictionary<string, WgoPartBakedData>();

    /// <summary>Puts the part's data in, in place of any earlier data for its asset.</summary>
    public void AddOrUpdate(WgoPartBakedData data)
    {
        LoadCache();
        cachedData[data.assetId] = data;
    }
}

/// <summary>A spot on a part where a zombie or a cart docks.</summary>
public class DockPoint : MonoBehaviour
{
    public Direction direction;
}

public class DockPointData
{
    /// <summary>A dock point as baked: where it is on its part and which way it faces.</summary>
    public class Baked
    {
        public Baked(DockPoint dockPoint)
        {
            localPosition = dockPoint.transform.localPosition;
            direction = dockPoint.direction;
        }

        public Vector3 localPosition;

        public Direction direction;
    }
}

/// <summary>A slot on a part where something can be built.</summary>
public class BuildArea : MonoBehaviour
{
    private string id;
    private Collider collider;

    public bool foprceShowAsBuffAreaForPointerPlacement;
}

/// <summary>A 3D piece of a view.</summary>
public class Object3D : MonoBehaviour
{
}

public class Object3DMesh : Object3D
{
    /// <summary>The shader property ids of the selection tint.</summary>
    public static readonly int matIdSelectionTintColor = 1;

    public static readonly int matIdSelectionTintAmount = 2;
}

/// <summary>The view of an item lying on the ground or carried overhead, as a mesh.</summary>
public class DropViewAtomMesh : MonoBehaviour
{
    private List<DropViewAtomMeshElement> elements = new List<DropViewAtomMeshElement>();
    private DropViewAtomMeshElement defaultElement;

    public bool isOverhead;
}

public class DropViewAtomMeshElement : MonoBehaviour
{
}

/// <summary>The view of an item lying on the ground, as a sprite.</summary>
public class DropViewAtomSprite : MonoBehaviour
{
    private SpriteRenderer itemSprite;
}

/// <summary>The animation parts of a view.</summary>
public class AnimationComponentBase : MonoBehaviour
{
    /// <summary>The trigger that sends an animator back to idle.</summary>
    public const string RESET_TO_IDLE_TRIGGER = "reset_to_idle";
}

/// <summary>The cameras of the game.</summary>
public class CameraSystem : MonoBehaviour
{
    public static CameraSystem Instance { get; private set; }

    /// <summary>The camera the world is seen through.</summary>
    public GameCamera MainCamera { get; set; }

    private void Awake() => Instance = this;

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}

/// <summary>One of the game's cameras, on the object of its engine camera.</summary>
public class GameCamera : MonoBehaviour
{
    public Camera Camera => GetComponent<Camera>();
}

/// <summary>Loads an animator's controller from the game's assets.</summary>
public class AssetReferenceAnimator : MonoBehaviour
{
}
