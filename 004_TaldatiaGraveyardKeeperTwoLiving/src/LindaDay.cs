using System;
using BepInEx;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown;

/// <summary>
/// Linda's day. Short trips in the morning, afternoon and night, and once
/// the concert is over, the late night she spends playing her violin.
///
/// <see cref="Tick"/> plays her music while she stands at the concert spot
/// and the player is in the same zone as her.
/// </summary>
internal sealed class LindaDay
{
    /// <summary>
    /// Home is both the origin of the morning and night blocks and the spot where a paused day
    /// resumes.
    /// </summary>
    private const string _home = "RT_tavern_owner_spawn";
    private const string _entrance = "port_linda_start";
    private const string _doorway = "village_letter_owner_spawn";
    private const string _barFront = "port_linda_player_spot";

    /// <summary>
    /// The cat spot is given as raw world coordinates rather than a named spot, and bed uses it as
    /// her last walk target.
    /// </summary>
    private const float _catX = -104.35f;
    private const float _catZ = -338.61f;

    /// <summary>Three chances out of four, rolled every time she decides.</summary>
    private const float _goChance = 0.75f;

    /// <summary>Where each block of her day starts.</summary>
    private const float _morning = 1f / 3;
    /// <summary>
    /// Blocks start at fractions of the day: morning 1/3 (08:00), afternoon 0.625 (15:00), night
    /// 0.75 (18:00), late 0 (midnight), bed 1/12 (02:00).
    /// </summary>
    private const float _afternoon = 62.5f / 100;
    private const float _night = 75f / 100;
    /// <summary>
    /// Late starts at midnight, so it follows night across the day boundary and ends when bed
    /// begins two hours later.
    /// </summary>
    private const float _late = 0f;
    private const float _bed = 1f / 12;

    /// <summary>Near the end of a block she stays where she is.</summary>
    private const double _quietTailMinutes = 90;

    private const string _music = "violin";

    /// <summary>Her day only runs once this quest is completed.</summary>
    private const string _safeHarbor = "29_port_linda_meet";
    private const string _concert = "68_port_concert_start";

    private readonly Plugin _plugin;
    private IDisposable _song;

    /// <summary>Who is standing at the concert spot right now, if anyone.</summary>
    private TaldatiaNpc _performer;

    public LindaDay(Plugin plugin) => _plugin = plugin;

    /// <summary>
    /// The late block's loop returns null once the concert is done, so after singing she stays at
    /// the concert spot until bed.
    /// </summary>
    public TaldatiaNpcDay Build() => new TaldatiaNpcDay()
        .Block("morning", _morning, b => b
            .Origin(_home)
            .Intro(s => s.FireEvent("tp_to_tavern"))
            .LateIntro(s => s.FireEvent("tp_to_tavern"))
            .Loop(s => s
                .WaitGameMinutes(20, 40)
                .Decide(npc => Pick(npc, "morning", "table one", "table two"))))
        .Block("afternoon", _afternoon, b => b
            .Origin(_entrance)
            .Intro(ToEntrance)
            .LateIntro(s => s.FireEvent("tp_to_tavern_entrance"))
            .Loop(s => s
                .WaitGameMinutes(20, 40)
                .Decide(npc => Pick(npc, "afternoon", "cat"))))
        .Block("night", _night, b => b
            .Origin(_home)
            .Intro(s => s
                .Walk(_barFront).WalkNavmesh(_home).Face(Direction.West))
            .LateIntro(s => s
                .FireEvent("tp_to_tavern"))
            .Loop(s => s
                .WaitGameMinutes(20, 40)
                .Decide(npc => Pick(npc, "night", "table one"))))
        .Block("late", _late, b => b
            .Intro(s => s
                .Decide(_ => ConcertDone() ? Sing() : null))
            .LateIntro(s => s
                .FireEvent("tp_to_tavern")
                .Decide(_ => ConcertDone() ? Sing() : null))
            .Loop(s => s
                .WaitGameMinutes(20, 40)
                .Decide(npc => ConcertDone() ? null : Pick(npc, "night", "table one"))))
        .Block("bed", _bed, b => b
            .Intro(s => s
                .RunCode(_ => _performer = null)
                .WalkNavmesh("port_concert_doctor_scene")
                .Walk("tavern_port_road_left_01")
                .WalkNavmesh(_catX, _catZ).Face(Direction.North)
                .FireEvent("tp_to_spot"))
            .LateIntro(s => s
                .RunCode(_ => _performer = null)
                .FireEvent("tp_to_spot")))
        .OnlyWhile(() => TaldatiaQuests.StatusOf(_safeHarbor) == QuestStatus.Completed)
        .ResumeWhenAt(_home)
        .Doorway(_home, _doorway, TaldatiaWalk.Navmesh)
        .LogSteps(() => PluginConfig.WriteDebugLog.Value);

    /// <summary>
    /// Both the late block's intro and its loop check this, so once the concert completes she goes
    /// to sing instead of walking to the table.
    /// </summary>
    private static bool ConcertDone() =>
        TaldatiaQuests.StatusOf(_concert) == QuestStatus.Completed;

    /// <summary>From the tavern out to the entrance.</summary>
    private static TaldatiaNpcSteps ToEntrance(TaldatiaNpcSteps steps) => steps
        .WalkNavmesh("linda_cough_refugees_linda_02")
        .Walk("tavern_port_road_left_02")
        .WalkNavmesh(_entrance)
        .Face(Direction.West);

    /// <summary>Over to the concert spot, where she stays playing.</summary>
    private TaldatiaNpcSteps Sing() => new TaldatiaNpcSteps()
        .WalkNavmesh("port_concert_linda_start")
        .Walk("port_concert_linda_spot")
        .Animate("custom_loop_01_enter")
        .Face(Direction.West)
        .RunCode(npc => _performer = npc);

    /// <summary>
    /// Each table trip ends back at the home spot facing left, the same spot the morning and night
    /// blocks use as origin.
    /// </summary>
    private static TaldatiaNpcSteps TableTwo() => new TaldatiaNpcSteps()
                .Walk("village_letter_owner_table")
                .WalkNavmesh("port_concert_villager_03_spot")
                .Animate("custom_02")
                .Face(Direction.West)
                .WaitGameMinutes(30, 60)
                .WalkNavmesh("tavern_port_road_right_06")
                .Walk(_barFront)
                .WalkNavmesh(_home)
                .Face(Direction.West);

    private static TaldatiaNpcSteps TableOne() => new TaldatiaNpcSteps()
                .WalkNavmesh("linda_cough_refugees_linda_02")
                .WalkNavmesh("tavern_port_road_left_07")
                .Animate("custom_02")
                .Face(Direction.West)
                .WaitGameMinutes(30, 60)
                .WalkNavmesh("tavern_port_road_right_06")
                .Walk(_barFront)
                .WalkNavmesh(_home)
                .Face(Direction.West);

    /// <summary>Over to the cat and back to the entrance.</summary>
    private static TaldatiaNpcSteps Cat() => new TaldatiaNpcSteps()
                .Walk("port_linda_02")
                .WalkNavmesh("tavern_port_road_left_01")
                .WalkNavmesh(_catX, _catZ).Face(Direction.North)
                .WaitGameMinutes(15, 30)
                .WalkNavmesh("tavern_port_road_left_01")
                .WalkNavmesh("port_linda_02")
                .Walk(_entrance);

    /// <summary>
    /// If she is standing at the concert spot and the player is in her zone,
    /// her violin plays.
    /// </summary>
    public void Tick()
    {
        // Music plays only while a performer is set, not gone, and the player's zone is one of the
        // zones at her position; if the player has no zone, nothing plays.
        var playing = _performer is { IsGone: false }
            && TaldatiaPlayer.Zone is { } zone
            && TaldatiaWorld.ZonesAt(_performer.Position).Contains(zone);

        // Starts the song once and keeps the handle, so later ticks neither start a second copy
        // nor stop it until the condition turns false.
        if (playing && _song == null)
        {
            _song = _plugin.Audio.PlayMusic(_music);
            Log("Her violin fills the club.");
        }
        else if (!playing && _song != null)
        {
            StopSong();
        }
    }

    /// <summary>Let go of everything going on and start again.</summary>
    public void Reset()
    {
        // Clearing the performer first means the next Tick sees nothing playing and stops any song
        // still held.
        _performer = null;
        StopSong();
    }

    private void StopSong()
    {
        // Safe to call with no song playing; clearing the handle lets the next Tick start the
        // music again.
        _song?.Dispose();
        _song = null;
    }

    /// <summary>
    /// Near the end of a block she stays put; otherwise three chances out of
    /// four to go on one of the given trips.
    /// </summary>
    private TaldatiaNpcSteps Pick(TaldatiaNpc npc, string block, params string[] trips)
    {
        // Near the end of a block she stays where she is.
        var left = npc.MinutesLeftInBlock;
        // With under 90 game minutes left she skips trips, since a table trip waits 30 to 60
        // minutes plus walking and would still be running when the next block begins.
        if (left < _quietTailMinutes)
        {
            Log($"Staying put in the {block}, the next block starts in {left:0} minutes.");
            return null;
        }

        // A null result means the 75 percent roll failed and she stays until the loop decides
        // again after 20 to 40 minutes.
        var rng = npc.RollChance(_goChance, out var roll, "a trip");
        if (rng == null)
        {
            return null;
        }

        // Each listed trip is equally likely; with one entry it is always that trip.
        var choice = trips[rng.Next(trips.Length)];
        Log($"Rolled {roll:0.00}, the {choice} trip.");

        // Any name other than the two tables falls through to the cat trip, so block names passed
        // in must match these strings exactly.
        return choice switch
        {
            "table one"  => TableOne(),
            "table two"  => TableTwo(),
            _            => Cat(),
        };
    }

    private static void Log(string line)
    {
        // Skips building the message entirely when the debug log is off.
        if (!PluginConfig.WriteDebugLog.Value) return;
        TaldatiaFrameworkPlugin<Plugin>.Logger.LogDebug($"day {TaldatiaClock.Day} {TaldatiaClock.TimeText} Linda: {line}");
    }
}
