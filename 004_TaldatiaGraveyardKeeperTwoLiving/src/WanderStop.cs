using System;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown
{
    /// <summary>
    /// Walking aimlessly up and down the paths.
    /// The spot is picked near where the NPC is standing now, and the visitor waits there for the stay.
    /// </summary>
    internal sealed class WanderStop : IGraveyardStop
    {
        /// <summary>
        /// The hop distance used when picking a spot on the paths.
        /// </summary>
        private const float _shortestHop = 4f;

        /// <summary>
        /// Share of visits that linger at a time.
        /// </summary>
        private const double _longStayChance = 0.25;

        /// <summary>
        /// Mostly brief, with an occasional longer linger.
        /// </summary>
        public int RollStay(Random random)
        {
            // A quarter of visits linger 40 to 80 minutes. The rest stay 10 to 30.
            return random.NextDouble() < _longStayChance ? random.Next(40, 81) : random.Next(10, 31);
        }

        /// <summary>
        /// Nothing to sit at or stand on.
        /// </summary>
        public int Capacity()
        {
            // Wandering reserves nothing, so it adds no capacity.
            return 0;
        }

        public TaldatiaNpcSteps Plan(TaldatiaNpc npc, GraveyardVisitors visitors, int stay)
        {
            // The spot is sought from the NPC's current position, so each wander starts from
            // wherever the last one ended.
            if (!visitors.Paths.TryRandomSpot(npc.Position, _shortestHop, visitors.Random, out var spot))
            {
                GraveyardVisitors.Log(npc.Id + " finds no spot on the paths to wander to.");
                return null;
            }

            GraveyardVisitors.Log(
                $"{npc.Id} wanders {TaldatiaWorld.FlatDistance(npc.Position, spot):0.0} from {GraveyardVisitors.Flat(npc.Position)} to {GraveyardVisitors.Flat(spot)}.");
            return visitors.Paths.Walk(npc, new TaldatiaNpcSteps(), spot).WaitGameMinutes(stay);
        }
    }
}
