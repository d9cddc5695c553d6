using BepInEx;
using System;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Changes how fast the player gets around.
    /// </summary>
    internal static class TaldatiaMovement
    {
        /// <summary>
        /// Runs the player faster, for the whole duration of the returned object.
        /// <para>
        /// A multiplier (2 is twice the speed) on the game's own
        /// <see cref="PlayerPhysicalBody.SpeedMultiplier"/>, so only the player's motion is changed.
        /// </para>
        /// </summary>
        internal static IDisposable SetSpeed(float multiplier)
        {
            if (!TaldatiaGame.IsInGame) return TaldatiaUndo.None;
            // Outside the game no hold is taken and a no-op is returned.
            return _speedHolds.Take(multiplier);
        }

        /// <summary>Multiplies the body's walking speed by the held multiplier, returning the old one to put back after.</summary>
        internal static float? SpeedUp(PlayerPhysicalBody body)
        {
            // At a multiplier of 1 the body is left alone and null means there is nothing to put
            // back.
            if (_speed == 1) return null;
            float previous = body.SpeedMultiplier;
            // Example: a body at 1.5 with a held 2 runs at 3, and 1.5 is returned.
            body.SpeedMultiplier = previous * _speed;
            return previous;
        }

        internal static void ReleaseAll() => _speedHolds.ReleaseAll();

        /// <summary>
        /// Letting go of the hold brings the multiplier back to 1.
        /// </summary>
        private readonly static TaldatiaHolds<float> _speedHolds = new(multiplier => _speed = multiplier, () => _speed = 1);

        private static float _speed = 1;
    }
}
