// Stand-in for the game's MainGame, GameSave, PlayerData, PlayerController and GlobalEventsSystem
// (the game's own assembly is not available here): plain state holders; starting a game raises
// GameStarted, and leaving destroys MainGame.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class MainGame : MonoBehaviour
{
    public static MainGame Instance { get; private set; }

    public static PlayerData PlayerData => Instance?.GameSave?.playerData;
    public static WorldData WorldData => Instance?.GameSave?.worldData;
    public static PlayerController PlayerController { get; set; }

    public GameSave GameSave { get; private set; }

    /// <summary>Raised once a new or continued game is ready to play.</summary>
    public event Action GameStarted;

    private void Awake() => Instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() => GameStarted += () => Debug.Log("MainGame|The game has started.");

    /// <summary>Makes a fresh save in its first scene and starts it.</summary>
    public void CreateGameSaveAndStart()
    {
        var save = new GameSave();
        save.worldData.gameSceneDataList.Add(new GameSceneData { id = save.playerData.currentGameSceneId });
        Begin(save);
    }

    public void ContinueGame(SaveSlotData slot, GameSave save) => Begin(save);

    private void Begin(GameSave save)
    {
        GameSave = save;
        if (PlayerController == null) PlayerController = new GameObject("Player").AddComponent<PlayerController>();
        PlayerController.MovablePosition = save.playerData.position ?? Vector3.zero;
        GameStarted?.Invoke();
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }
}

public class SaveSlotData
{
    public string saveDateTime;
}

public class GameSave
{
    public PlayerData playerData = new PlayerData();
    public WorldData worldData = new WorldData();
    public EnvironmentData environmentData = new EnvironmentData();
}

public class PlayerData
{
    public string currentGameSceneId = "graveyard";
    public Vector3? position;
    public InventoryComponent Inventory = new InventoryComponent();
}

public class InventoryComponent
{
    public InventoryData Data = new InventoryData();
}

public class InventoryData
{
    public List<Item> Inventory = new List<Item>();
}

public class PlayerController : MonoBehaviour
{
    public Vector3 MovablePosition { get; set; }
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
