/*
 * Lists NPC ids that have no quest running, grouped by area: one list for the village group and
 * one list per town district, with duplicate ids removed.
 */
using System.Collections.Generic;
using System.Linq;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown
{
    internal static class Areas
    {
        public const string VillageKey = "taldatia_living_town_where_village";

        public const string TownKey = "taldatia_living_town_where_town";

        private static readonly string[] _towns = { "town_A1_day_all", "town_A2_day_all", "town_A3_day_all", "town_A4_day_all" };

        public static List<string> FreeInVillage()
        {
            return FreeIn("villagers_day_all");
        }

        public static List<List<string>> FreeInTowns()
        {
            // Districts with nobody free are dropped, so a position in the result doesn't match a
            // fixed entry in _towns.
            return _towns.Select(FreeIn).Where(people => people.Count > 0).ToList();
        }

        private static List<string> FreeIn(string group)
        {
            return TaldatiaNpcs.GroupMemberIds(group).Distinct().Where(npc => !TaldatiaQuests.HasQuestRun(npc)).ToList();
        }
    }
}
