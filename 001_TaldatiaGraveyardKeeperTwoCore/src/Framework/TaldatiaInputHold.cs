/*
 * Acquire and Release keep a count, so nested holders share a single hold. Only the first Acquire
 * records whether input was active and turns it off. Only the Release that brings the count back
 * to zero restores that recorded state. The key lists are reached through LazyInput's private
 * instance and fields.
 */
using System.Collections.Generic;
using HarmonyLib;
using LazyBearTechnology;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // Turns the game's input off while anything holds it, clearing the pressed and held
    // keys, and restores the earlier input state once the last holder releases.
    internal static class TaldatiaInputHold
    {
        private static readonly AccessTools.FieldRef<LazyInput> _instance =
            AccessTools.StaticFieldRefAccess<LazyInput>(AccessTools.Field(typeof(LazyInput), "instance"));
        private static readonly AccessTools.FieldRef<LazyInput, List<GameKey>> _pressedKeys =
            AccessTools.FieldRefAccess<LazyInput, List<GameKey>>("pressedKeys");
        private static readonly AccessTools.FieldRef<LazyInput, List<GameKey>> _heldKeys =
            AccessTools.FieldRefAccess<LazyInput, List<GameKey>>("holdedKeys");
        private static int _holders;
        private static bool _wasActive;

        internal static void Acquire()
        {
            if (_holders++ == 0)
            {
                // This is recorded only by the first holder, so a later Acquire cannot overwrite
                // the state to restore.
                _wasActive = LazyInput.IsInputActive();
                LazyInput.SetInputActivity(false);
                var input = _instance();
                // With no instance there are no key lists to clear, but input is still switched
                // off.
                if (input != null)
                {
                    _pressedKeys(input).Clear();
                    _heldKeys(input).Clear();
                }
            }
        }

        internal static void Release()
        {
            // Never goes below zero.
            if (_holders == 0)
            {
                return;
            }
            if (--_holders == 0)
            {
                LazyInput.SetInputActivity(_wasActive);
            }
        }
    }
}
