using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

public sealed class TaldatiaNpc : IDisposable
{
    internal const float VillagerSpeed = 1.125f;

    private static readonly HashSet<TaldatiaNpc> _animating = new HashSet<TaldatiaNpc>();

    private static readonly Dictionary<WgoData, TaldatiaNpc> _walkedBy = new Dictionary<WgoData, TaldatiaNpc>();

    private static readonly FieldInfo _speechBubbles = AccessTools.Field(typeof(UISpeechBubble), "activeBubbles");

    private static readonly AccessTools.FieldRef<UISpeechBubble, bool> _canSkip =
        TaldatiaReflection.TryField<UISpeechBubble, bool>("canSkipBubble");

    private const float _clipCheckSeconds = 0.1f;

    private const int _clipLoadTicks = 5;

    private const string _busyResource = "busy";

    private const string _onSpotResource = "on_spot";

    private static int _walks;

    private readonly TaldatiaFrameworkPlugin _owner;

    private readonly bool _spawned;

    private readonly Action<TaldatiaNpc> _onDisposed;

    private int _walk;

    private Action _finish;

    private int _arrival;

    private string _arrivedAt;

    private Vector3 _arrivedPosition;

    private bool _animated;

    private string _waitingTrigger;

    private string _playing;

    private Func<bool> _resume;

    private int _loadedTicks;

    private IDisposable _waitingForLoad;

    private IDisposable _scenePause;

    private bool _disposed;

    private string _claimedHere;

    private bool _collidesWithPlayer = true;

    internal float Speed { get; set; } = VillagerSpeed;

    internal IReadOnlyList<TaldatiaNpcDoorway> Doorways { get; set; } = Array.Empty<TaldatiaNpcDoorway>();

    internal TaldatiaNpc(
        TaldatiaFrameworkPlugin owner,
        WgoData data,
        bool created,
        Action<TaldatiaNpc> onDisposed)
    {
        _owner = owner;
        Data = data;
        _spawned = created;
        _onDisposed = onDisposed;
    }

    public WgoData Data { get; private set; }

    /// <summary>Whether the player collides with this villager.</summary>
    public bool CollidesWithPlayer
    {
        get { return _collidesWithPlayer; }
        set
        {
            _collidesWithPlayer = value;
            TaldatiaNpcCollision.Set(this, value);
        }
    }

    public string Id => Data.MovableObjectId;

    /// <summary>The relationship id this NPC's reputation lives under, which need not be Id.</summary>
    public string ReputationId => TaldatiaNpcs.ReputationOf(Id);

    public Vector3 Position => Data.Position;

    public bool IsGone => _disposed
        || !TaldatiaGame.IsInGame
        || !ReferenceEquals(MainGame.WorldData.GetWgoData(Data.UniqueId), Data);

    public bool IsWalking
    {
        get
        {
            return !IsGone
                && Data.MovementComponent is { } walk
                && walk.IsMoving;
        }
    }

    public bool IsRunning => !IsGone && TaldatiaNpcCommand.IsRunning(Data);

    /// <summary>Game minutes from now until the block this NPC is on gives way to the next; zero when there is no such block.</summary>
    public double MinutesLeftInBlock => NextBlockStart is { } start
        ? TaldatiaDayPlan.MinutesUntil(start, TaldatiaClock.TimeOfDay)
        : 0;

    internal float? NextBlockStart { get; set; }

    internal bool IsSpawned => _spawned;

    internal bool IsDisposed => _disposed;

    internal string Origin { get; set; }

    internal Func<bool> LogWhen { get; set; }

    internal bool LogSteps => LogWhen?.Invoke() ?? false;

    internal string ClaimedPoint => TaldatiaNpcs.Claims.PointOf(Data);

    /// <summary>Whether <see cref="WalkTo"/> has found its claimed point taken on arrival.</summary>
    internal bool PointTaken { get; private set; }

    /// <summary>
    /// Walks to the point called pointId, passing through the doorways in between, and turns to
    /// face it when it has a direction. arrived runs when they get there, failed when they cannot.
    /// </summary>
    public bool WalkTo(string pointId, TaldatiaWalk walk = TaldatiaWalk.Paths, System.Action arrived = null, System.Action failed = null)
    {
        return WalkTo(pointId, walk, arrived, failed, false);
    }

    internal bool WalkTo(
        string pointId,
        TaldatiaWalk walk,
        System.Action arrived,
        System.Action failed,
        bool fromOrigin = false)
    {
        if(IsGone)
        {
            return false;
        }

        var target = TaldatiaWorld.Point(pointId);
        if(target == null)
        {
            Log("no point " + pointId + ", not walking");
            return false;
        }

        // Only the first attempt can retry from Origin, so a villager with no path from there
        // either does not teleport and retry without end.
        Func<bool> fromOriginAgain = fromOrigin ? null : () => WalkTo(pointId, walk, arrived, failed, fromOrigin: true);

        var doorway = DoorwayOut(pointId);
        if(doorway != null)
        {
            // A doorway that is its own way out leads straight to the target, with that doorway's
            // walk type.
            if(doorway.Via == pointId)
            {
                return Leg(target, doorway.Walk, arrived, failed, fromOriginAgain);
            }

            Log("leaves " + doorway.Point + " by " + doorway.Via);
            // When the rest of the walk cannot start, failed is called; arrived is only passed on
            // to that rest.
            return Leg(doorway.Via, doorway.Walk, () => Then(WalkTo(pointId, walk, arrived, failed, fromOrigin), failed), failed, fromOriginAgain);
        }

        var coming = DoorwayIn(pointId);
        if(coming != null)
        {
            // A villager already standing on the doorway's way in walks the last leg with that
            // doorway's walk type.
            if(!IsOn(coming.Via))
            {
                Log("comes to " + pointId + " by " + coming.Via);
                return Leg(coming.Via, walk, () => Then(Leg(target, coming.Walk, arrived, failed, fromOriginAgain), failed), failed, fromOriginAgain);
            }

            walk = coming.Walk;
        }

        return Leg(target, walk, arrived, failed, fromOriginAgain);
    }

    /// <summary>
    /// Stops this villager's walk; the handlers of a walk that is stopped are not called.
    /// </summary>
    public void StopWalking()
    {
        if(IsGone)
        {
            return;
        }

        // _arrivedAt is only dropped for this handle's own walk, so a stop cannot clear the
        // arrival of another handle's walk.
        if(IsOwnWalkUnderWay())
        {
            _arrivedAt = null;
        }

        _walk = 0;
        _finish = null;
        _arrival = 0;
        DropScenePause();
        CancelWaitingPlay();
        if(Data.MovementComponent is { } walk)
        {
            walk.IsPaused = false;
            if(walk.IsMoving)
            {
                walk.ForceStop();
            }
        }
    }

    /// <summary>Puts this villager where one of the world's points is and turns them to face as it does.</summary>
    public bool Teleport(string pointId)
    {
        var point = !IsGone ? TaldatiaWorld.Point(pointId) : null;
        if(point == null)
        {
            return false;
        }

        KeepBaseGamePlace();
        StopWalking();
        Data.Position = point.Position;
        if(point.Direction != Direction.None)
        {
            Data.MovableDirection = point.Direction.ConvertToVector2XZ();
        }

        Log("teleported to " + pointId);
        return true;
    }

    /// <summary>Puts this villager at a position of their own.</summary>
    public bool Teleport(Vector3 position)
    {
        if(IsGone)
        {
            return false;
        }

        KeepBaseGamePlace();
        StopWalking();
        Data.Position = position;
        Log(string.Format("teleported to ({0:0.00}, {1:0.00})", position.x, position.z));
        return true;
    }

    /// <summary>
    /// Rolls against chance with a random source that stays the same all game minute for this
    /// villager, and returns that source when the roll succeeded, null when it did not.
    /// </summary>
    public System.Random RollChance(float chance, string what = "a trip")
    {
        return RollChance(chance, out _, what);
    }

    /// <summary>
    /// As RollChance, and <paramref name="rolled"/> is what the roll came to whichever way it went.
    /// </summary>
    public System.Random RollChance(float chance, out double rolled, string what = "a trip")
    {
        // Spawned villagers roll by their unique id, others by Id, so two spawned copies with one
        // Id roll apart.
        var roll = TaldatiaRolls.ThisMinute(_spawned ? Data.UniqueId.ToString() : Id);
        rolled = roll.NextDouble();
        // A chance of 1 always succeeds, since NextDouble is below 1; a chance below 0 never does.
        if(rolled <= chance)
        {
            return roll;
        }

        Log(string.Format(
            "skipped, rolled {0:0.00} and {1} needs {2:0.00} or less",
            rolled,
            what,
            chance));
        return null;
    }

    public void Face(Direction direction)
    {
        if(IsGone)
        {
            return;
        }

        KeepBaseGamePlace();
        Data.MovableDirection = direction.ConvertToVector2XZ();
    }

    public void Face(Vector3 point)
    {
        var direction = new Vector2(point.x - Position.x, point.z - Position.z);
        // Under about 0.01 units away the direction is undefined, so they keep facing as they do.
        if(IsGone || direction.sqrMagnitude < 0.0001f)
        {
            return;
        }

        KeepBaseGamePlace();
        Data.MovableDirection = direction.normalized;
    }

    /// <summary>Speaks a line with a speech bubble above this villager.</summary>
    public void Say(string text, float seconds = 0)
    {
        if(IsGone)
        {
            return;
        }

        Bubble.Talk(new PhraseData(false, Data, text, () => { }, null, SpeechBubbleType.Normal, LazyBearTechnology.UIBasicBubble.ForceCornerPosition.None, seconds, false));

        // The player cannot skip the bubble this line shows.
        if(_speechBubbles?.GetValue(null) is Dictionary<int, UISpeechBubble> bubbles
            && bubbles.TryGetValue(Data.GetHashCode(), out var bubble)
            && bubble != null
            && _canSkip != null)
        {
            _canSkip(bubble) = false;
        }

        Log("says " + text);
    }

    /// <summary>
    /// Fires one of this villager's events.
    /// </summary>
    public void FireEvent(string eventName)
    {
        if(IsGone)
        {
            return;
        }

        // These two game resources are reset before the event fires; a value already 0 is left
        // alone and not logged.
        ClearScriptFlag(_busyResource);
        ClearScriptFlag(_onSpotResource);
        Log("firing the " + eventName + " event");
        KeepBaseGamePlace();
        TaldatiaGameMoves.OurEvent(Data);
        TaldatiaGameMoves.Ours(() => Data.FireEvent(eventName));
    }

    /// <summary>
    /// Plays an animation on this villager. Returns false when they are gone or have no clip of
    /// their own for it, in which case they play nothing.
    /// </summary>
    public bool Animate(string trigger)
    {
        if(IsGone)
        {
            return false;
        }

        CancelWaitingPlay();

        var has = TaldatiaNpcs.HasClipFor(Data, trigger);
        if(has != null)
        {
            if(has == true)
            {
                Trigger(trigger);
                Log("playing " + trigger);
                return true;
            }

            Log("no clip of their own for " + trigger + ", not playing it");
            return false;
        }

        // Their animations are not known yet: check again until they are.
        _waitingTrigger = trigger;
        _loadedTicks = 0;
        _waitingForLoad = _owner.Events.EveryRealSeconds(_clipCheckSeconds, PlayOnceLoaded);
        Log(trigger + " waits until their animations load");
        // True here only means the play is waiting; it can still end with nothing played.
        return true;
    }

    /// <summary>
    /// Runs a script of steps on this villager: see <see cref="TaldatiaNpcCommand"/>. Returns the
    /// handle that stops the run, which is disposed with the session. Null when they are gone.
    /// </summary>
    public IDisposable RunSteps(TaldatiaNpcSteps steps, Action done = null)
    {
        if(IsGone)
        {
            return null;
        }

        var command = new TaldatiaNpcCommand(this, _owner, steps, done);
        command.Owned = _owner.SessionSubscriptions.Add(command);
        return command.Owned;
    }

    /// <summary>Whether the point is free for this villager.</summary>
    public bool IsFree(string pointId)
    {
        return TaldatiaNpcs.IsFree(pointId, Data);
    }

    /// <summary>Why the point is not free for this villager.</summary>
    public string BlockedReason(string pointId)
    {
        return TaldatiaNpcs.WhyBlocked(pointId, Data);
    }

    /// <summary>
    /// Claims a point for this villager. False when it cannot be claimed, because someone else
    /// holds it or the game's life simulator gave it to someone else.
    /// </summary>
    public bool Claim(string pointId)
    {
        if(IsGone)
        {
            return false;
        }

        PointTaken = false;
        var holder = TaldatiaNpcs.Claims.HolderOf(pointId);
        var someoneElse = holder != null && holder != Data;
        if(TaldatiaNpcs.Claims.Claim(pointId, Data, TaldatiaNpcs.IsTakenInGame(pointId, Data)))
        {
            _claimedHere = pointId;
            Log("claimed " + pointId);
            return true;
        }

        Log(someoneElse
            ? "could not claim " + pointId + ", someone else holds it"
            : "could not claim " + pointId + ", the game's life simulator gave it to someone else");
        return false;
    }

    public void Dispose()
    {
        if(_disposed)
        {
            return;
        }

        if(!IsGone)
        {
            StopOwnWalk();
            if(_animated)
            {
                ResetAnimation();
            }

            if(_spawned)
            {
                TaldatiaNpcs.RemoveSpawned(Data);
            }
        }

        CancelWaitingPlay();
        TaldatiaNpcCollision.Forget(this);

        // A handle still holding what it claimed gives it back.
        if(_claimedHere != null && ClaimedPoint == _claimedHere)
        {
            TaldatiaNpcs.Claims.Release(Data);
        }

        if(_spawned)
        {
            TaldatiaNpcs.ForgetSpawned(this);
        }
        else
        {
            // Base game villagers go back to their base game place once nothing drives them;
            // spawned ones are removed instead.
            PutBackIfFree();
        }

        ForgetWalk();
        _animating.Remove(this);
        _disposed = true;
        _onDisposed(this);
    }


    internal static void ForgetWalkers()
    {
        _walkedBy.Clear();
    }

    private bool IsWalkedByAnother()
    {
        // A disposed handle, or one whose walk has ended, does not count as walking them.
        return _walkedBy.TryGetValue(Data, out var other)
            && !ReferenceEquals(other, this)
            && !other._disposed
            && other.IsOwnWalkUnderWay();
    }

    private void ForgetWalk()
    {
        if(!IsGone && _walkedBy.TryGetValue(Data, out var other) && ReferenceEquals(other, this))
        {
            _walkedBy.Remove(Data);
        }
    }

    /// <summary>
    /// Clears the custom animation of each villager still playing one, and puts it back when the
    /// returned scope is disposed.
    /// </summary>
    internal static IDisposable ClearAnimationsForSave()
    {
        var cleared = new List<(WgoData, string)>();
        foreach(var animating in _animating)
        {
            if(animating.IsGone)
            {
                continue;
            }

            if(animating._playing is { } trigger)
            {
                cleared.Add((animating.Data, trigger));
                // An empty trigger is written before saving so the save holds no custom animation;
                // the undo writes each trigger back.
                animating.Data.SetCustomAnimationTrigger(string.Empty);
            }
        }

        return new TaldatiaUndo(() =>
        {
            foreach(var (data, trigger) in cleared)
            {
                data.SetCustomAnimationTrigger(trigger);
            }
        });
    }

    internal void PutBackIfFree(TaldatiaNpcSchedule ending = null)
    {
        // Nothing is put back while a schedule other than the ending one, a step run, or another
        // handle's walk still drives them.
        if(!TaldatiaGame.IsInGame || IsGone || _spawned || TaldatiaNpcSchedule.IsScheduled(Data, ending) || TaldatiaNpcCommand.IsRunning(Data) || IsWalkedByAnother())
        {
            return;
        }

        StopOwnWalk();
        CancelWaitingPlay();
        if(_animated)
        {
            ResetAnimation();
        }

        if(TaldatiaBaseGamePlaces.PutBack(Data))
        {
            Log("nothing drives them any more, put back where the base game has them");
        }
    }

    /// <summary>
    /// Stops this villager's walk when it is this handle's own, and otherwise only forgets it.
    /// </summary>
    internal void StopOwnWalk()
    {
        if(IsGone)
        {
            return;
        }

        if(IsOwnWalkUnderWay())
        {
            StopWalking();
        }
        else
        {
            _walk = 0;
            _finish = null;
            _arrival = 0;
            DropScenePause();
        }
    }

    /// <summary>
    /// Lets go of the point this villager holds.
    /// </summary>
    internal void ReleaseClaim()
    {
        PointTaken = false;
        if(ClaimedPoint is { } point)
        {
            TaldatiaNpcs.Claims.Release(Data);
            Log("released " + point);
        }
    }

    /// <summary>
    /// Holds this villager's walk while a story scene plays.
    /// </summary>
    internal void PauseForScene()
    {
        if(_scenePause == null
            && !IsGone
            && Data.MovementComponent is { } walk
            && walk.IsMoving)
        {
            _scenePause = TaldatiaWalkPause.Hold(Data);
            Log("stopped for the story scene");
        }
    }

    internal void ResumeAfterScene()
    {
        if(_scenePause == null)
        {
            return;
        }

        DropScenePause();
        Log("the story scene ended");
    }

    /// <summary>
    /// Forgets this handle's walk and animation; the walk is stopped unless the game walks them on.
    /// </summary>
    internal void LetGo(bool gameWalks)
    {
        var walking = IsOwnWalkUnderWay();
        _walk = 0;
        _finish = null;
        _arrival = 0;
        _arrivedAt = null;
        CancelWaitingPlay();
        DropScenePause();
        // State is cleared even when they are gone; only the stop and animation reset need live
        // data.
        if(IsGone || Data.MovementComponent is not { } walk)
        {
            return;
        }

        // The game's own walk continues when gameWalks is set, or when the walk was not this
        // handle's.
        if(walking && !gameWalks && walk.IsMoving)
        {
            walk.ForceStop();
        }

        if(_animated)
        {
            ResetAnimation();
        }
    }

    /// <summary>
    /// Moves this handle onto the villager's data in a new session, carrying on a walk under way
    /// or the animation they were playing.
    /// </summary>
    internal void Rebind(WgoData data)
    {
        // Read before any state is cleared, because the clears below would lose the walk and
        // animation to resume.
        var walk = _walk != 0 ? _resume : null;
        var animation = _animated ? _playing : _waitingTrigger;
        DropScenePause();
        ForgetWalk();
        _arrivedAt = null;
        Data = data;
        _walk = 0;
        _finish = null;
        _animated = false;
        _animating.Remove(this);
        CancelWaitingPlay();
        if(walk != null)
        {
            Log("walks on after the save");
            // The stored resume closure captured this handle, so it now starts on the new Data.
            walk();
        }
        else if(animation != null)
        {
            Animate(animation);
        }
    }

    internal bool IsOn(string pointId)
    {
        if(IsGone || Data.IsHidden)
        {
            return false;
        }

        // The point this handle's own walk finished at, while they are still where it landed them.
        if(_arrivedAt == pointId
            && Position == _arrivedPosition
            && !TaldatiaWalkState.IsUnderWay(Data.MovementComponent).GetValueOrDefault())
        {
            return true;
        }

        var occupied = Data.occupiedPointOfInterest;
        // A point of interest the game has them on overrides everything below.
        if(!string.IsNullOrEmpty(occupied))
        {
            return occupied == pointId;
        }

        // At their life simulator home unless the simulator is moving them.
        var lifeAction = MainGame.Instance.GameSave.npcLifeSimulatorData.ActionsData.FirstOrDefault(action => action.WgoId == Data.UniqueId);
        if(Data.Definition?.npcLifeSimHome == pointId)
        {
            // Being on the home point counts unless the simulator has a Move action for them.
            return lifeAction == null || lifeAction.ActionType != NPCLifeSimulatorActionType.Move;
        }

        return false;
    }

    internal bool WalkToSpot(float x, float z, System.Action arrived, System.Action failed = null, bool straight = false)
    {
        if(IsGone)
        {
            return false;
        }

        var doorway = DoorwayOut(null);
        if(doorway != null)
        {
            Log("leaves " + doorway.Point + " by " + doorway.Via);
            return Leg(doorway.Via, doorway.Walk, () => Then(WalkToSpot(x, z, arrived, failed, straight), failed), failed, null);
        }

        return StartWalk(
            new Vector3(x, Position.y, z),
            Data.WorldId,
            straight ? MovementType.Straight : MovementType.Navmesh,
            string.Format("({0:0.00}, {1:0.00})", x, z),
            null,
            arrived,
            failed);
    }

    internal bool WalkThroughSpots(IReadOnlyList<Vector3> corners, System.Action arrived, System.Action failed = null)
    {
        if(IsGone || corners.Count == 0)
        {
            return false;
        }

        var doorway = DoorwayOut(null);
        if(doorway != null)
        {
            Log("leaves " + doorway.Point + " by " + doorway.Via);
            return Leg(doorway.Via, doorway.Walk, () => Then(WalkThroughSpots(corners, arrived, failed), failed), failed, null);
        }

        var end = corners[corners.Count - 1];
        return StartWalk(
            new Vector3(end.x, Position.y, end.z),
            Data.WorldId,
            MovementType.Navmesh,
            string.Format("({0:0.00}, {1:0.00})", end.x, end.z),
            null,
            arrived,
            failed,
            null,
            corners);
    }

    /// <summary>
    /// Runs user code fired by the framework's own events, reporting what failed.
    /// </summary>
    internal bool RunSafely(System.Action action, Delegate code)
    {
        return TaldatiaSafe.Run(action, _owner.PluginLogger, "TaldatiaNpcSteps|" + TaldatiaSafe.Describe(code));
    }

    internal void Log(string line)
    {
        if(!LogSteps)
        {
            return;
        }

        _owner.PluginLogger.LogDebug(string.Format(
            "day {0} {1} {2}: {3}",
            TaldatiaClock.Day,
            TaldatiaClock.TimeText,
            Id,
            line));
    }

    private void ClearScriptFlag(string resource)
    {
        var value = Data.GetGameRes(resource);
        if(value == 0)
        {
            return;
        }

        Data.SetGameRes(resource, 0);
        Log(string.Format("{0} was {1}, set to 0", resource, value));
    }

    private TaldatiaNpcDoorway DoorwayOut(string targetId)
    {
        // The first doorway they are on that is not the target takes them out.
        return Doorways.FirstOrDefault(doorway => doorway.Point != targetId && IsOn(doorway.Point));
    }

    private TaldatiaNpcDoorway DoorwayIn(string targetId)
    {
        return Doorways.FirstOrDefault(doorway => doorway.Point == targetId && !IsOn(doorway.Point));
    }

    private void KeepBaseGamePlace()
    {
        if(!_spawned)
        {
            TaldatiaBaseGamePlaces.Remember(Data);
        }
    }

    private static void Then(bool started, System.Action failed)
    {
        if(!started && failed != null)
        {
            failed();
        }
    }

    private bool Leg(string pointId, TaldatiaWalk walk, System.Action then, System.Action failed, Func<bool> fromOriginAgain)
    {
        var point = TaldatiaWorld.Point(pointId);
        if(point != null)
        {
            return Leg(point, walk, then, failed, fromOriginAgain);
        }

        Log("no point " + pointId + " to pass through, not walking");
        return false;
    }

    /// <summary>
    /// Paths maps to MovementType.Paths, and so does any other value.
    /// </summary>
    private bool Leg(GDPointData target, TaldatiaWalk walk, System.Action arrived, System.Action failed, Func<bool> fromOriginAgain)
    {
        var movementType = walk switch
        {
            TaldatiaWalk.Navmesh => MovementType.Navmesh,
            TaldatiaWalk.Straight => MovementType.Straight,
            _ => MovementType.Paths,
        };

        var route = walk == TaldatiaWalk.Paths
            ? TaldatiaNpcs.RoutePoints(Position, target.Id, out _)
            : null;
        // Without a route by paths, Origin is tried once; otherwise the walk is skipped and false
        // is returned, with failed not called.
        if(walk == TaldatiaWalk.Paths && route == null)
        {
            if(fromOriginAgain != null
                && Origin is { } home
                && Teleport(home))
            {
                Log("no path to " + target.Id + ", put back at " + home + " to try from there");
                return fromOriginAgain();
            }

            Log(string.Format(
                "no path to {0} ({1:0} units away), skipping it",
                target.Id,
                TaldatiaWorld.FlatDistance(Position, target.Position)));
            return false;
        }

        return StartWalk(
            target.Position,
            target.GameSceneDataId,
            movementType,
            target.Id,
            target,
            arrived,
            failed,
            route);
    }

    private bool StartWalk(
        Vector3 position,
        string destinationWorldId,
        MovementType type,
        string label,
        GDPointData target,
        System.Action arrived,
        System.Action failed,
        List<GDPointData> route = null,
        IReadOnlyList<Vector3> corners = null)
    {
        var movement = Data.MovementComponent;
        if(movement == null)
        {
            return false;
        }

        KeepBaseGamePlace();

        // A custom walk replaces whatever they were doing, and the previous walk's handlers
        // are not told it got there.
        StopWalking();
        _arrivedAt = null;
        PointTaken = false;

        if(_animated)
        {
            ResetAnimation();
        }

        // Walk ids come from a counter shared by all handles and start at 1, so zero can mean no
        // walk.
        var walkId = ++_walks;
        _walk = walkId;

        var guided = route != null && target != null;
        // A walk by paths resumes by planning its route again from where they stand; any other
        // walk repeats its start with the same arguments.
        _resume = guided
            ? () => Leg(target, TaldatiaWalk.Paths, arrived, failed, null)
            : () => StartWalk(position, destinationWorldId, type, label, target, arrived, failed, null, corners);

        // The game can finish the walk before starting it returns; the outcome is handed over
        // once it has.
        var starting = true;
        var finishedWhileStarting = false;

        void finish()
        {
            TaldatiaPlannedRoute.Forget(movement);
            if(starting)
            {
                finishedWhileStarting = true;
                return;
            }

            HandFinish(movement.Completion == MovementComponent.CompletionState.Unreachable);
        }

        void HandFinish(bool unreachable)
        {
            // A finish from an earlier walk, one stopped since, or one whose villager is gone is
            // ignored, because a later walk has reassigned _walk or StopWalking has cleared it.
            if(walkId != _walk || IsGone)
            {
                return;
            }

            _walk = 0;
            _finish = null;

            if(unreachable)
            {
                Log("could not reach " + label + ", the walk ends there");
                HandOn(walkId, failed);
                return;
            }

            if(target != null)
            {
                if(target.Direction != Direction.None)
                {
                    Data.MovableDirection = target.Direction.ConvertToVector2XZ();
                }

                _arrivedAt = target.Id;
                _arrivedPosition = Position;
                CheckArrival(target);
            }

            HandOn(walkId, arrived);
        }

        MovementComponent.StartPathResult Walk()
        {
            return movement.StartPath(
                position,
                Data.WorldId,
                destinationWorldId,
                type,
                Speed,
                "",
                finish);
        }

        _finish = finish;
        // Marks this handle as the one driving the villager, so other handles do not put them back
        // while this walk is under way.
        _walkedBy[Data] = this;
        MovementComponent.StartPathResult result;
        var planned = false;
        result = TaldatiaGameMoves.Ours(() =>
            route != null
                ? TaldatiaPlannedRoute.Walk(movement, route, Walk, out planned)
                : corners != null
                    ? TaldatiaPlannedRoute.WalkCorners(movement, corners, Walk, out planned)
                    : Walk());
        // Everything the game reports from here on arrives through finish as usual, so the
        // hand-off from inside the start ends here.
        starting = false;

        Log(string.Format(
            "{0} walk to {1}{2}, {3}",
            corners != null ? "straight" : type switch
            {
                MovementType.Straight => "straight",
                MovementType.Navmesh => "navmesh",
                _ => "paths",
            },
            label,
            planned ? string.Format(" by {0} {1}", route?.Count ?? corners.Count, corners != null ? "corners" : "points") : "",
            result));

        // The handlers of a walk that never started are never called; this clears the walk only
        // when no other walk has replaced it in the meantime.
        if(result == MovementComponent.StartPathResult.InvalidTarget)
        {
            if(walkId == _walk)
            {
                _walk = 0;
                _finish = null;
            }

            return false;
        }

        if(finishedWhileStarting)
        {
            // A walk that finished while starting counts as unreachable only when the start did
            // not report Ok and the component says so.
            HandFinish(result != MovementComponent.StartPathResult.Ok
                && movement.Completion == MovementComponent.CompletionState.Unreachable);
        }

        return true;
    }

    /// <summary>
    /// Hands a walk's outcome over on the next update, unless another walk of this villager's
    /// has started in between or they are gone.
    /// </summary>
    private void HandOn(int walkId, System.Action callback)
    {
        if(callback == null)
        {
            return;
        }

        _arrival = walkId;
        TaldatiaNpcs.OnNextUpdate(delegate
        {
            // The callback is dropped when a newer walk has started, or another arrival has been
            // queued, in the update between finishing and handing on.
            if(_arrival != walkId || _walk != 0 || IsGone)
            {
                return;
            }

            _arrival = 0;
            TaldatiaSafe.Run(callback, _owner.PluginLogger, "TaldatiaNpc|" + TaldatiaSafe.Describe(callback));
        });
    }

    /// <summary>
    /// Whether the walk this handle started is still under way on the movement component.
    /// </summary>
    private bool IsOwnWalkUnderWay()
    {
        // _finish is compared with the component's callback so a walk the game started since is
        // not taken for this one.
        return _walk != 0
            && _finish != null
            && Data.MovementComponent is { } walk
            && TaldatiaWalkState.IsWalkFinishing(walk, _finish) != false;
    }

    private void PlayOnceLoaded()
    {
        if(IsGone || _waitingTrigger is not { } trigger)
        {
            CancelWaitingPlay();
            return;
        }

        var has = TaldatiaNpcs.HasClipFor(Data, trigger);
        if(has == true)
        {
            CancelWaitingPlay();
            Trigger(trigger);
            Log("animations loaded, playing " + trigger);
        }
        else if(has == null)
        {
            // While the clips are still unknown the count restarts, so only five checks in a row
            // that find no clip give up, 0.5 seconds at 0.1 seconds each.
            _loadedTicks = 0;
        }
        else if(++_loadedTicks >= _clipLoadTicks)
        {
            CancelWaitingPlay();
            Log("no clip of their own for " + trigger + ", not playing it");
        }
    }

    private void CancelWaitingPlay()
    {
        _waitingTrigger = null;
        _waitingForLoad?.Dispose();
        _waitingForLoad = null;
    }

    private void Trigger(string trigger)
    {
        Data.SetTriggerToAnimator(trigger);
        Data.SetCustomAnimationTrigger(trigger);
        _playing = trigger;
        _animated = true;
        _animating.Add(this);
    }

    private void ResetAnimation()
    {
        _animated = false;
        _animating.Remove(this);
        Data.SetCustomAnimationTrigger(string.Empty);
        Data.SetTriggerToAnimator(AnimationComponentBase.RESET_TO_IDLE_TRIGGER);
    }

    /// <summary>
    /// The field is cleared before disposal, so a re-entrant call cannot dispose the pause twice.
    /// </summary>
    private void DropScenePause()
    {
        var pause = _scenePause;
        _scenePause = null;
        pause?.Dispose();
    }

    private void CheckArrival(GDPointData point)
    {
        // Only the point claimed by this villager is checked, and once it has been found taken it
        // is not checked again.
        if(PointTaken || ClaimedPoint != point.Id)
        {
            return;
        }

        var occupant = TaldatiaNpcs.WhoIsStandingOn(point.Position, Data);
        if(occupant == null)
        {
            return;
        }

        PointTaken = true;
        Log(point.Id + " was taken while walking there (" + occupant + ")");
    }
}
