using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown
{
    /// <summary>
    /// Visiting a graveyard bench.
    /// Only benches standing in a plot are used, and the way a bench faces is read off where it stands in its plot.
    /// A seat is reached from the nearest walkable point behind it: the visitor walks there, slides straight onto the
    /// seat, sits, and slides back off again.
    /// </summary>
    internal sealed class BenchStop : IGraveyardStop
    {
        /// <summary>
        /// Stays are in game minutes, drawn evenly from 60 to 120 inclusive.
        /// </summary>
        private const int _shortestStay = 60;
        private const int _longestStay = 120;
        private static readonly string[] _benchIds = { "graveyard_bench_1", "graveyard_bench_2", "graveyard_bench_3" };

        /// <summary>
        /// Sideways offset of each seat from the bench's middle.
        /// </summary>
        private const float _seatSide = 0.25f;

        /// <summary>
        /// Depth offset of a seat on a bench facing down.
        /// </summary>
        private const float _seatDepthFacingDown = -0.23f;

        /// <summary>
        /// Depth offset of a seat on a bench facing up.
        /// </summary>
        private const float _seatDepthFacingUp = -0.06f;

        private const float _edgeStep = 0.05f;

        /// <summary>
        /// Furthest distance from a seat that is searched for a walkable point.
        /// </summary>
        private const float _edgeRange = 0.5f;

        /// <summary>
        /// Distance within which a seat counts as taken by another visitor.
        /// </summary>
        private const float _seatTaken = 0.1f;
        private const string _plotPrefix = "graveyard_module_";
        private const float _plotWidth = 3.84f;
        private const float _plotDepth = 3f;
        private const float _plotPath = 1.5f;

        public int RollStay(System.Random random)
        {
            // The upper bound of Random.Next is exclusive, so one is added to let the longest stay
            // come up.
            return random.Next(_shortestStay, _longestStay + 1);
        }

        /// <summary>
        /// How many people can sit on the benches at once.
        /// </summary>
        public int Capacity()
        {
            // Counted the same way as in Plan, so benches in no plot and seats with no reachable
            // edge add nothing.
            var plots = TaldatiaWorld.Objects(wgo => wgo.id.StartsWith(_plotPrefix)).ToList();
            return _benchIds.SelectMany(TaldatiaWorld.FindAll)
                .Select(bench => (bench, facing: Facing(bench, plots)))
                .Where(placed => placed.facing.HasValue)
                .Sum(placed => Seats(placed.bench, placed.facing.Value).Count);
        }

        public TaldatiaNpcSteps Plan(TaldatiaNpc npc, GraveyardVisitors visitors, int stay)
        {
            var benches = _benchIds.SelectMany(TaldatiaWorld.FindAll).ToList();
            if (benches.Count == 0)
            {
                GraveyardVisitors.Log("no bench stands in the graveyard yet, so " + npc.Id + " skips the bench.");
                return null;
            }

            var plots = TaldatiaWorld.Objects(wgo => wgo.id.StartsWith(_plotPrefix)).ToList();
            var candidates = new List<(WgoData bench, Direction facing, List<(Vector3 seat, Vector3 edge)> free)>();
            foreach (var bench in benches)
            {
                var facingHere = Facing(bench, plots);
                if (!facingHere.HasValue)
                {
                    GraveyardVisitors.Log("the bench at " + GraveyardVisitors.Flat(bench.Position)
                        + " is in no plot, so nobody sits on it.");
                    continue;
                }

                var free = FreeSeats(bench, facingHere.Value, visitors);
                if (free.Count > 0)
                {
                    candidates.Add((bench, facingHere.Value, free));
                }
            }

            if (candidates.Count == 0)
            {
                GraveyardVisitors.Log("every bench in the graveyard is taken, so " + npc.Id + " skips the bench.");
                return null;
            }

            // A bench is chosen first and a seat on it second. A bench with one free seat is as
            // likely to be picked as one with two.
            var (target, facing, seats) = candidates[visitors.Random.Next(candidates.Count)];
            var (seat, edge) = seats[visitors.Random.Next(seats.Count)];
            // The seat is marked before the walk starts, so another visitor planned meanwhile sees
            // it as taken.
            visitors.Take(npc, seat);
            GraveyardVisitors.Log(
                $"{npc.Id} sits on the bench at {GraveyardVisitors.Flat(target.Position)}, one of {candidates.Count} with room, at {GraveyardVisitors.Flat(seat)} facing {facing}, stepping on from {GraveyardVisitors.Flat(edge)}.");
            // The slide on and off is straight, not pathed, because the seat itself lies off the
            // walkable ground.
            return visitors.Paths.Walk(npc, new TaldatiaNpcSteps(), edge)
                .WalkStraight(seat.x, seat.z)
                .Face(facing)
                .Animate("custom_loop_01_enter")
                .WaitGameMinutes(stay)
                .WalkStraight(edge.x, edge.z);
        }

        /// <summary>
        /// Which way a bench faces, from where it stands in its plot; null when it stands in no plot.
        /// </summary>
        private static Direction? Facing(WgoData bench, List<WgoData> plots)
        {
            foreach (var plot in plots)
            {
                var relative = bench.Position - plot.Position;
                // A plot's position is its corner. The bench counts as inside when it lies in [0,
                // 3.84) across and [0, 3) deep from that corner, so a bench on the far edge
                // belongs to the next plot.
                if (relative.x >= 0f && relative.x < _plotWidth && relative.z >= 0f && relative.z < _plotDepth)
                {
                    // The bench's depth within its plot sets the facing. Past the 1.5 path line in
                    // a 3-deep plot it faces down, otherwise up.
                    return relative.z > _plotPath ? Direction.South : Direction.North;
                }
            }

            return null;
        }

        /// <summary>
        /// The seats with nobody on them, each with somewhere walkable to step on from.
        /// </summary>
        private static List<(Vector3 seat, Vector3 edge)> FreeSeats(WgoData bench, Direction facing, GraveyardVisitors visitors)
        {
            return Seats(bench, facing)
                .Where(seat => !visitors.Taken.Any(taken => TaldatiaWorld.FlatDistance(taken, seat.seat) < _seatTaken))
                .ToList();
        }

        /// <summary>
        /// Both seats on a bench, each with the nearest walkable point to step on from. A seat with no such point is
        /// dropped rather than returned.
        /// </summary>
        private static List<(Vector3 seat, Vector3 edge)> Seats(WgoData bench, Direction facing)
        {
            var seats = new List<(Vector3 seat, Vector3 edge)>();
            // A bench facing down has its seats further back (-0.23) than one facing up (-0.06).
            var depth = facing == Direction.North ? _seatDepthFacingUp : _seatDepthFacingDown;
            foreach (var side in new[] { -_seatSide, _seatSide })
            {
                var seat = bench.Position + new Vector3(side, 0f, depth);
                if (TryFindEdge(seat, facing, out var edge))
                {
                    seats.Add((seat, edge));
                }
            }

            return seats;
        }

        /// <summary>
        /// First walkable point stepping back off the bench, along z only so the slide ends square to it.
        /// </summary>
        private static bool TryFindEdge(Vector3 seat, Direction facing, out Vector3 edge)
        {
            // A bench facing up is stepped onto from behind, on the +z side. A bench facing down
            // is stepped onto from the -z side.
            var away = facing == Direction.North ? Vector3.forward : Vector3.back;
            // Tries 0.05, 0.10 and so on up to 0.5. The float sum can drift, so the last step may
            // be skipped.
            for (var step = _edgeStep; step <= _edgeRange; step += _edgeStep)
            {
                if (TaldatiaWorld.TryFindWalkable(seat + away * step, _edgeStep, out edge))
                {
                    return true;
                }
            }

            edge = default;
            return false;
        }
    }
}
