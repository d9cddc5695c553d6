using System;
using System.Collections.Generic;
using System.Linq;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.LivingTown;

/// <summary>
/// Plans each day's graveyard visitors from gratitude, weekday, weather and any funeral, then
/// spawns them at the donkey in groups and hands each one to the wanderer or the funeral.
/// </summary>
internal sealed class ChurchVisits
{
    private const string _arrive = "donkey_01";
    private const string _road = "donkey_04";
    private const string _gate = "gd_graveyard_weed_4";
    /// <summary>
    /// Day fractions: 0.25 is 6:00, 0.5416667 is 13:00, 0.6666667 is 16:00.
    /// </summary>
    private const float _opens = 0.25f;
    private const float _closes = 0.5416667f;
    private const float _everyoneLeaves = 0.6666667f;
    private const float _sermonDayCrowd = 1.5f;
    private const float _rainShare = 0.5f;
    private const float _stormShare = 0.25f;
    private const int _shortestStay = 240;
    private const int _longestStay = 360;
    private const int _funeralShortestGap = 2;
    private const int _funeralLongestGap = 10;
    private const float _groupSpacing = 3f;
    private const float _groupSpacingJitter = 1f;
    private const int _capacitySpare = 3;
    /// <summary>
    /// 0.083333336 of a day is 2:00, well before the gate opens.
    /// </summary>
    private const float _preloadAt = 0.083333336f;
    private const int _preloadCopies = 2;

    private readonly Plugin _plugin;
    private readonly GraveyardVisitors _driver = new();
    private readonly List<TaldatiaNpc> _visitors = new();
    private readonly System.Random _random = new();
    private readonly Funeral _funeral;
    private bool _plannedForFuneral;
    private int _toArrive;
    private int _settled;
    private double _nextArrival;
    private double _lastMinutes;
    private readonly List<(double At, int Size)> _funeralArrivals = new();
    private readonly List<(double At, string Kind, double LeaveAt)> _waiting = new();
    private int _crowdDay = -1;
    private int _preloadDay = -1;

    public ChurchVisits(Plugin plugin)
    {
        _plugin = plugin;
        // The funeral keeps going while the crowd planner still has folk to send or spawns queued.
        _funeral = new Funeral(plugin, _driver) { MoreComing = () => _toArrive > 0 || _waiting.Count > 0 };
    }

    /// <summary>
    /// On a funeral day the arrivals window closes at 0.375 (9:00) instead of 13:00.
    /// </summary>
    private bool IsOpen => TaldatiaClock.TimeOfDay >= _opens
                           && TaldatiaClock.TimeOfDay < (_funeral.IsOn ? Funeral.LastArrival : _closes);
    private static bool IsSermonDay => TaldatiaClock.Weekday == TaldatiaWeekday.Wrath;
    /// <summary>
    /// Absolute game minutes; day 3 gives (3 + 0.6667) * 1440 = 5280.
    /// </summary>
    private static double EveryoneLeavesAt => (TaldatiaClock.Day + (double)_everyoneLeaves) * 24d * 60d;

    // clear is full, a rainy day keeps half home and the heavier storms cut that crowd further
    private static float WeatherShare => TaldatiaWorld.IsRaining
        ? (_heavyRain.Any(heavy => TaldatiaWorld.Weather.Contains(heavy)) ? _stormShare : _rainShare)
        : 1f;

    private bool VisitsOn => _plugin.Settings.IsEnabled(PluginConfig.ChurchVisits);

    public void Tick()
    {
        // Runs when either feature is on, since a funeral alone still brings mourners.
        if (!TaldatiaGame.IsInGame || (!VisitsOn && !_plugin.Settings.IsEnabled(PluginConfig.Funerals)))
            return;
        // Copied with ToList so the list can be changed inside the loop.
        foreach (var gone in _visitors.Where(npc => npc.IsGone).ToList())
        {
            _visitors.Remove(gone);
            _driver.Forget(gone);
            _funeral.Forget(gone);
        }
        // a visitor who walked into a cutscene is taken over by the game
        foreach (var taken in _visitors.Where(npc => !npc.IsRunning).ToList())
        {
            GraveyardVisitors.Log(taken.Id + " was taken over by the game, so they are sent away.");
            Leave(taken);
        }
        var minutes = TaldatiaClock.Minutes;
        // time only runs forward normally, so a lower reading is a different save: don't shower
        // one day's folk over the graveyard the moment a smaller day comes around
        if (minutes < _lastMinutes)
            _nextArrival = minutes;
        _lastMinutes = minutes;
        _funeral.Check();
        // Preloading once a day, early, keeps the first spawn from stalling on loading.
        if (_preloadDay != TaldatiaClock.Day && TaldatiaClock.TimeOfDay >= _preloadAt)
        {
            _preloadDay = TaldatiaClock.Day;
            _plugin.Npcs.Preload(Kinds(), _preloadCopies);
        }
        // Queued spawns come out even after closing, so a group planned before closing still
        // arrives whole; only one spawn per tick.
        if (_waiting.Count > 0 && minutes >= _waiting[0].At)
        {
            SpawnNext();
            return;
        }
        if (!IsOpen)
            return;
        // Planning takes a whole tick; arrivals start from the next one.
        if (_crowdDay != TaldatiaClock.Day)
        {
            PlanCrowd();
            return;
        }
        // a funeral can start after the crowd was planned: fold it in, once
        if (_funeral.IsOn && !_plannedForFuneral)
            Replan("a funeral started after today's crowd was planned");
        var holyDay = _funeral.IsOn;
        // A funeral paces groups by its schedule; an ordinary day paces them by _nextArrival, 5 to
        // 30 minutes apart.
        if (_toArrive <= 0 || (holyDay ? _funeralArrivals.Count == 0 || minutes < _funeralArrivals[0].At : minutes < _nextArrival))
            return;
        // Shuffled so each group is a random mix of kinds; with fewer kinds than members the kinds
        // repeat.
        var kinds = Kinds().OrderBy(_ => _random.Next()).ToList();
        if (kinds.Count == 0)
        {
            _toArrive = 0;
            GraveyardVisitors.Log("nobody lives in the village or the town yet, so nobody comes today.");
            return;
        }
        int size;
        if (holyDay)
        {
            // Capped by _toArrive because a replan can shrink the crowd below what was scheduled.
            size = Mathf.Min(_toArrive, _funeralArrivals[0].Size);
            _funeralArrivals.RemoveAt(0);
        }
        else
        {
            size = Mathf.Min(_toArrive, GroupSize());
            _nextArrival = minutes + _random.Next(5, 31);
        }
        // a funeral is a holy day: the weather keeps nobody home
        if (!holyDay && _random.NextDouble() >= WeatherShare)
        {
            _toArrive -= size;
            _settled += size;
            GraveyardVisitors.Log($"{size} visitor(s) stay home in the {TaldatiaWorld.Weather}.");
            return;
        }
        // Arrive only queues the group; SpawnNext brings out its first member at once.
        Arrive(size, kinds);
        _toArrive -= size;
        _settled += size;
        SpawnNext();
    }

    // readies the folk who will come: you have until day + 0.25 to be in the graveyard to see
    // them, and they are often just walking up the road when that moment comes
    public void Prepare()
    {
        if (!VisitsOn && !_plugin.Settings.IsEnabled(PluginConfig.Funerals))
            return;
        _plugin.Npcs.Preload(Kinds(), _preloadCopies);
        _driver.Paths.Rebuild();
        _driver.Paths.Warm();
    }

    // changed settings are taken in, even after today's crowd was worked out
    public void Replan() => Replan("the settings changed");

    private static IEnumerable<string> Kinds() => _homeGroups.SelectMany(TaldatiaNpcs.GroupMemberIds).Distinct();

    /// <summary>
    /// Only replans a day already planned; _settled is subtracted so folk who already came are not
    /// counted twice.
    /// </summary>
    private void Replan(string why)
    {
        if (!TaldatiaGame.IsInGame || _crowdDay != TaldatiaClock.Day)
            return;
        _plannedForFuneral = _funeral.IsOn;
        _toArrive = Math.Max(0, TodaysCrowd() - _settled);
        if (_funeral.IsOn)
            ScheduleFuneralArrivals();
        GraveyardVisitors.Log($"{why}, {_toArrive} more visitor(s) today.");
    }

    public void SendAway()
    {
        // Disposed directly rather than through Leave, since Leave would change _visitors during
        // this loop.
        foreach (var npc in _visitors)
        {
            GraveyardVisitors.Log(npc.Id + " is sent away.");
            npc.Dispose();
        }
        _visitors.Clear();
        _waiting.Clear();
        _driver.Clear();
        _funeral.Clear();
    }

    // the game goes back to day one: tomorrow has to be planned again
    public void Reset()
    {
        SendAway();
        _toArrive = 0;
        _crowdDay = -1;
        _preloadDay = -1;
    }

    private int TodaysCrowd()
    {
        var lowest = PluginConfig.MinimumChurchVisitors.Value;
        var highest = Mathf.Max(lowest, PluginConfig.MaximumChurchVisitors.Value);
        // With visits off only the funeral can bring folk, so the ordinary crowd is zero.
        var crowd = VisitsOn
            ? Mathf.Clamp(TaldatiaWorld.TownGratitude / PluginConfig.GratitudePerVisitor.Value, lowest, highest)
            : 0; // only the funeral is on: nobody is moved to come twice
        if (_funeral.IsOn)
            // the whole village and town: the limit is the gate to the graveyard
            return Mathf.Min(Mathf.Max(crowd, Funeral.MinimumMourners), Funeral.Capacity);
        if (IsSermonDay)
            crowd = Mathf.Min(Mathf.FloorToInt(crowd * _sermonDayCrowd), highest);
        // Limited to what the stops can hold plus 3 spare, but never below the configured minimum.
        return Mathf.Min(crowd, Mathf.Max(lowest, _driver.Capacity() + _capacitySpare));
    }

    private TaldatiaNpcSteps WayOut(TaldatiaNpc npc)
    {
        var steps = new TaldatiaNpcSteps();
        var road = TaldatiaWorld.Point(_road);
        if (road != null)
            // the road runs right alongside the fence: don't walk a straight line that could run into it
            _driver.Paths.Walk(npc, steps, road.Position);
        else
            steps.WalkNavmesh(_road);
        // Every way out ends at the donkey, where visitors first came in.
        return steps.Walk(_arrive);
    }

    private void PlanCrowd()
    {
        _crowdDay = TaldatiaClock.Day;
        _plannedForFuneral = _funeral.IsOn;
        _settled = 0;
        _toArrive = TodaysCrowd();
        // The first group may arrive at once.
        _nextArrival = TaldatiaClock.Minutes;
        if (_funeral.IsOn)
            ScheduleFuneralArrivals();
        _driver.Paths.Rebuild();
        // the spot by the graveyard gate is where the visitors turn in
        _driver.Paths.Entrance = TaldatiaWorld.Point(_gate)?.Position;
        GraveyardVisitors.Log($"town gratitude {TaldatiaWorld.TownGratitude}{(IsSermonDay ? ", the sermon day" : "")}, {_toArrive} visitor(s) today.");
        var yard = TaldatiaWorld.GraveyardBounds;
        GraveyardVisitors.Log($"the graveyard runs x {yard.xMin:0.0} to {yard.xMax:0.0}, z {yard.yMin:0.0} to {yard.yMax:0.0}.");
    }

    // a funeral starts at sunrise and every mourner has arrived before the holy day closes
    private void ScheduleFuneralArrivals()
    {
        _funeralArrivals.Clear();
        // Mourners come from 6:00, or from now if the plan is made later.
        var start = Math.Max(TaldatiaClock.Minutes, (TaldatiaClock.Day + (double)_opens) * 24d * 60d);
        // Last arrival at 8:59; if that has passed, end equals start and everyone comes at once.
        var end = Math.Max(start, (TaldatiaClock.Day + (double)Funeral.LastArrival) * 24d * 60d - 1);
        // mourners keep coming for as long as there are any, in groups of one to five
        var sizes = new List<int>();
        var gaps = new List<double>();
        for (var waiting = _toArrive; waiting > 0;)
        {
            var size = Math.Min(waiting, FuneralGroupSize());
            sizes.Add(size);
            gaps.Add(_funeralShortestGap + _random.NextDouble() * (_funeralLongestGap - _funeralShortestGap));
            waiting -= size;
        }
        // The first group has no gap, so only later gaps count. When they overrun the window they
        // are shrunk in proportion, e.g. 120 minutes of gaps into a 60 minute window gives pace
        // 0.5; they are never stretched.
        var pace = Math.Min(1d, (end - start) / Math.Max(1d, gaps.Skip(1).Sum()));
        var at = start;
        for (var group = 0; group < sizes.Count; group++)
        {
            if (group > 0)
                at += gaps[group] * pace;
            _funeralArrivals.Add((at, sizes[group]));
        }
        GraveyardVisitors.Log($"funeral, {_toArrive} mourner(s) come in groups of {string.Join(", ", _funeralArrivals.Select(arrival => arrival.Size))}.");
    }

    private int FuneralGroupSize()
    {
        var roll = _random.NextDouble();
        // About 50% come alone, 30% in pairs, 13% as three, 7% as four or five.
        if (roll < 0.5)
            return 1;
        if (roll < 0.8)
            return 2;
        if (roll < 0.93)
            return 3;
        return _random.Next(4, 6);
    }

    private int GroupSize()
    {
        var roll = _random.NextDouble();
        // 60% alone, 30% in pairs, 10% as three.
        if (roll < 0.6)
            return 1;
        return roll < 0.9 ? 2 : 3;
    }

    private void Arrive(int size, IReadOnlyList<string> kinds)
    {
        var at = TaldatiaClock.Minutes;
        // Stays 240 to 360 minutes, but everyone is gone by 16:00.
        var leaveAt = Math.Min(at + _random.Next(_shortestStay, _longestStay + 1), EveryoneLeavesAt);
        for (var index = 0; index < size; index++)
        {
            // the rest of the group come a moment behind: a group funnels through the church gate
            var atTime = index == 0 ? at : at + index * _groupSpacing + _random.NextDouble() * _groupSpacingJitter;
            _waiting.Add((atTime, kinds[index % kinds.Count], leaveAt));
        }
        // Kept sorted so Tick only has to look at the front of the queue.
        _waiting.Sort((first, second) => first.At.CompareTo(second.At));
    }

    private void SpawnNext()
    {
        var (_, kind, leaveAt) = _waiting[0];
        _waiting.RemoveAt(0);
        var npc = _plugin.Npcs.Spawn(kind, _arrive);
        if (npc == null)
        {
            // A failed spawn gives up on the whole day rather than retrying every tick.
            _waiting.Clear();
            _toArrive = 0;
            GraveyardVisitors.Log("nobody could be added at the donkey, so nobody else comes today.");
            return;
        }
        npc.CollidesWithPlayer = false;
        _visitors.Add(npc);
        var setOff = TaldatiaClock.Minutes;
        var steps = new TaldatiaNpcSteps();
        steps.Walk(_road)
            .RunCode(visitor => GraveyardVisitors.Log(
                $"{visitor.Id} reaches {_road} {TaldatiaClock.Minutes - setOff:0} minutes after arriving."))
            .Decide(visitor => _funeral.IsOn ? _funeral.Welcome(visitor, WayOut) : _driver.Welcome(visitor, leaveAt, WayOut));
        // When the steps run out or fail, the visitor goes through Leave and is cleaned up.
        npc.RunSteps(steps, () => Leave(npc));
        GraveyardVisitors.Log($"{npc.Id} arrives at {_arrive}.");
    }

    private void Leave(TaldatiaNpc npc)
    {
        GraveyardVisitors.Log($"{npc.Id} leaves.");
        _visitors.Remove(npc);
        _driver.Forget(npc);
        _funeral.Forget(npc);
        npc.Dispose();
    }

    private static readonly string[] _homeGroups =
        { "villagers_day_all", "town_A1_day_all", "town_A2_day_all", "town_A3_day_all", "town_A4_day_all" };

    private static readonly string[] _heavyRain = { "Strong", "Storm", "Thunder" };
}
