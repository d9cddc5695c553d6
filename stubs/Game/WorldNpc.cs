// Stand-in for the game's villager life simulator: its saved data (points of interest, groups of
// villagers with the points they share, the actions waiting for each villager and the animations
// they play at a point) and the simulator that rolls a villager's next point, walks them there
// when the action is due and marks their arrival. Villagers holding the life simulator's off flag
// are left alone.
using System.Collections.Generic;
using System.Linq;

// A private field below is read by name (reflection) by the mods.
#pragma warning disable CS0169, CS0414, CS0649

public enum NPCLifeSimulatorActionType
{
    Move,
    Walk,
    LifeAction,
}

/// <summary>What the life simulator will do next with a villager, and in how long.</summary>
public class NPCLifeSimulatorActionData
{
    public NPCLifeSimulatorActionData(SGuid wgoId, float remainingTimeToAction, NPCLifeSimulatorActionType actionType)
    {
        WgoId = wgoId;
        RemainingTimeToAction = remainingTimeToAction;
        ActionType = actionType;
    }

    public SGuid WgoId { get; }

    public float RemainingTimeToAction { get; set; }

    public NPCLifeSimulatorActionType ActionType { get; }
}

/// <summary>The animation a villager plays at the point they stand at.</summary>
public class NPCPointOfInterestAnimationData
{
    public NPCPointOfInterestAnimationData(SGuid wgoId, string trigger)
    {
        WgoId = wgoId;
        this.trigger = trigger;
    }

    public SGuid WgoId { get; }

    public string trigger;
}

/// <summary>A place a villager can go to and stay at, one villager at a time.</summary>
public class NPCPointOfInterestData
{
    private SGuid occupiedBy;

    public NPCPointOfInterestData(string id)
    {
        Id = id;
    }

    public string Id { get; }

    public bool Enabled { get; set; } = true;

    public bool IsOccupied => !SGuid.IsNullOrEmpty(occupiedBy);

    public void Occupy(SGuid wgoId) => occupiedBy = wgoId;

    public void Deoccupy() => occupiedBy = null;
}

/// <summary>Which points a group of villagers shares.</summary>
public class NPCGroupConfiguration
{
    /// <summary>The ids of the group's points.</summary>
    public List<string> AllPonts = new List<string>();
}

/// <summary>A group of villagers and the points they share.</summary>
public class NPCGroupPointOfInterestData
{
    public NPCGroupPointOfInterestData(string id)
    {
        Id = id;
    }

    public string Id { get; }

    public NPCGroupConfiguration Configuration { get; set; } = new NPCGroupConfiguration();

    /// <summary>The unique ids of the group's villagers.</summary>
    public List<SGuid> Wgos { get; } = new List<SGuid>();

    public void AddWgoToGroup(WgoData wgo)
    {
        if (wgo != null && !Wgos.Contains(wgo.UniqueId))
        {
            Wgos.Add(wgo.UniqueId);
        }
    }

    public void RemoveWgoFromGroup(WgoData wgo)
    {
        if (wgo != null)
        {
            Wgos.Remove(wgo.UniqueId);
        }
    }
}

/// <summary>The life simulator's part of the save.</summary>
public class NPCLifeSimulatorData
{
    public List<NPCGroupPointOfInterestData> groups = new List<NPCGroupPointOfInterestData>();

    public List<NPCPointOfInterestData> points = new List<NPCPointOfInterestData>();

    public List<NPCLifeSimulatorActionData> ActionsData { get; } = new List<NPCLifeSimulatorActionData>();

    public List<NPCPointOfInterestAnimationData> AnimationDatas { get; } = new List<NPCPointOfInterestAnimationData>();

    public IEnumerable<NPCPointOfInterestData> AllPoints => points;

    public NPCGroupPointOfInterestData GetGroupById(string id) => groups.FirstOrDefault(group => group.Id == id);

    public NPCGroupPointOfInterestData GetGroupByWGOId(SGuid wgoId) => groups.FirstOrDefault(group => group.Wgos.Contains(wgoId));

    public NPCPointOfInterestData GetPointById(string id) => points.FirstOrDefault(point => point.Id == id);

    public void AddActionData(NPCLifeSimulatorActionData action) => ActionsData.Add(action);

    public bool TryRemoveActionData(SGuid wgoId) => ActionsData.RemoveAll(action => action.WgoId == wgoId) > 0;

    public void AddAnimationData(NPCPointOfInterestAnimationData animation) => AnimationDatas.Add(animation);

    public bool TryRemoveAnimationData(SGuid wgoId) => AnimationDatas.RemoveAll(animation => animation.WgoId == wgoId) > 0;
}

/// <summary>Runs the villagers' days from the life simulator's data.</summary>
public class NPCLifeSimulator
{
    /// <summary>The game resource that keeps the life simulator off a villager.</summary>
    private const string _offFlag = "npc_life_sim_disabled_flag";

    private readonly System.Random _random = new System.Random();
    private readonly Dictionary<SGuid, string> _headingTo = new Dictionary<SGuid, string>();

    private static NPCLifeSimulatorData Data => MainGame.Instance?.GameSave?.npcLifeSimulatorData;

    /// <summary>Picks a free point of the group for the villager, to go to in <paramref name="delay"/> seconds.</summary>
    public void RollActivityForWgo(SGuid wgoId, NPCGroupPointOfInterestData group, float delay)
    {
        NPCLifeSimulatorData data = Data;
        if (data == null || group == null || wgoId is null)
        {
            return;
        }

        List<NPCPointOfInterestData> free = group.Configuration.AllPonts.Select(data.GetPointById)
            .Where(point => point != null && point.Enabled && !point.IsOccupied).ToList();
        if (free.Count == 0)
        {
            return;
        }

        NPCPointOfInterestData picked = free[_random.Next(free.Count)];
        picked.Occupy(wgoId);
        _headingTo[wgoId] = picked.Id;
        data.TryRemoveActionData(wgoId);
        data.AddActionData(new NPCLifeSimulatorActionData(wgoId, delay, NPCLifeSimulatorActionType.Move));
    }

    /// <summary>The villager has got to the point they were heading for: they stay there.</summary>
    public void OnWgoReachedPointOfInterest(WgoData wgo)
    {
        NPCLifeSimulatorData data = Data;
        if (data == null || wgo == null)
        {
            return;
        }

        if (_headingTo.TryGetValue(wgo.UniqueId, out string pointId))
        {
            wgo.occupiedPointOfInterest = pointId;
            _headingTo.Remove(wgo.UniqueId);
        }

        data.TryRemoveActionData(wgo.UniqueId);
        data.AddActionData(new NPCLifeSimulatorActionData(wgo.UniqueId, 0f, NPCLifeSimulatorActionType.LifeAction));
    }

    /// <summary>Counts the waiting actions down, and walks a villager off when their move is due.</summary>
    internal void Tick(float deltaTime)
    {
        NPCLifeSimulatorData data = Data;
        if (data == null)
        {
            return;
        }

        foreach (NPCLifeSimulatorActionData action in data.ActionsData.ToList())
        {
            action.RemainingTimeToAction -= deltaTime;
            if (action.ActionType != NPCLifeSimulatorActionType.Move || action.RemainingTimeToAction > 0f)
            {
                continue;
            }

            WgoData wgo = MainGame.WorldData?.GetWgoData(action.WgoId);
            if (wgo == null || wgo.GetGameRes(_offFlag) > 0f || !_headingTo.TryGetValue(action.WgoId, out string pointId))
            {
                continue;
            }

            GDPointData target = MainGame.WorldData.gdPointsData.Points.FirstOrDefault(point => point.Id == pointId);
            if (target == null)
            {
                continue;
            }

            data.ActionsData.Remove(action);
            data.AddActionData(new NPCLifeSimulatorActionData(action.WgoId, 0f, NPCLifeSimulatorActionType.Walk));
            wgo.occupiedPointOfInterest = null;
            wgo.MovementComponent.StartPath(target.Position, wgo.WorldId, target.GameSceneDataId, MovementType.Paths, 1f, "",
                () => OnWgoReachedPointOfInterest(wgo));
        }
    }
}
