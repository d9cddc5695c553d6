/*
 * Reaches into MovementComponent's private fields through Harmony field references so callers can
 * pause and resume a walk, freeze a moving character in place and later restore its exact path,
 * and ask whether a walk is in progress or ends with a given callback. Every member checks the
 * references it uses for null and either skips that step or returns null.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework {
    internal static class TaldatiaWalkState
    {
        internal static readonly AccessTools.FieldRef<MovementComponent, MovementComponent.Status> Status
        = TaldatiaReflection.TryField<MovementComponent, MovementComponent.Status>("status");
        private static readonly AccessTools.FieldRef<MovementComponent, List<MovementData>> _movementData
            = TaldatiaReflection.TryField<MovementComponent, List<MovementData>>("movementData");
        private static readonly AccessTools.FieldRef<MovementComponent, int> _movementDataIndex
            = TaldatiaReflection.TryField<MovementComponent, int>("currentMovementDataIndex");
        private static readonly AccessTools.FieldRef<MovementComponent, int> _pathTargetIndex
            = TaldatiaReflection.TryField<MovementComponent, int>("currentPathTargetIndex");
        private static readonly AccessTools.FieldRef<MovementComponent, Action> _onFinishPath
            = TaldatiaReflection.TryField<MovementComponent, Action>("onFinishPath");
        private static readonly AccessTools.FieldRef<MovementComponent, Action> _onFinishAction
            = TaldatiaReflection.TryField<MovementComponent, Action>("onFinishAction");
        private static readonly AccessTools.FieldRef<MovementComponent, Action<float>> _onStartAction
            = TaldatiaReflection.TryField<MovementComponent, Action<float>>("onStartAction");
        private static readonly AccessTools.FieldRef<MovementComponent, float> _speed
            = TaldatiaReflection.TryField<MovementComponent, float>("speed");

        /// <summary>
        /// Sets the pause flag, then invokes the stored finish-action callback only if both its
        /// field reference and the callback itself exist.
        /// </summary>
        internal static void Pause(MovementComponent movement) {
            movement.IsPaused = true;
            if (_onFinishAction != null) {
                _onFinishAction(movement)?.Invoke();
            }
        }

        /// <summary>
        /// The start-action callback is re-invoked with the stored speed only while the component
        /// still reports moving; otherwise resuming just clears the flag.
        /// </summary>
        internal static void Resume(MovementComponent movement) {
            movement.IsPaused = false;

            if (movement.IsMoving && _onStartAction != null && _speed != null) {
                _onStartAction(movement)?.Invoke(_speed(movement));
            }
        }

        /// <summary>
        /// Snapshots status, path list, both indices and the pause flag, then makes the component
        /// look idle with an empty path and unpaused. The returned action puts the exact snapshot
        /// back, including the original list object. Returns null and changes nothing when a field
        /// reference is missing or the component isn't moving, so null means nothing to restore.
        /// </summary>
        internal static Action StandStill(MovementComponent movement) {
            if (Status == null || _movementData == null || _movementDataIndex == null || _pathTargetIndex == null || !movement.IsMoving) {
                return null;
            }

            var originalStatus = Status(movement);
            var originalMovementData = _movementData(movement);
            var originalMovementDataIndex = _movementDataIndex(movement);
            var originalPathTargetIndex = _pathTargetIndex(movement);
            var originalPaused = movement.IsPaused;

            Status(movement) = MovementComponent.Status.NotMoving;
            // Assigning a new list instead of clearing the current one leaves the saved list
            // untouched for the restore.
            _movementData(movement) = new List<MovementData>();
            _movementDataIndex(movement) = 0;
            _pathTargetIndex(movement) = 0;
            movement.IsPaused = false;

            return () => {
                Status(movement) = originalStatus;
                _movementData(movement) = originalMovementData;
                _movementDataIndex(movement) = originalMovementDataIndex;
                _pathTargetIndex(movement) = originalPathTargetIndex;
                movement.IsPaused = originalPaused;
            };
        }

        /// <summary>
        /// Null means the status field couldn't be read; otherwise true for either walking status,
        /// on a path or anywhere.
        /// </summary>
        internal static bool? IsUnderWay(MovementComponent movement)
            => Status == null ? null : Status(movement) is MovementComponent.Status.IsWalkingOnPath or MovementComponent.Status.IsWalkingAnywhere;

        /// <summary>
        /// Uses delegate equality, so true only when the stored finish-path callback equals the
        /// given delegate; null when the field reference is missing.
        /// </summary>
        internal static bool? IsWalkFinishing(MovementComponent movement, Action onFinish)
            => _onFinishPath == null ? null : _onFinishPath(movement) == onFinish;
    }
}
