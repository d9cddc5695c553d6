using System;
using System.Collections.Generic;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The step sequence a routine is played out in, every command's game time side written once.
/// </summary>
internal sealed class TaldatiaNpcCommand : IDisposable
{
    // The run per NPC, so the next one of the same NPC takes it over.
    private static readonly Dictionary<SGuid, TaldatiaNpcCommand> _running = new();

    private readonly TaldatiaNpc _npc;
    private readonly TaldatiaFrameworkPlugin _owner;
    private readonly Action _done;
    private readonly TaldatiaNpcRun _run;
    private readonly TaldatiaRoutine<TaldatiaNpcRun> _routine = new();
    private readonly List<IDisposable> _subscriptions = new();

    /// <summary>The conversation the NPC was in when this started, -1 for none, so a later one is told from this one.</summary>
    private readonly int _startedInTalk;

    /// <summary>The point the NPC is set on already, so a run that never took one doesn't let it go.</summary>
    private readonly string _claimedBefore;
    private readonly TaldatiaTripClaim _tripClaim = new();

    private SGuid _id;
    private bool _disposed;
    private bool _ended;

    internal TaldatiaNpcCommand(TaldatiaNpc npc, TaldatiaFrameworkPlugin owner, TaldatiaNpcSteps steps, Action done)
    {
        _npc = npc;
        _owner = owner;
        _done = done;
        _id = npc.Data.UniqueId;
        _run = new TaldatiaNpcRun(npc);

        // A routine given to an NPC already having one is the one to have it, the previous one only ends.
        if (_running.TryGetValue(_id, out var previous)) { previous.End(); }
        // Registered after ending the previous run, so that run's Dispose finds this one and
        // doesn't remove it.
        _running[_id] = this;
        // Read once the previous run has let go of what it took.
        _claimedBefore = npc.ClaimedPoint;

        // A talk already on with the NPC predates this run.
        _startedInTalk = TaldatiaNpcTalk.IsTalkingTo(npc.Data) ? TaldatiaNpcTalk.Session : -1;

        // Cleared and stopped before the routine starts, so the first step begins from a still
        // NPC.
        npc.Origin = null;
        npc.StopWalking();
        npc.Log($"run of {steps.Count} steps started");

        _routine.Log = npc.Log;
        _routine.Failed = line => owner.PluginLogger.LogError(nameof(TaldatiaNpcCommand) + '|' + npc.Id + ": " + line);

        // What a stop holds is noted when the stop begins.
        _routine.StepStarting = () => _tripClaim.Begin(npc.ClaimedPoint);

        // The trip's ending puts the claim back, only when the trip took one of its own.
        _routine.TripEnded = () =>
        {
            if (_tripClaim.ShouldRelease(npc.ClaimedPoint)) { npc.ReleaseClaim(); }
        };

        _routine.RealClock = () => Time.realtimeSinceStartupAsDouble;
        // No loop steps, so the run ends after its steps once.
        _routine.Start(steps.Steps, Array.Empty<TaldatiaRoutineStep<TaldatiaNpcRun>>());

        _subscriptions.Add(TaldatiaNpcTalk.StopWhileTalking(npc));
        _subscriptions.Add(owner.Events.Update(Tick));
        // Once the NPC is gone no data is handed over, so the game's moves are no longer watched
        // for it.
        _subscriptions.Add(TaldatiaGameMoves.Add(() => _npc.IsGone ? null : _npc.Data, LeaveToGame));
    }

    /// <summary>Whether a routine is still being played for an NPC.</summary>
    internal static bool IsRunning(WgoData npc) => _running.ContainsKey(npc.UniqueId);

    /// <summary>
    /// The NPC was taken out and put back under a new id, the run is moved over to it.
    /// </summary>
    internal static void Moved(SGuid from, SGuid to)
    {
        if (!_running.TryGetValue(from, out var running)) { return; }
        _running.Remove(from);
        running._id = to;
        _running[to] = running;
    }

    /// <summary>The schedule holding this disposes it with its own ending.</summary>
    internal IDisposable Owned { get; set; }

    public void Dispose()
    {
        if (_disposed) { return; }
        _disposed = true;

        // Only removed when still this run, so a later run for the same NPC keeps its place.
        if (_running.TryGetValue(_id, out var current) && current == this) { _running.Remove(_id); }

        _npc.StopOwnWalk();
        // A point taken before this run stays with the NPC, unless the NPC is gone.
        if (_npc.IsGone || _npc.ClaimedPoint != _claimedBefore) { _npc.ReleaseClaim(); }
        _routine.Stop();

        foreach (var subscription in _subscriptions) { subscription.Dispose(); }
        _subscriptions.Clear();

        // A run ended by the game or by itself leaves the NPC where it is; only a run disposed
        // from outside puts it back.
        if (!_ended && !_npc.IsGone) { _npc.PutBackIfFree(null); }
    }

    private void Tick()
    {
        if (_disposed) { return; }

        if (_npc.IsGone || !TaldatiaGame.IsInGame)
        {
            End();
            return;
        }

        // A conversation with the player that started after this run holds it, while every clock keeps going.
        var held = TaldatiaNpcTalk.IsTalkingTo(_npc.Data) && TaldatiaNpcTalk.Session != _startedInTalk;
        _routine.Tick(_run, TaldatiaClock.Minutes, _npc.IsWalking, held);

        // The routine's callbacks may have ended this run during the tick.
        if (_disposed || _routine.IsActive) { return; }

        _npc.Log("run done");
        // Ended before the done action, so that action can start a new run for the same NPC.
        End();

        if (_done != null) { TaldatiaSafe.Run(_done, _owner.PluginLogger, "TaldatiaNpc.RunSteps|" + TaldatiaSafe.Describe(_done)); }
    }

    /// <param name="gameWalks">Whether the game was walking the NPC.</param>
    private void LeaveToGame(string what, bool gameWalks)
    {
        if (_disposed) { return; }

        _npc.Log(what + ", so the run ends and leaves them to the game");
        _npc.LetGo(gameWalks);
        End();
    }

    /// <summary>Ends the run, through the schedule holding it when there is one.</summary>
    private void End()
    {
        _ended = true;

        // The schedule holding it is disposed, and that disposes this run with it.
        if (Owned != null) { Owned.Dispose(); }
        else { Dispose(); }
    }
}
