using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown
{
    /// <summary>
    /// Going into the church to sit in a pew.
    /// The visitor walks to the door, is moved to the inside landing, and sits at a free pew seat. The pews are found
    /// through their scan points.
    /// </summary>
    internal sealed class ChurchStop : IGraveyardStop
    {
        private const int _shortestStay = 60;
        private const int _longestStay = 120;

        internal const string OutsideLanding = "tp_RT_church_enter";
        internal const string InsideLanding = "tp_RT_church_exit";

        private const string _seatTag = "parishioner_bench_point";

        /// <summary>
        /// Distance within which a pew seat counts as taken by another visitor.
        /// </summary>
        private const float _seatTaken = 0.1f;

        public int RollStay(System.Random random)
        {
            return random.Next(_shortestStay, _longestStay + 1);
        }

        /// <summary>
        /// One per pew seat, and none on the sermon day.
        /// </summary>
        public int Capacity()
        {
            // Gives 0 on the sermon day, matching Plan, which turns every visitor away that day.
            return TaldatiaClock.Weekday == TaldatiaWeekday.Wrath ? 0 : Seats().Count();
        }

        public TaldatiaNpcSteps Plan(TaldatiaNpc npc, GraveyardVisitors visitors, int stay)
        {
            if (TaldatiaClock.Weekday == TaldatiaWeekday.Wrath)
            {
                GraveyardVisitors.Log("it is the sermon day, so " + npc.Id + " skips the church.");
                return null;
            }

            // Both landings are needed, since the visitor enters and leaves through them.
            if (Landing(OutsideLanding) is not { } outside || Landing(InsideLanding) is not { } inside)
            {
                GraveyardVisitors.Log("the church door can't be found, so " + npc.Id + " skips the church.");
                return null;
            }

            var seats = Seats().ToList();
            var free = seats.Where(seat => !visitors.Taken.Any(
                taken => TaldatiaWorld.FlatDistance(taken, seat.Position) < _seatTaken)).ToList();
            if (free.Count == 0)
            {
                GraveyardVisitors.Log((seats.Count == 0 ? "the church has no pews yet" : "every pew seat is taken")
                    + ", so " + npc.Id + " skips the church.");
                return null;
            }

            var seat = free[visitors.Random.Next(free.Count)];
            visitors.Take(npc, seat.Position);
            GraveyardVisitors.Log(
                $"{npc.Id} goes into the church and stands at {GraveyardVisitors.Flat(seat.Position)}, one of {free.Count} free seats out of {seats.Count}.");
            // The walk home retraces the way in: back to the inside landing, then out to the door.
            return visitors.Paths.Walk(npc, new TaldatiaNpcSteps(), outside)
                .Teleport(inside)
                .WalkNavmesh(seat.Position.x, seat.Position.z)
                .Face(seat.Direction)
                .WaitGameMinutes(stay)
                .WalkNavmesh(inside.x, inside.z)
                .Teleport(outside);
        }

        internal static Vector3? Landing(string id)
        {
            var found = TaldatiaWorld.FindAll(id);
            // Only the first object found with this id is used.
            return found is { Count: > 0 } ? found[0].Position : null;
        }

        internal static IEnumerable<GDPointData> Seats()
        {
            // Disabled pew points are never offered as seats.
            return TaldatiaWorld.PointsWithTag(_seatTag).Where(seat => seat.Enabled);
        }
    }
}
