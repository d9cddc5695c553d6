using System;
using System.Collections.Generic;
using HarmonyLib;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>How a station's zombie sits.</summary>
    internal static class TaldatiaZombieSpotRules
    {
        /// <summary>The point every station's zombie spot hangs off.</summary>
        internal const string PointId = "zombie_porter_station_gd_point";

        /// <summary>The direction of the zombie spot on a given side of the station.</summary>
        /// <param name="facing">Which of the station's sides the spot is on.</param>
        /// <returns>The direction the spot goes out on.</returns>
        internal static Direction DirectionFor(TaldatiaFacing facing)
        {
            switch (facing) {
                case TaldatiaFacing.Down: return Direction.South;
                case TaldatiaFacing.Up: return Direction.North;
                case TaldatiaFacing.Left: return Direction.West;
                // Right and any other facing go east.
                default: return Direction.East;
            }
        }

        /// <summary>Whether the zombie's station is one whose zombies keep their seat.</summary>
        /// <param name="attachedStationId">The station the zombie is attached to, or <c>null</c>.</param>
        /// <param name="seatOnlyStationIds">The stations whose zombies keep their seat.</param>
        /// <returns>Whether the zombie keeps its seat.</returns>
        internal static bool IsSeatOnly(string attachedStationId, ICollection<string> seatOnlyStationIds) =>
            attachedStationId != null && seatOnlyStationIds.Contains(attachedStationId);

        /// <summary>Whether a station's handler seats a zombie that is sent there at the point where it is held.</summary>
        /// <param name="type">The station's handler, from its data.</param>
        /// <returns>Whether the handler seats a zombie at its point.</returns>
        internal static bool HandlerSeatsAtPoint(WGODef.InteractionType type)
        {
            switch (type)
            {
                case WGODef.InteractionType.AddItemFromPlayerHandsToCraftAutomate:
                case WGODef.InteractionType.AddItemFromPlayerHandsToCraftAutomateFlexibleAmount:
                case WGODef.InteractionType.AddItemFromPlayerHandsToCraft:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>The seat rule for zombies a station keeps.</summary>
    internal static class TaldatiaZombieSpots
    {
        /// <summary>
        /// Makes a station's zombie keep its seat when it can't take orders. A zombie that can take orders needs nothing, so there is nothing to undo.
        /// </summary>
        /// <param name="stationId">The station the zombie sits at.</param>
        /// <param name="takesOrders">Whether the zombie can take orders.</param>
        /// <returns>Yours to undo.</returns>
        internal static IDisposable Register(string stationId, bool takesOrders)
        {
            // A zombie that takes orders is never added, so KeepsSeated stays false for its
            // station.
            if (takesOrders) return TaldatiaUndo.None;
            // The set holds each id once; registering a station twice and undoing one removes it
            // for both.
            _seatOnly.Add(stationId);
            return new TaldatiaUndo(() => _seatOnly.Remove(stationId));
        }

        /// <summary>Whether this zombie sits at a station that has the seat rule.</summary>
        /// <param name="zombie">The running zombie's live data.</param>
        /// <returns>Whether the zombie keeps its seat.</returns>
        internal static bool KeepsSeated(ZombieWgoData zombie) =>
            _seatOnly.Count > 0 && TaldatiaZombieSpotRules.IsSeatOnly(zombie.AttachedWgoData?.id, _seatOnly);

        private static readonly HashSet<string> _seatOnly = new HashSet<string>();
    }
}
