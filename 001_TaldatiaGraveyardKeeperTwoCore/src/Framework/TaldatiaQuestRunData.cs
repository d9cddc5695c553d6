using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // What the quest run remembers: the day, who gave what, and the
    // numbers and texts it has collected.
    internal sealed class TaldatiaQuestRunData
    {
        public int Day { get; set; }

        /// <summary>
        /// Each collection starts empty rather than null, so lookups need no null check unless a
        /// setter assigns null.
        /// </summary>
        public Dictionary<string, string> Npcs { get; set; } =
            new Dictionary<string, string>();

        public Dictionary<string, string> Items { get; set; } =
            new Dictionary<string, string>();

        public Dictionary<string, int> Numbers { get; set; } =
            new Dictionary<string, int>();

        public Dictionary<string, string> Texts { get; set; } =
            new Dictionary<string, string>();
    }
}
