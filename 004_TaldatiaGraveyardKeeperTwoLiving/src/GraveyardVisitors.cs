/*
 * Keeps one record per welcomed visitor, holding when they leave, how they get home and which stop
 * they used last. It plans their time as a chain of steps. Welcome stores the record and calls
 * Next, which picks a random stop, asks it to plan, and adds itself as the final decision, so each
 * finished stop leads to the next choice. Stops receive this driver in Plan and use Take, Claim,
 * IsClaimed and Taken to keep visitors apart. Forget drops one NPC's records and Clear drops
 * everyone's; once a visitor's record is gone, Next returns null and plans nothing more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.LivingTown;

// Drives visitors around the graveyard: each one wanders from stop to stop - the tombs
// there are, paths they walk between on the map - until they head home
internal sealed class GraveyardVisitors
{
    private readonly IGraveyardStop[] _stops;
    private readonly Dictionary<TaldatiaNpc, Visitor> _visitors = new();
    /// <summary>
    /// Maps each visitor to the spot they are standing at.
    /// </summary>
    private readonly Dictionary<TaldatiaNpc, Vector3> _taken = new();
    /// <summary>
    /// Maps each visitor to the world object they are heading for.
    /// </summary>
    private readonly Dictionary<TaldatiaNpc, WgoData> _claimed = new();
    private readonly IGraveyardStop _wander = new WanderStop();

    public GraveyardVisitors()
    {
        GraveStop = new StandByStop("grave", "nobody is buried in the graveyard yet", TaldatiaWorld.GravesWithBodies,
            90, 150);
        _stops = new IGraveyardStop[]
        {
            GraveStop,
            new StandByStop("monument", "no monument stands in the graveyard yet",
                () => _monumentIds.SelectMany(TaldatiaWorld.FindAll), 20, 40),
            new StandByStop("columbarium", "no columbarium stands in the graveyard yet",
                () => _columbariumIds.SelectMany(TaldatiaWorld.FindAll), 30, 60),
            new StandByStop("crypt", "no crypt stands in the graveyard yet",
                () => _cryptIds.SelectMany(TaldatiaWorld.FindAll), 30, 60),
            new StandByStop("flower bed", "no flower bed grows in the graveyard yet",
                () => _flowerBedIds.SelectMany(TaldatiaWorld.FindAll), 10, 30),
            new BenchStop(),
            new ChurchStop(),
            _wander
        };
    }

    public System.Random Random { get; } = new();
    public StandByStop GraveStop { get; }
    public GraveyardPaths Paths { get; } = new();

    // the spots somebody is currently standing at: nobody else stops at one of them
    public IEnumerable<Vector3> Taken => _taken.Values;

    public int Capacity() => _stops.Sum(stop => stop.Capacity());

    public static void Log(string line)
    {
        if (PluginConfig.WriteDebugLog.Value)
            TaldatiaFrameworkPlugin<Plugin>.Logger.LogDebug($"day {TaldatiaClock.Day} {TaldatiaClock.TimeText} Church visits: {line}");
    }

    public static string Flat(Vector3 spot) => $"({spot.x:0.0}, {spot.z:0.0})";

    // they will head home when their time is up; the first decision picks a stop to go to first
    public TaldatiaNpcSteps Welcome(TaldatiaNpc npc, double leaveAt, Func<TaldatiaNpc, TaldatiaNpcSteps> wayOut)
    {
        // Welcoming the same NPC again replaces their record, so their last stop starts out empty
        // again.
        _visitors[npc] = new Visitor(leaveAt, wayOut);
        return Next(npc);
    }

    public void Take(TaldatiaNpc npc, Vector3 spot) => _taken[npc] = spot;

    // remembered until they step away, so nobody else heads to the same spot
    public void Claim(TaldatiaNpc npc, WgoData target) => _claimed[npc] = target;

    /// <summary>
    /// Scans every current claim, since claims are looked up by target rather than by NPC.
    /// </summary>
    public bool IsClaimed(WgoData target) => _claimed.ContainsValue(target);

    public void Forget(TaldatiaNpc npc)
    {
        _visitors.Remove(npc);
        _taken.Remove(npc);
        _claimed.Remove(npc);
    }

    public void Clear()
    {
        _visitors.Clear();
        _taken.Clear();
        _claimed.Clear();
    }

    private TaldatiaNpcSteps? Next(TaldatiaNpc npc)
    {
        // Whatever spot or object was held for the previous stop is released before anything else,
        // so it is freed even when the visitor now heads home.
        _taken.Remove(npc);
        _claimed.Remove(npc);
        if (!_visitors.TryGetValue(npc, out var visitor))
            return null;
        if (TaldatiaClock.Minutes >= visitor.LeaveAt)
        {
            Log(npc.Id + " heads home.");
            return visitor.WayOut(npc);
        }
        // Rounded up, so 12.3 minutes left becomes 13, and any time still remaining counts as at
        // least one minute.
        var minutesLeft = (int)Math.Ceiling(visitor.LeaveAt - TaldatiaClock.Minutes);
        // visits what there is to see, but never puts off leaving past their time
        var candidates = _stops.Where(stop => stop != visitor.Last || stop == _wander).ToList();
        while (candidates.Count > 0)
        {
            var stop = candidates[Random.Next(candidates.Count)];
            // A roll of 120 with 40 minutes left gives 40, and the stay is never below 1.
            var stay = Math.Max(1, Math.Min(stop.RollStay(Random), minutesLeft));
            var steps = stop.Plan(npc, this, stay);
            // A null plan means this stop can't be used now. It is dropped and another is drawn,
            // so each stop is tried at most once.
            if (steps != null)
            {
                visitor.Last = stop;
                // When these steps finish, Next runs again to choose the following stop or send
                // them home.
                return steps.Decide(Next);
            }
            candidates.Remove(stop);
        }
        Log(npc.Id + " finds nothing to do and waits at " + Flat(npc.Position) + ".");
        // Cleared so that every stop can be drawn on the next try.
        visitor.Last = null;
        return new TaldatiaNpcSteps().WaitGameMinutes(5f, 15f).Decide(Next);
    }

    // the graveyard's memorial pieces
    private static readonly string[] _monumentIds = { "graveyard_monument_0", "graveyard_monument_1", "graveyard_monument_2" };
    private static readonly string[] _columbariumIds = { "graveyard_columbarium_1", "graveyard_columbarium_2" };
    private static readonly string[] _cryptIds = { "graveyard_crypt" };
    private static readonly string[] _flowerBedIds = { "graveyard_flowerbed_1", "graveyard_flowerbed_2", "graveyard_flowerbed_3" };

    /// <summary>
    /// The per-NPC record; Last is read only to avoid choosing the same stop twice in a row.
    /// </summary>
    private sealed class Visitor
    {
        public Visitor(double leaveAt, Func<TaldatiaNpc, TaldatiaNpcSteps> wayOut)
        {
            LeaveAt = leaveAt;
            WayOut = wayOut;
        }

        public double LeaveAt { get; }
        public Func<TaldatiaNpc, TaldatiaNpcSteps> WayOut { get; }
        public IGraveyardStop? Last { get; set; }
    }
}
