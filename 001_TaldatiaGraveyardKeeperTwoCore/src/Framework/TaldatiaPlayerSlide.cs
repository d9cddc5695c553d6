using System;
using BepInEx.Logging;
using Pathfinding;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// A walk for the player to a spot, handed to the game's own `MovementComponent` on the player's seeker,
/// that calls back once the player has arrived.
internal sealed class TaldatiaPlayerSlide : IDisposable
{
    internal const float StepPace = 1.5f;
    internal const float WalkPace = 3.3f;

    private static TaldatiaPlayerSlide? _current;

    private readonly Action _arrived;
    private readonly ManualLogSource _logger;
    private readonly Action _finish;

    private TaldatiaPlayerSlide(Action arrived, ManualLogSource logger)
    {
        _arrived = arrived;
        _logger = logger;
        _finish = Finish;
    }

    internal bool IsDone { get; private set; }
    internal Action? Ended { get; set; }

    /// `true` when the walk reached its spot - `IsDone` alone also means it was cancelled or had no way.
    internal bool Arrived { get; private set; }

    internal static TaldatiaPlayerSlide Start(Vector3 position, Action arrived, ManualLogSource logger, bool overNavmesh = false, float pace = StepPace)
    {
        var walk = new TaldatiaPlayerSlide(arrived, logger);
        var controller = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
        if (controller == null)
        {
            walk.IsDone = true;
            return walk;
        }
        var movement = controller.MovementComponent;
        // A walk still under way is ended first, and stopped unless it is already finishing.
        var prior = _current;
        if (prior is not null && !prior.IsDone)
        {
            prior.End();
            // A null answer from IsWalkFinishing also stops the player; only a plain false leaves
            // the movement running.
            if (movement.IsMoving && TaldatiaWalkState.IsWalkFinishing(movement, prior._finish) != false) movement.ForceStop();
        }
        _current = walk;
        TaldatiaPlayerControl.ReleaseFacing(controller);
        var scene = MainGame.PlayerData.currentGameSceneId;
        movement.StartPath(position, scene, scene,
            overNavmesh ? MovementType.PathOverNavmesh : MovementType.PathOverField, pace, "", walk._finish,
            controller.PlayerLocalAreaMovement.Seeker);
        // When the game starts no movement for the path, the walk ends at once instead of waiting
        // forever.
        if (!walk.IsDone && TaldatiaWalkState.IsUnderWay(movement) == false) walk.NoWay(position);
        return walk;
    }

    public void Dispose()
    {
        if (IsDone) return;
        IsDone = true;
        // Only the current walk may stop the player; an older one is marked done and nothing more.
        if (!ReferenceEquals(_current, this)) return;
        _current = null;
        // The player is stopped where he stands, unless the walk is already finishing.
        var controller = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
        if (controller != null && controller.MovementComponent.IsMoving
            && TaldatiaWalkState.IsWalkFinishing(controller.MovementComponent, _finish) != false)
            controller.MovementComponent.ForceStop();
    }

    private void End()
    {
        if (IsDone) return;
        IsDone = true;
        Ended?.Invoke();
    }

    /// There is no way to the spot: the player stays where he stands and the game is told the path is complete.
    private void NoWay(Vector3 position)
    {
        _logger.LogWarning($"{nameof(TaldatiaPlayerSlide)}|No way to ({position.x:0.00}, {position.z:0.00}), the player stays put.");
        if (ReferenceEquals(_current, this)) _current = null;
        End();
        var controller = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
        // The game is told the path is done so it does not keep waiting for the walk.
        if (controller != null) controller.OnPathComplete(controller.MovementComponent);
    }

    private void Finish()
    {
        // A finish for a cancelled or replaced walk is ignored.
        if (IsDone || !ReferenceEquals(_current, this)) return;
        _current = null;
        var controller = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
        // Arrival needs a live controller and a completion that is not Failed; the arrived
        // callback runs only then.
        Arrived = controller != null && controller.MovementComponent.Completion != MovementComponent.CompletionState.Failed;
        End();
        if (!Arrived)
        {
            if (controller != null) _logger.LogWarning($"{nameof(TaldatiaPlayerSlide)}|The slide could not reach its spot, so it does not call back.");
            return;
        }
        if (_arrived is not null) TaldatiaSafe.Run(_arrived, _logger, $"{nameof(TaldatiaPlayerSlide)}|{TaldatiaSafe.Describe(_arrived)}");
    }
}
