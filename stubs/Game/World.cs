// Stand-in for the game's world data: scenes with the items dropped in them, the day clock
// (EnvironmentData, EnvironmentEngine) and the game's constants.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WorldData
{
    public List<GameSceneData> gameSceneDataList = new List<GameSceneData>();

    public GameSceneData GetGameSceneDataById(string id) => gameSceneDataList.FirstOrDefault(s => s.id == id);
}

public class GameSceneData
{
    public string id;
    public List<DropData> droppedItems = new List<DropData>();

    public void RemoveDrop(DropData drop) => droppedItems.Remove(drop);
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
    public int CurrentDayNumber = 1;
    public float TimeOfDay = 0.25f;
}

public class EnvironmentEngine : MonoBehaviour
{
    public static EnvironmentEngine Instance { get; private set; }

    public bool IsPaused { get; set; }

    private void Awake() => Instance = this;

    public void SetTimeOfDay(float timeOfDay) => MainGame.Instance.GameSave.environmentData.TimeOfDay = timeOfDay;
}

public class ConstDef
{
    public static readonly Dictionary<string, ConstDef> All = new Dictionary<string, ConstDef>();

    public int IntValue;

    public static ConstDef Get(string id) => All.TryGetValue(id, out ConstDef def) ? def : null;
}
