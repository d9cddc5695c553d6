using HarmonyLib;
using System;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Holds a state on the player's animation while it is wanted.
    /// <para>
    /// Put back each frame, since the game may write its own state over it.
    /// </para>
    /// </summary>
    internal static class TaldatiaPlayerAnimation
    {
        private readonly static TaldatiaHolds<AnimationState> _holds = new(Apply, Release);

        /// <summary>Put back onto the body each frame, unless the game has taken control.</summary>
        internal static void Tick()
        {
            // Put back only when the state differs. While the game has control the hold stays, and
            // it is put back once control returns.
            if (_held is { } state && Animation is { } animation && animation.AnimationState != state && !TaldatiaPlayerControl.IsTakenByGame())
                animation.SetState(state);
        }

        internal static void ReleaseAll() => _holds.ReleaseAll();

        internal static IDisposable Hold(AnimationState state)
        {
            // Outside the game no hold is taken and a no-op is returned.
            if (!TaldatiaGame.IsInGame) return TaldatiaUndo.None;
            return _holds.Take(state);
        }

        private static PlayerAnimation Animation =>
            TaldatiaGame.IsInGame && MainGame.PlayerController != null ? MainGame.PlayerController.View.PlayerAnimation : null;

        private static AnimationState? _held;

        private static void Apply(AnimationState state)
        {
            _held = state;
            Animation?.SetState(state);
        }

        private static void Release()
        {
            if (_held is { } state && Animation is { } animation && animation.AnimationState == state) // only cleared while it is still ours
                animation.SetState(default(AnimationState));
            // Cleared even when the game has since changed the state, so Tick stops putting it
            // back.
            _held = null;
        }
    }
}
