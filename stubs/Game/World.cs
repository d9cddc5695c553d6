// Stand-in for the game's world data: the game scenes with their objects (WgoData), the items
// dropped in them and their zones, the map points (GdPointsData), the day clock (EnvironmentData,
// EnvironmentEngine), the town, the vendors and the game's constants. Plain lists and lookups:
// objects are added to, moved between and removed from scenes as asked, and found by unique id;
// the day clock runs unless paused.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class WorldData
{
    public List<GameSceneData> gameSceneDataList = new List<GameSceneData>();

    /// <summary>Every map point of the world.</summary>
    public GdPointsData gdPointsData = new GdPointsData();

    /// <summary>The lookup of the world's objects by unique id.</summary>
    public WorldDataCache Cache { get; } = new WorldDataCache();

    public GameSceneData GetGameSceneDataById(string id) => gameSceneDataList.FirstOrDefault(s => s.id == id);

    /// <summary>The object with that unique id, in whichever scene it is, or null.</summary>
    public WgoData GetWgoData(SGuid uniqueId)
    {
        if (uniqueId is null)
        {
            return null;
        }

        if (Cache.wgoDataByUidCache.TryGetValue(uniqueId, out WgoData data))
        {
            return data;
        }

        // An object put straight into a scene's list is found there and remembered.
        data = gameSceneDataList.SelectMany(scene => scene.wgoDataList).FirstOrDefault(wgo => wgo?.UniqueId == uniqueId);
        if (data != null)
        {
            Cache.wgoDataByUidCache[uniqueId] = data;
        }

        return data;
    }

    /// <summary>Every object of the world made from the definition <paramref name="id"/>.</summary>
    public List<WgoData> GetWgoDataList(string id) =>
        gameSceneDataList.SelectMany(scene => scene.wgoDataList).Where(wgo => wgo != null && wgo.id == id).ToList();

    /// <summary>
    /// Puts a new object of the definition <paramref name="id"/> into the scene <paramref name="sceneId"/>;
    /// false when there is no such scene. With <paramref name="addWgoHere"/> it is shown at once.
    /// </summary>
    public bool AddWgoData(string id, Vector3 position, string sceneId, string customTag, out WgoData wgoData, bool addWgoHere)
    {
        wgoData = null;
        GameSceneData scene = GetGameSceneDataById(sceneId);
        if (scene == null || string.IsNullOrEmpty(id))
        {
            return false;
        }

        wgoData = new WgoData(id, position, sceneId) { CustomTag = customTag };
        // An object whose definition has slots gets its inventory, taking what the definition's whitelist lets in.
        WGODef def = GameBalance.Me?.GetDataOrNull<WGODef>(id);
        if (def?.inventorySize > 0) wgoData.inventory = Inventory.Create(def.inventorySize, false, def.inventoryWhiteList, wgoData.UniqueId.Id, id);
        scene.wgoDataList.Add(wgoData);
        Cache.wgoDataByUidCache[wgoData.UniqueId] = wgoData;
        // A villager joins the life simulator group its definition names.
        LifeSimGroupOf(wgoData)?.AddWgoToGroup(wgoData);
        if (addWgoHere)
        {
            new GameObject(id).AddComponent<Wgo>().Init(wgoData);
        }

        return true;
    }

    private static NPCGroupPointOfInterestData LifeSimGroupOf(WgoData wgoData) =>
        MainGame.Instance?.GameSave?.npcLifeSimulatorData.GetGroupById(GameBalance.Me?.GetDataOrNull<WGODef>(wgoData.MovableObjectId)?.npcLifeSimGroup);

    /// <summary>Takes the object out of its scene; its view goes with it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveWgoDataFromGameScene(WgoData wgoData, bool clearCraftComponent)
    {
        if (wgoData == null)
        {
            return;
        }

        foreach (GameSceneData scene in gameSceneDataList)
        {
            scene.wgoDataList.Remove(wgoData);
        }

        Cache.wgoDataByUidCache.Remove(wgoData.UniqueId);
        LifeSimGroupOf(wgoData)?.RemoveWgoFromGroup(wgoData);
        if (clearCraftComponent)
        {
            wgoData.CraftComponent = null;
        }

        if (wgoData.View != null)
        {
            Object.Destroy(wgoData.View.gameObject);
            wgoData.View = null;
        }
    }

    /// <summary>Takes the object with that unique id out of the world.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveWgoDataFromGameScene(SGuid sGuid) => RemoveWgoDataFromGameScene(GetWgoData(sGuid), true);

    /// <summary>Moves the object into another scene, to <paramref name="position"/> there.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool MoveWgoDataToAnotherGameScene(WgoData wgoData, string sceneId, Vector3 position)
    {
        GameSceneData target = GetGameSceneDataById(sceneId);
        if (wgoData == null || target == null)
        {
            return false;
        }

        RemoveWgoDataFromGameScene(wgoData, false);
        wgoData.WorldId = sceneId;
        wgoData.Position = position;
        target.wgoDataList.Add(wgoData);
        Cache.wgoDataByUidCache[wgoData.UniqueId] = wgoData;
        return true;
    }

    /// <summary>Builds the lookup afresh from the scenes.</summary>
    internal void RebuildCache()
    {
        Cache.wgoDataByUidCache = new Dictionary<SGuid, WgoData>();
        foreach (GameSceneData scene in gameSceneDataList)
        {
            foreach (WgoData wgo in scene.wgoDataList.Where(wgo => wgo != null))
            {
                wgo.WorldId = scene.id;
                Cache.wgoDataByUidCache[wgo.UniqueId] = wgo;
            }
        }
    }
}

/// <summary>Lookups of the world kept for speed.</summary>
public class WorldDataCache
{
    // Built afresh from the scenes when a save is readied, so the save leaves it out.
    [System.NonSerialized]
    public Dictionary<SGuid, WgoData> wgoDataByUidCache = new Dictionary<SGuid, WgoData>();
}

public class GameSceneData
{
    public string id;
    public List<DropData> droppedItems = new List<DropData>();
    public List<WgoData> wgoDataList = new List<WgoData>();
    public List<WorldZoneData> worldZones = new List<WorldZoneData>();

    public void RemoveDrop(DropData drop) => droppedItems.Remove(drop);
}

/// <summary>A zone of a scene and the objects that count towards it.</summary>
public class WorldZoneData
{
    public string id;
    public List<SGuid> wgoDataList = new List<SGuid>();

    /// <summary>The objects that count towards the zone's quality in a way of their own.</summary>
    public List<SGuid> customQualityWgoDataList = new List<SGuid>();
}

public class DropData
{
    public DropData(Item item, Vector3 position, string sceneId)
    {
        Item = item;
        Position = position;
        SceneId = sceneId;
    }

    public Item Item { get; }
    public Vector3 Position { get; }
    public string SceneId { get; }
    public string Id => Item.id;
    public int Count => Item.Count;
}

public class EnvironmentData
{
    public int Day = 1;

    /// <summary>The weekday's number, 1 to 6, following the day.</summary>
    public int CurrentDayNumber => (Day - 1) % 6 + 1;
    public float TimeOfDay = 0.25f;

    /// <summary>The weather now (Clear, Rain, Storm, ...).</summary>
    public string weather = "Clear";
}

public class EnvironmentEngine : MonoBehaviour
{
    public static EnvironmentEngine Instance { get; private set; }

    public bool IsPaused
    {
        get;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set;
    }

    private void Awake() => Instance = this;

    /// <summary>Unless paused, the time of day runs a game minute a second; past midnight a new day begins.</summary>
    private void Update()
    {
        EnvironmentData data = MainGame.Instance?.GameSave?.environmentData;
        if (data == null || IsPaused)
        {
            return;
        }

        data.TimeOfDay += Time.deltaTime / (24f * 60f);
        if (data.TimeOfDay >= 1f)
        {
            data.TimeOfDay -= 1f;
            data.Day++;
        }
    }

    public void SetTimeOfDay(float timeOfDay) => MainGame.Instance.GameSave.environmentData.TimeOfDay = timeOfDay;
}

public class ConstDef
{
    // The weekdays' numbers, which EnvironmentData.CurrentDayNumber counts through.
    public static readonly Dictionary<string, ConstDef> All = new[] { "day_gluttony", "day_sloth", "day_lust", "day_envy", "day_pride", "day_wrath" }
        .Select((id, index) => (id, index)).ToDictionary(day => day.id, day => new ConstDef { IntValue = day.index + 1 });

    public int IntValue;

    public static ConstDef Get(string id) => All.TryGetValue(id, out ConstDef def) ? def : null;
}

/// <summary>The town: how good a place it is, which the buildings add to.</summary>
public class TownSystem
{
    private int quality;

    public int Quality
    {
        get => quality;
        set => quality = value;
    }
}

/// <summary>A trader and the goods they keep.</summary>
public class Vendor : ObjectLinkedToDefinition<WGODef>
{
    public Inventory inventory;
}

namespace World
{
    /// <summary>A zone of the world as shown in a scene.</summary>
    public class WorldZone
    {
    }
}

namespace WorldGeneric
{
    /// <summary>The world's data that is the same in every scene.</summary>
    public class WorldGenericData
    {
    }
}
