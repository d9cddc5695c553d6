namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A game event that starts or finishes a quest step, given to <c>StartsOn</c> or <c>ReadyOn</c>.</summary>
public sealed class TaldatiaQuestEvent
{
    private readonly GlobalEventsSystem.Event.Type _type;
    private readonly string _id;

    /// <summary>
    /// This is private so that events are only made through the factories below, each pairing a
    /// game event type with an id.
    /// </summary>
    private TaldatiaQuestEvent(GlobalEventsSystem.Event.Type type, string id)
    {
        _type = type;
        _id = id;
    }

    /// <summary>An item with this craft id is made.</summary>
    public static TaldatiaQuestEvent Crafted(string craftId) => new(GlobalEventsSystem.Event.Type.QEventCraftDone, craftId);

    /// <summary>
    /// A construction with this id is built.
    /// </summary>
    public static TaldatiaQuestEvent Built(string objectId) =>
        new(GlobalEventsSystem.Event.Type.QEventConstructionBuilded, objectId);

    /// <summary>The player enters a zone with this tag.</summary>
    public static TaldatiaQuestEvent EnteredZone(string zoneTag) =>
        new(GlobalEventsSystem.Event.Type.QEventEnterZoneTag, zoneTag);

    /// <summary>The player enters the world zone with this id.</summary>
    public static TaldatiaQuestEvent EnteredWorldZone(string worldZoneId) =>
        new(GlobalEventsSystem.Event.Type.QEventWorldZones, worldZoneId);

    /// <summary>The player wins the fight with this id.</summary>
    public static TaldatiaQuestEvent WonFight(string fightId) =>
        new(GlobalEventsSystem.Event.Type.QEventFightWin, fightId);

    /// <summary>The player sleeps.</summary>
    public static TaldatiaQuestEvent Slept() => new(GlobalEventsSystem.Event.Type.QEventSleep, "");

    /// <summary>The player uses the item with this id.</summary>
    public static TaldatiaQuestEvent UsedItem(string itemId) => new(GlobalEventsSystem.Event.Type.QEventItemUsage, itemId);

    internal bool Matches(GlobalEventsSystem.Event.Type type, string id)
    {
        // A null id counts as empty, so Slept also matches an event that carries no id. Ids are
        // compared by ordinal, so case matters.
        return type == _type && string.Equals(id ?? "", _id, System.StringComparison.Ordinal);
    }

    /// <summary>For the log.</summary>
    public override string ToString()
    {
        // An event without an id, such as Slept, is logged by its type alone.
        return _id.Length == 0 ? _type.ToString() : $"{_type} {_id}";
    }
}
