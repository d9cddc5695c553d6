// Stand-in for the game's MainGame, its save (GameSave, SaveSlotData, the player's PlayerData and
// the save's systems) and GlobalEventsSystem: plain state holders. Starting a new or continued game
// prepares the save, puts the player and the scene's managers in place, shows the objects of the
// player's scene and raises GameStarted;
// saving writes the GameSave into its slot's file through the game's serializer; each frame the stations' crafts tick and the world's objects take a step of their walks; leaving destroys MainGame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Sirenix.Serialization;
using UnityEngine;

public class MainGame : MonoBehaviour
{
    public static MainGame Instance { get; private set; }

    public static PlayerData PlayerData => Instance?.GameSave?.playerData;
    public static WorldData WorldData => Instance?.GameSave?.worldData;
    public static PlayerController PlayerController { get; set; }

    public GameSave GameSave { get; private set; }

    /// <summary>Runs the villagers' days: where they go and what they do there.</summary>
    public NPCLifeSimulator npcLifeSimulator = new NPCLifeSimulator();

    /// <summary>Raised once a new or continued game is ready to play.</summary>
    public event Action GameStarted;

    private void Awake() => Instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() => GameStarted += () => Debug.Log("MainGame|The game has started.");

    /// <summary>Makes a fresh save in its first scene and starts it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateGameSaveAndStart()
    {
        var save = new GameSave();
        save.worldData.gameSceneDataList.Add(new GameSceneData { id = save.playerData.currentGameSceneId });
        Begin(save);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ContinueGame(SaveSlotData saveSlotData, GameSave gameSave) => Begin(gameSave);

    /// <summary>The folder the save slots are written to.</summary>
    public static string SavesFolder => Path.Combine(Application.persistentDataPath, "Saves");

    public static string SavePath(SaveSlotData slot) => Path.Combine(SavesFolder, slot.slotName + ".sav");

    /// <summary>Writes the game's save into the slot's file, stamped with the time it was written.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SaveGame(SaveSlotData slot)
    {
        slot.saveDateTime = DateTime.Now.ToString(CultureInfo.CurrentCulture);
        slot.serializedCulture = CultureInfo.CurrentCulture.Name;
        Directory.CreateDirectory(SavesFolder);
        File.WriteAllBytes(SavePath(slot), SerializationUtility.SerializeValue(GameSave, DataFormat.Binary));
    }

    /// <summary>Reads the slot's save back from its file, as the load menu does before continuing it.</summary>
    public static GameSave LoadGameSave(SaveSlotData slot) =>
        SerializationUtility.DeserializeValue<GameSave>(File.ReadAllBytes(SavePath(slot)), DataFormat.Binary);

    private void Begin(GameSave save)
    {
        GameSave = save;
        save.PrepareForGame();
        if (PlayerController == null) PlayerController = new GameObject("Player").AddComponent<PlayerController>();
        PlayerController.MovablePosition = save.playerData.position ?? Vector3.zero;
        if (AstarPath.active == null) new GameObject("Pathfinding").AddComponent<AstarPath>();
        if (EnvironmentEngine.Instance == null) new GameObject("Environment").AddComponent<EnvironmentEngine>();
        if (WgoDataScriptsManager.Instance == null) new GameObject("WgoDataScriptsManager").AddComponent<WgoDataScriptsManager>();
        // The game's audio, its gameplay playlist playing; the stand-in has no music, so the playlist holds no tracks.
        if (FindObjectsByType<LazyBearTechnology.LazyAudio>(FindObjectsInactive.Include, FindObjectsSortMode.None).Length == 0)
        {
            var gameplay = new GameObject("gameplay").AddComponent<LazyBearTechnology.PlaylistController>();
            gameplay.Initialize(new LazyBearTechnology.Playlist { id = "gameplay", loop = true });
            gameplay.transform.SetParent(new GameObject("Audio").AddComponent<LazyBearTechnology.LazyAudio>().transform);
            LazyBearTechnology.LazyAudio.GetPlaylistControllers().Add(gameplay);
            LazyBearTechnology.LazyAudio.PlayPlaylist("gameplay");
        }
        LazyBearTechnology.LazyUI.Init();
        // The player's scene is loaded: its objects are shown.
        foreach (WgoData data in save.worldData.GetGameSceneDataById(save.playerData.currentGameSceneId)?.wgoDataList.Where(data => data != null && data.View == null).ToList() ?? new List<WgoData>())
        {
            new GameObject(data.id).AddComponent<Wgo>().Init(data);
        }

        GameStarted?.Invoke();
    }

    /// <summary>The villagers' days go on, zombies see to their work, crafts tick and every world object on a walk takes its step.</summary>
    private void Update()
    {
        if (GameSave == null)
        {
            return;
        }

        npcLifeSimulator.Tick(Time.deltaTime);
        foreach (WgoData data in GameSave.worldData.Cache.wgoDataByUidCache.Values.ToList())
        {
            (data as ZombieWgoData)?.UpdateBehaviour();
            data.CraftComponent?.Tick(data);
            data.MovementComponent?.Tick(Time.deltaTime);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }
}

public class SaveSlotData
{
    public string saveDateTime;
    public string slotName;

    /// <summary>The name of the culture the slot's date was written in.</summary>
    public string serializedCulture;
}

public class GameSave
{
    public PlayerData playerData = new PlayerData();
    public WorldData worldData = new WorldData();
    public EnvironmentData environmentData = new EnvironmentData();
    public NPCLifeSimulatorData npcLifeSimulatorData = new NPCLifeSimulatorData();
    public KnowledgeSystem knowledgeSystem = new KnowledgeSystem();
    public QuestSystemData questSystemData = new QuestSystemData();
    public PerkSystemData perkSystemData = new PerkSystemData();
    public CraftSystemData craftSystemData = new CraftSystemData();
    public ConveyorSystemData conveyorSystemData = new ConveyorSystemData();
    public VendorSystem vendorSystem = new VendorSystem();
    public TownSystem townSystem = new TownSystem();

    /// <summary>Readies the loaded save for play: the world's lookup of objects is built afresh and the quests are readied.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PrepareForGame()
    {
        worldData.RebuildCache();
        questSystemData.PrepareForGame();
    }
}

/// <summary>The perks the player has on.</summary>
public class PerkSystemData
{
    public List<PerkData> activePerks = new List<PerkData>();
}

/// <summary>The crafts going on at stations, with the zombies working them.</summary>
public class CraftSystemData
{
    public List<ZombieCraftActivity> zombieCraftActivities = new List<ZombieCraftActivity>();
}

/// <summary>The conveyors' work, with the zombies working them.</summary>
public class ConveyorSystemData
{
    public List<ZombieCraftActivity> zombieCraftActivities = new List<ZombieCraftActivity>();
}

/// <summary>Every vendor of the world.</summary>
public class VendorSystem
{
    public List<Vendor> vendors = new List<Vendor>();
}

/// <summary>The player's side of the save: where the player is and what the player holds.</summary>
public class PlayerData
{
    private readonly Dictionary<string, float> _res = new Dictionary<string, float>();
    private readonly Dictionary<string, float> _npcRep = new Dictionary<string, float>();
    private List<Item> overheadItems = new List<Item>();
    private Item _interactingItem;

    public string currentGameSceneId = "graveyard";
    public Vector3? position;
    public Inventory inventory = new Inventory(new Item("player_inventory", 1), 20, false, null);

    /// <summary>The items pinned to the hotbar, by id; an empty slot is an empty string.</summary>
    public string[] pinnedItems = new string[10];

    public Inventory Inventory => inventory;

    /// <summary>Everything carried overhead, first picked up first.</summary>
    public IReadOnlyList<Item> OverheadItems => overheadItems;

    /// <summary>The item carried overhead on top, or null.</summary>
    public Item overheadItem => overheadItems.Count > 0 ? overheadItems[overheadItems.Count - 1] : null;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddOverheadItem(Item item)
    {
        if (item != null && !item.IsEmpty)
        {
            overheadItems.Add(item);
        }
    }

    /// <summary>Puts the item down from overhead onto the ground where the player stands.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DropOverheadItem(Item item)
    {
        if (item == null || !overheadItems.Remove(item))
        {
            return;
        }

        Vector3 at = MainGame.PlayerController != null ? MainGame.PlayerController.MovablePosition : position ?? Vector3.zero;
        MainGame.WorldData?.GetGameSceneDataById(currentGameSceneId)?.droppedItems.Add(new DropData(item, at, currentGameSceneId));
    }

    /// <summary>Takes the item from overhead without putting it anywhere.</summary>
    public void RemoveOverheadItem(Item item) => overheadItems.Remove(item);

    /// <summary>The item the player is using on what is in front of them.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetInteractingItem(Item item) => _interactingItem = item;

    /// <summary>The player's amount of one of their resources (money, tech points, ...); 0 when they have none.</summary>
    public float GetRes(string id) => _res.TryGetValue(id, out float held) ? held : 0f;

    public void AddRes(string id, float value) => _res[id] = (_res.TryGetValue(id, out float held) ? held : 0f) + value;

    /// <summary>Adds every resource of <paramref name="res"/>.</summary>
    public void AddRes(GameRes res)
    {
        foreach ((string id, float value) in Atoms(res))
        {
            AddRes(id, value);
        }
    }

    /// <summary>Sets every resource of <paramref name="res"/> to its amount there.</summary>
    public void SetRes(GameRes res)
    {
        foreach ((string id, float value) in Atoms(res))
        {
            _res[id] = value;
        }
    }

    public void AddNPCRep(string npcId, float value) =>
        _npcRep[npcId] = (_npcRep.TryGetValue(npcId, out float held) ? held : 0f) + value;

    /// <summary>
    /// The resources a GameRes lists. GameRes belongs to the balance, so its list and each atom's
    /// type and value are read by those names.
    /// </summary>
    private static IEnumerable<(string id, float value)> Atoms(GameRes res)
    {
        if (res == null || Member(res, "List") is not System.Collections.IEnumerable atoms)
        {
            yield break;
        }

        foreach (object atom in atoms)
        {
            if (atom != null && Member(atom, "type") is string id)
            {
                yield return (id, Convert.ToSingle(Member(atom, "value") ?? 0f));
            }
        }
    }

    private static object Member(object owner, string name)
    {
        Type type = owner.GetType();
        return type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public)?.GetValue(owner)
            ?? type.GetField(name, BindingFlags.Instance | BindingFlags.Public)?.GetValue(owner);
    }
}

/// <summary>A place that holds items: its items are the inventory of its <see cref="Data"/> item.</summary>
public class Inventory
{
    [Newtonsoft.Json.JsonProperty]
    private int _size;

    [Newtonsoft.Json.JsonProperty]
    private bool _unlimited;

    [Newtonsoft.Json.JsonProperty]
    private WhiteListItemFilter _filter;

    [Newtonsoft.Json.JsonConstructor]
    private Inventory()
    {
    }

    internal Inventory(Item data, int size, bool unlimited, WhiteListItemFilter filter)
    {
        Data = data;
        _size = size;
        _unlimited = unlimited;
        _filter = filter;
    }

    /// <summary>The item whose inventory holds this inventory's items.</summary>
    public Item Data;

    public event Action<List<Item>> OnItemsAdd;
    public event Action<List<Item>> OnItemsRemove;

    /// <summary>A new inventory of <paramref name="size"/> slots that takes only what the filter lets in.</summary>
    public static Inventory Create(int size, bool unlimited, WhiteListItemFilter filter, string ownerId, string nameKey) =>
        new Inventory(new Item(nameKey ?? ownerId ?? "inventory", 1) { InventorySize = size }, size, unlimited, filter);

    /// <summary>Puts the item in a free slot, when one is free and the filter lets it in.</summary>
    public bool AddItemToInventory(Item item, List<Item> added)
    {
        if (item == null || item.IsEmpty || (_filter != null && !_filter.itemsIds.Contains(item.id)
            && !_filter.groupsIds.Intersect(item.Definition?.groupsIds ?? new List<string>()).Any())
            || (!_unlimited && Data.Inventory.Count >= _size))
        {
            return false;
        }

        Data.Inventory.Add(item);
        added?.Add(item);
        OnItemsAdd?.Invoke(new List<Item> { item });
        return true;
    }

    /// <summary>Takes up to <paramref name="count"/> of the item out of the stacks that hold it, then out of the bags; how many were taken.</summary>
    public int RemoveItems(string itemId, int count)
    {
        int taken = 0;
        foreach (Item stack in Data.Inventory.Where(item => item != null && item.id == itemId).ToList())
        {
            int take = Math.Min(count - taken, stack.Count);
            stack.Count -= take;
            taken += take;
            if (stack.Count == 0) RemoveItemFromInventory(stack);
            if (taken == count) break;
        }

        foreach (Item held in Data.Inventory.Where(item => item != null))
        {
            taken += TakeOut(held.Inventory, count - taken);
        }

        return taken;

        // Takes up to wanted of the item out of a bag's contents, bags in it included; how many were taken.
        int TakeOut(List<Item> items, int wanted)
        {
            int got = 0;
            foreach (Item item in items.Where(item => item != null).ToList())
            {
                int take = item.id == itemId ? Math.Min(wanted - got, item.Count) : 0;
                item.Count -= take;
                got += take + TakeOut(item.Inventory, wanted - got - take);
                if (take > 0 && item.Count == 0) items.Remove(item);
            }

            return got;
        }
    }

    /// <summary>Takes the item out; false when it was not in.</summary>
    public bool RemoveItemFromInventory(Item item)
    {
        if (!Data.Inventory.Remove(item))
        {
            return false;
        }

        OnItemsRemove?.Invoke(new List<Item> { item });
        return true;
    }
}

public class GlobalEventsSystem
{
    /// <summary>Everyone who hears the game's triggers.</summary>
    public static event Action<Event.Type, string> Triggered;

    /// <summary>Fires one of the game's triggers (a craft done, a fight won, sleep, ...).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void FireTrigger(Event.Type type, string id) => Triggered?.Invoke(type, id);

    public class Event
    {
        public enum Type
        {
            QEventCraftDone,
            QEventConstructionBuilded,
            QEventEnterZoneTag,
            QEventWorldZones,
            QEventFightWin,
            QEventSleep,
            QEventItemUsage,
        }
    }
}
