using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.LivingTown
{
    /// <summary>What funerals have already seen, kept with the saved game.</summary>
    internal sealed class FuneralData
    {
        /// <summary>The last day a funeral was decided on, whether or not there was one.</summary>
        public int CheckedDay { get; set; } = -1;

        /// <summary>
        /// Which graves with a body have been seen, by id, so none of them gets a funeral
        /// again, and nothing already in the ground at the first check gets one later.
        /// </summary>
        public HashSet<string> KnownGraves { get; set; } = new HashSet<string>();

        /// <summary>
        /// False until the first check has taken every already filled grave as known; after that
        /// only new ones get a funeral.
        /// </summary>
        public bool Seeded { get; set; }

        /// <summary>Graves a funeral has already been tried for, so the second try is the last.</summary>
        public HashSet<string> TriedGraves { get; set; } = new HashSet<string>();
    }
}
