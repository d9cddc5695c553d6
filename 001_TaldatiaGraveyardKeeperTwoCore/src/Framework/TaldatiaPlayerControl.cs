using System;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Who has the player's controls: plug-ins hold them by locking the player, the game takes
    /// them for its own reasons. A lock the game already had is left to the game.
    /// </summary>
    internal static class TaldatiaPlayerControl
    {
        private static int _holds;
        private static int _letMoves;
        private static PlayerController _lockedOn;

        /// <summary>Whether any plug-in holds the player's controls.</summary>
        internal static bool HasPluginHolds => _holds > 0;

        /// <summary>Whether the player is held by plug-ins, moved only by their code.</summary>
        internal static bool IsHeldByPlugins => HasPluginHolds;

        /// <summary>Holds the player's controls until disposed.</summary>
        internal static IDisposable Take()
        {
            _holds++;
            Apply();
            return new TaldatiaUndo(() =>
            {
                _holds--;
                Apply();
            });
        }

        /// <summary>Lets the held player's body move, until disposed.</summary>
        internal static IDisposable LetMove()
        {
            _letMoves++;
            Apply();
            return new TaldatiaUndo(() =>
            {
                _letMoves--;
                Apply();
            });
        }

        /// <summary>Whether the game has taken the controls, for any reason but <paramref name="ignored"/>.</summary>
        internal static bool IsTakenByGame(params TakenControlType[] ignored)
        {
            PlayerController player = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
            return player != null && Enum.GetValues(typeof(TakenControlType)).Cast<TakenControlType>()
                .Any(type => !ignored.Contains(type) && !player.IsControlEnabledByType(type)
                    && !(type == TakenControlType.Locked && _lockedOn == player));
        }

        /// <summary>Lets the body turn where it goes again.</summary>
        internal static void ReleaseFacing(PlayerController player) => player.PhysicalBody.SetDirectionLock(false);

        private static void Apply()
        {
            PlayerController player = TaldatiaGame.IsInGame ? MainGame.PlayerController : null;
            bool locked = _holds > 0 && _letMoves == 0;
            if (_lockedOn != null && (!locked || _lockedOn != player))
            {
                _lockedOn.ReturnControl(TakenControlType.Locked);
                _lockedOn = null;
            }

            if (locked && player != null && _lockedOn == null && player.IsControlEnabledByType(TakenControlType.Locked))
            {
                player.TakeControl(TakenControlType.Locked);
                _lockedOn = player;
            }
        }
    }
}
