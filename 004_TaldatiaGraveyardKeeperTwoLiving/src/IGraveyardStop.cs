using System;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown
{
    /// <summary>
    /// A point of attraction a visitor can be taken to.
    /// </summary>
    internal interface IGraveyardStop
    {
        /// <summary>
        /// How long the visit lasts, taken once per visit.
        /// </summary>
        int RollStay(Random random);

        /// <summary>
        /// The steps for one visit, or null when there is nothing here to visit or no way to walk to it.
        /// </summary>
        TaldatiaNpcSteps Plan(TaldatiaNpc npc, GraveyardVisitors visitors, int stay);

        /// <summary>
        /// Things that can be looked at or sat on at one time; 0 where there is nothing of the kind.
        /// </summary>
        int Capacity();
    }
}
