using System;
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// One stop on a routine, the text shown for it, and <see cref="Run"/>, which is asked once, when this stop starts.
///
/// How long the stop takes, and what goes with it, that's what
/// <see cref="TaldatiaStepResult{TBody}.Wait"/>, <see cref="TaldatiaStepResult{TBody}.WalkThen"/> and
/// <see cref="TaldatiaStepResult{TBody}.Insert"/> are for.
/// </summary>
internal sealed class TaldatiaRoutineStep<TBody>
{
    internal TaldatiaRoutineStep(string text, Func<TBody, TaldatiaStepResult<TBody>> run)
    {
        Text = text;
        Run = run;
    }

    internal string Text { get; }

    internal Func<TBody, TaldatiaStepResult<TBody>> Run { get; }
}

/// <summary>
/// What a stop is asked to do when this stop starts, <see cref="Next"/> to just move on.
/// </summary>
internal readonly struct TaldatiaStepResult<TBody>
{
    private TaldatiaStepResult(TaldatiaStepKind kind, double minutes, Func<Action, bool> walk, IReadOnlyList<TaldatiaRoutineStep<TBody>> steps)
    {
        Kind = kind;
        Minutes = minutes;
        Walk = walk;
        Steps = steps;
    }

    internal TaldatiaStepKind Kind { get; }

    /// <summary>How long to wait, in game minutes for a wait, in real seconds for a real wait and in the longest time to keep for an idle.</summary>
    internal double Minutes { get; }

    /// <summary>Starts a walk and calls the action given when arriving, true when the walk has been started.</summary>
    internal Func<Action, bool> Walk { get; }

    /// <summary>The steps inserted right after this stop.</summary>
    internal IReadOnlyList<TaldatiaRoutineStep<TBody>> Steps { get; }

    /// <summary>Carries straight on.</summary>
    internal static TaldatiaStepResult<TBody> Next => new(TaldatiaStepKind.Next, 0, null, null);

    /// <summary>Waits this many game minutes.</summary>
    internal static TaldatiaStepResult<TBody> Wait(double minutes) => new(TaldatiaStepKind.Wait, minutes, null, null);

    /// <summary>
    /// Waits this many real seconds.
    /// </summary>
    internal static TaldatiaStepResult<TBody> WaitReal(double seconds) => new(TaldatiaStepKind.WaitReal, seconds, null, null);

    /// <summary>
    /// Hands over to a walk.
    ///
    /// <paramref name="start"/> is handed an action to call when arriving at the destination, and returns
    /// whether it could go; when it couldn't, the routine stops waiting for the arrival.
    /// </summary>
    internal static TaldatiaStepResult<TBody> WalkThen(Func<Action, bool> start) => new(TaldatiaStepKind.Walk, 0, start, null);

    /// <summary>
    /// Waits until the character is idle.
    ///
    /// The character has to stand still for a short settle first, and while it walks it is waited for
    /// up to <paramref name="longest"/> game minutes.
    /// </summary>
    internal static TaldatiaStepResult<TBody> UntilIdle(double longest) => new(TaldatiaStepKind.Idle, longest, null, null);

    /// <summary>
    /// Goes through these steps before the rest of the routine, for a stop that has more than one way to
    /// play. The inserted steps run the same way.
    /// </summary>
    internal static TaldatiaStepResult<TBody> Insert(IReadOnlyList<TaldatiaRoutineStep<TBody>> steps) => new(TaldatiaStepKind.Insert, 0, null, steps);
}

/// <summary>
/// One NPC's day as a list of stops, each played once in order, with an optional loop repeated after the intro.
///
/// A stop is idle until its wait has run out, then plays and may hand back a walk, which runs on its own
/// and hands the arrival back. A walk is given up after <see cref="GiveUpMinutes"/> with no walking seen.
///
/// A stop may insert more, which come before the rest of the routine, and before any being inserted
/// already.
///
/// Time comes in as minutes, each tick. Time going backwards moves every stored time back with it.
/// </summary>
internal sealed class TaldatiaRoutine<TBody>
{
    internal const double GiveUpMinutes = 30;
    private const double _idleSettleMinutes = 0.1;
    private const int _idleSettleTicks = 10;

    private readonly List<TaldatiaRoutineStep<TBody>> _steps = new();
    private readonly List<TaldatiaRoutineStep<TBody>> _inserted = new();
    private int _loopStart;
    private int _index;

    private Waiting _waiting;
    private double _until;
    private double _settleUntil;
    private int _settleTicks;
    private double _lastWalkingAt;

    /// <summary>One per walk, so an arrival for a walk interrupted by another one is no longer true.</summary>
    private int _token;
    private double _lastNow = double.MinValue;

    /// <summary>Whether the current step came from the inserted steps.</summary>
    private bool _stepInserted;

    /// <summary>The text of the current step.</summary>
    internal string Step { get; private set; } = "";

    /// <summary>Whether there is anything to do.</summary>
    internal bool IsActive { get; private set; }

    /// <summary>Whether the current stop is waiting on a walk to arrive.</summary>
    internal bool IsWaitingForArrival => _waiting == Waiting.Arrival;

    /// <summary>Whether the current stop is waiting on the character to be idle.</summary>
    internal bool IsWaitingForIdle => _waiting == Waiting.Idle;

    /// <summary>How many inserted steps are still to be done.</summary>
    internal int InsertedLeft => _inserted.Count;

    /// <summary>How many steps the last insert left waiting, before any of them were done.</summary>
    internal int InsertedTotal { get; private set; }

    /// <summary>Whether the current trip is in progress, a wait or a walk.</summary>
    internal bool InTrip => _inserted.Count > 0 || (_stepInserted && _waiting != Waiting.None);

    internal Action<string> Log { get; set; }

    /// <summary>The failure of a stop that threw and was skipped, the sequence goes on after it.</summary>
    internal Action<string> Failed { get; set; }

    /// <summary>
    /// The trip ending, the last inserted step of it done, so whatever it was acting on can be put back.
    /// </summary>
    internal Action TripEnded { get; set; }

    /// <summary>A stop from the routine's own list beginning.</summary>
    internal Action StepStarting { get; set; }

    /// <summary>
    /// Stops the current routine and starts this one, <paramref name="intro"/> once, which is the whole
    /// routine when <paramref name="loop"/> is empty.
    /// </summary>
    internal void Start(IReadOnlyList<TaldatiaRoutineStep<TBody>> intro, IReadOnlyList<TaldatiaRoutineStep<TBody>> loop)
    {
        Stop();
        _steps.AddRange(intro);
        _steps.AddRange(loop);
        _loopStart = intro.Count;
        // An empty intro and loop leave the routine inactive at once.
        IsActive = _steps.Count > 0;
    }

    /// <summary>Stops whatever is being done, this doesn't put the NPC back anywhere.</summary>
    internal void Stop()
    {
        // Cancels any walk still on its way to the destination being left.
        _token++;
        _steps.Clear();
        _inserted.Clear();
        _index = 0;
        _loopStart = 0;
        _waiting = Waiting.None;
        _stepInserted = false;
        InsertedTotal = 0;
        Step = "";
        IsActive = false;
    }

    /// <summary>How long is left of the current wait, nothing while not waiting one.</summary>
    internal double WaitLeft(double now) => _waiting == Waiting.Minutes ? Math.Max(0, _until - now) : 0;

    /// <summary>
    /// <paramref name="walking"/> is whether the NPC is walking already, and <paramref name="held"/>
    /// keeps the routine where it is.
    ///
    /// <paramref name="now"/> going backwards moves every stored time back by as much.
    /// </summary>
    internal void Tick(TBody body, double now, bool walking, bool held)
    {
        // Each stored time is moved back by the same amount, so a wait of 10 minutes still has 10
        // minutes left after the clock jumps back.
        if (now < _lastNow) { Shift(now - _lastNow); }
        _lastNow = now;

        if (!IsActive) { return; }

        // A held routine counts as walking, so a talk never uses up the 30 minutes before a walk
        // is given up.
        if (walking || held) { _lastWalkingAt = now; }

        if (held || IsStillWaiting(now, walking)) { return; }

        _waiting = Waiting.None;

        // The last inserted step being done ends the trip.
        if (_stepInserted && _inserted.Count == 0)
        {
            // Cleared before the callback, so the trip ends only once.
            _stepInserted = false;
            TripEnded?.Invoke();
        }

        if (_inserted.Count == 0 && _index >= _steps.Count)
        {
            // With no loop, the start of the loop is the end of the list, so the routine stops
            // here.
            if (_loopStart >= _steps.Count)
            {
                IsActive = false;
                return;
            }
            // Going back to the loop start repeats only the loop and not the intro.
            _index = _loopStart;
        }
        // Worked out after the wrap, so a step from the main list isn't counted as part of a trip.
        _stepInserted = _inserted.Count > 0;

        // Inserted steps come first, in the order they're inserted, ahead of the ones still to do.
        TaldatiaRoutineStep<TBody> step;
        if (_stepInserted)
        {
            step = _inserted[0];
            _inserted.RemoveAt(0);
        }
        else
        {
            step = _steps[_index++];
            // Only main list steps raise this, so a trip's claim is noted before its inserted
            // steps, not again between them.
            StepStarting?.Invoke();
        }
        Step = step.Text;

        TaldatiaStepResult<TBody> result;
        // A throw becomes Next, so the routine carries on with the next step on the same tick.
        try { result = step.Run(body); }
        catch (Exception e)
        {
            // One step throwing skips it, moving on seems better than blocking the NPC.
            Failed?.Invoke($"step '{step.Text}' threw and was skipped: {e}");
            result = TaldatiaStepResult<TBody>.Next;
        }

        Apply(result, now);
    }

    private bool IsStillWaiting(double now, bool walking)
    {
        switch (_waiting)
        {
            case Waiting.Minutes: return now < _until;
            case Waiting.RealSeconds: return RealClock() < _until;
            case Waiting.Arrival:
                // The give up counts from the last tick that saw walking, not from the start of
                // the walk.
                if (now - _lastWalkingAt <= GiveUpMinutes) { return true; }
                Log?.Invoke($"gave up on '{Step}', no walking for {GiveUpMinutes:0} game minutes");
                return false;
            case Waiting.Idle:
                // Walking ends the settle ticks; while it goes on, it is waited for up to the longest time.
                if (walking)
                {
                    // Walking puts the settle count back to zero, so standing still only has to be
                    // seen again against the settle time.
                    _settleTicks = 0;
                }
                else if (_settleTicks > 0)
                {
                    _settleTicks--;
                    return true;
                }
                // Once settled the wait ends, unless the character is still walking and the
                // longest time hasn't run out.
                return now < _settleUntil || (walking && now < _until);
            default: return false;
        }
    }

    private void Apply(TaldatiaStepResult<TBody> result, double now)
    {
        switch (result.Kind)
        {
            case TaldatiaStepKind.Wait:
                _waiting = Waiting.Minutes;
                _until = now + result.Minutes;
                break;
            case TaldatiaStepKind.WaitReal:
                _waiting = Waiting.RealSeconds;
                _until = RealClock() + result.Minutes;
                break;

            case TaldatiaStepKind.Walk:
                // The token is taken before the walk starts, so an arrival called at once still
                // matches it.
                var token = ++_token;
                _waiting = Waiting.Arrival;
                _lastWalkingAt = now;
                // The walk may start another walk or stop the routine, which changes the token;
                // the wait is then left to that one.
                if (!result.Walk(() => Arrived(token)) && token == _token)
                {
                    _waiting = Waiting.None;
                }
                break;

            case TaldatiaStepKind.Idle:
                _waiting = Waiting.Idle;
                _settleUntil = now + _idleSettleMinutes;
                _settleTicks = _idleSettleTicks;
                _until = now + result.Minutes;
                break;

            case TaldatiaStepKind.Insert:
                // Put at the front, so steps inserted by an inserted step run before the ones
                // inserted earlier.
                _inserted.InsertRange(0, result.Steps);
                InsertedTotal = _inserted.Count;
                break;
        }
    }

    private void Shift(double minutes)
    {
        _lastWalkingAt += minutes;
        _settleUntil += minutes;
        // Real second waits are not moved, since the real clock doesn't follow game time.
        if (_waiting is Waiting.Minutes or Waiting.Idle) { _until += minutes; }
    }

    private void Arrived(int token)
    {
        // An arrival for an earlier walk, or one after the wait ended, is ignored.
        if (token == _token && _waiting == Waiting.Arrival) { _waiting = Waiting.None; }
    }

    private enum Waiting
    {
        None,

        /// <summary>Waiting on game minutes.</summary>
        Minutes,

        /// <summary>Waiting on real seconds.</summary>
        RealSeconds,

        /// <summary>Waiting on a walk to arrive, given up after a while with no walking.</summary>
        Arrival,

        /// <summary>
        /// Waiting on the character to settle, then on a walk ending or on the longest time.
        /// </summary>
        Idle,
    }

    /// <summary>
    /// Real time in seconds, set by the owner.
    /// </summary>
    internal Func<double> RealClock { get; set; } = () => 0;
}
