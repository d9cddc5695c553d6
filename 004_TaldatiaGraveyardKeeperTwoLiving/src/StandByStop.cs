using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown
{
    /// <summary>
    /// Walking up to something from the path and standing in front of it until being told it is enough.
    /// </summary>
    internal sealed class StandByStop : IGraveyardStop
    {
        /// <summary>
        /// How far from the spot just off the path a walkable point is searched for.
        /// </summary>
        private const float _snap = 0.1f;
        /// <summary>
        /// Wider fallback radius around the path point itself, used when the spot just off the path
        /// has no walkable ground.
        /// </summary>
        private const float _pathSnap = 0.3f;

        /// <summary>
        /// How far off the nearest path point the spot is put, towards the object.
        /// </summary>
        private const float _offPath = 0.15f;

        private readonly string _name;
        private readonly string _missing;
        private readonly Func<IEnumerable<WgoData>> _find;
        private readonly int _shortestStay;
        private readonly int _longestStay;

        public StandByStop(string name, string missing, Func<IEnumerable<WgoData>> find, int shortestStay, int longestStay)
        {
            _name = name;
            _missing = missing;
            _find = find;
            _shortestStay = shortestStay;
            _longestStay = longestStay;
        }

        /// <summary>
        /// The range is passed rather than fixed, so each kind of object can have its own.
        /// </summary>
        public int RollStay(System.Random random)
        {
            // Both bounds are inclusive, so the constructor must pass a shortest no greater than
            // the longest.
            return random.Next(_shortestStay, _longestStay + 1);
        }

        public int Capacity()
        {
            // Counts every target, claimed or not, and ignores whether there is ground to stand
            // on.
            return _find().Count();
        }

        public TaldatiaNpcSteps Plan(TaldatiaNpc npc, GraveyardVisitors visitors, int stay)
        {
            var targets = _find().ToList();
            if (targets.Count == 0)
            {
                GraveyardVisitors.Log(_missing + ", so " + npc.Id + " skips the " + _name + ".");
                return null;
            }

            // Free targets in a random order, so which object a visitor looks at is not the order they were built in.
            var free = targets.Where(target => !visitors.IsClaimed(target)).OrderBy(target => visitors.Random.Next()).ToList();
            foreach (var target in free)
            {
                var position = target.Position;

                // Where to stand to look at the object.
                if (!TryFindStandSpot(target, visitors.Paths, out var stand))
                {
                    continue;
                }

                // The object and the stand spot are both recorded, so a second visitor will skip
                // either one.
                visitors.Claim(npc, target);
                visitors.Take(npc, stand);
                GraveyardVisitors.Log(
                    $"{npc.Id} visits the {_name} at {GraveyardVisitors.Flat(position)}, one of {free.Count} free out of {targets.Count}, and stands at {GraveyardVisitors.Flat(stand)}.");
                return visitors.Paths.Walk(npc, new TaldatiaNpcSteps(), stand)
                    .Face(stand.z < position.z ? Direction.North : Direction.South)
                    .WaitGameMinutes(stay);
            }

            // All taken, or no free one has ground to stand on.
            GraveyardVisitors.Log((free.Count == 0 ? "every " + _name + " has a visitor" : "no free " + _name + " has ground to stand on")
                + ", so " + npc.Id + " skips the " + _name + ".");
            return null;
        }

        /// <summary>
        /// Nearest path point to the object, then just off it towards the object, snapped to walkable ground.
        /// </summary>
        internal bool TryFindStandSpot(WgoData target, GraveyardPaths paths, out Vector3 stand)
        {
            var position = target.Position;
            if (!paths.TryNearest(position, out var nearest, true))
            {
                // No path point nearby: one step in front of the object.
                nearest = position + Vector3.back;
            }

            // The path is a line, so the object is either behind it or in front of it.
            var across = nearest.z <= position.z ? Vector3.forward : Vector3.back;
            return TaldatiaWorld.TryFindWalkable(nearest + across * _offPath, _snap, out stand)
                || TaldatiaWorld.TryFindWalkable(nearest, _pathSnap, out stand);
        }
    }
}
