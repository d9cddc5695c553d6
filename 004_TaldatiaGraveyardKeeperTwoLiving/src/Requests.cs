/*
 * Registers one repeatable craving quest whose runs are filled by Pick and paid from the same
 * "dish" item that Pick stores, so the cost and the reward always refer to one dish. A new-day
 * handler starts a run on about one day in seven. A settings handler cancels the quest when
 * requests are switched off. Pick draws its people from free village and town residents and its
 * dish from KnownDishes, which scans the kitchen crafts the player knows. Nothing is registered
 * until Start runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown
{
    // Craving requests. On a random day, about once per in-game week, a random free villager
    // wants a dish they know from the kitchen recipes and which sells for something. They pay
    // its sale price when it is handed in.
    internal sealed class Requests
    {
        private const int _daysPerRequest = 7;
        private const int _daysToCook = 7;

        private readonly Plugin _plugin;
        private readonly Random _random = new Random();

        public Requests(Plugin plugin)
        {
            _plugin = plugin;
        }

        public void Start()
        {
            var craving = _plugin.Quests.Add("taldatia_living_town_request", quest => quest
                .Repeatable()
                .ExpiresAfter(_daysPerRequest)
                .Setup(Pick)
                .Giver(run => run.NpcId("villager"))
                .Icon("portrait_icon_hero")
                .Marker(() => _plugin.Settings.IsEnabled(PluginConfig.OfferMarkers), () => _plugin.Settings.IsEnabled(PluginConfig.HandInMarkers))
                .OfferWhen(() => _plugin.Settings.IsEnabled(PluginConfig.VillagerRequests))
                .Description()
                .Offer(talk => talk
                    .Line("ask")
                    .Accept(then => then.Line("thanks"))
                    .Decline(null))
                .Cost((cost, run) => cost.Item(run.Item("dish"), 1))
                .Reward((reward, run) => reward.Money(TaldatiaItems.SalePrice(run.Item("dish"))))
                .Talk(talk => talk
                    .Line("ask")
                    .Accept(then => then.Line("thanks"))
                    .Decline(null)));

            _plugin.Events.NewDayStarted(_ =>
            {
                // Next(7) returns 0 to 6, so each day has a 1 in 7 chance. The same constant is
                // also how many days a run lasts before it expires.
                if (_random.Next(_daysPerRequest) == 0)
                {
                    craving.NewRun();
                }
            });

            // Only switching off is handled here; offering is separately gated by the OfferWhen
            // condition on the same setting.
            _plugin.Settings.Changed<bool>(PluginConfig.VillagerRequests, on =>
            {
                if (!on)
                {
                    craving.Cancel();
                }
            });
        }

        private bool Pick(TaldatiaQuestRun run)
        {
            var villagers = Areas.FreeInVillage();
            var towns = Areas.FreeInTowns();
            var dishes = KnownDishes();
            // Each open town district is its own entry, while all free village people share one
            // entry. With three towns, the village is picked 1 time in 4.
            var places = towns.Select(people => (people, Areas.TownKey)).ToList();
            if (villagers.Count > 0)
            {
                places.Add((villagers, Areas.VillageKey));
            }

            // Returning false tells the quest setup that no run can be made today.
            if (places.Count == 0 || dishes.Count == 0)
            {
                TaldatiaFrameworkPlugin<Plugin>.Logger.LogInfo($"Requests: no request today, {villagers.Count} free villagers, {towns.Count} open town districts and {dishes.Count} known dishes.");
                return false;
            }

            // Item1 is the list of people, and Item2 is the area key saved as the "where" text.
            var district = places[_random.Next(places.Count)];
            var people = district.Item1;
            run.Npc("villager", people[_random.Next(people.Count)])
                .Text("where", district.Item2)
                .Item("dish", dishes[_random.Next(dishes.Count)]);
            return true;
        }

        // One item out of one item, which sells and gives energy when used, and is on a
        // recipe somewhere in the kitchen.
        private static List<string> KnownDishes()
        {
            var gb = GameBalance.Me;
            // The set drops duplicates when several stations make the same dish, so each dish is
            // equally likely in Pick.
            var dishes = new HashSet<string>();
            foreach (var craft in TaldatiaPlayer.KnownCrafts("kitchen_oven", "kitchen_oven_t2", "kitchen_table", "kitchen_table_t2"))
            {
                // A craft is skipped unless it has exactly one chance output and no group outputs.
                if (craft.outputItems.chanceOutputItems.Count != 1 || craft.outputItems.groupChanceOutputItems.Count != 0)
                {
                    continue;
                }

                var output = craft.outputItems.chanceOutputItems[0];
                // Zero-price items are skipped because the reward would pay nothing.
                if (output.isStarGroup || TaldatiaItems.SalePrice(output.id) == 0)
                {
                    continue;
                }

                // Ids without an item definition give null and are skipped.
                var item = gb.GetDataOrNull<ItemDef>(output.id);
                if (item is not null && item.gameResOnUse.Exists(effect => effect.name == "energy"))
                {
                    dishes.Add(output.id);
                }
            }

            return dishes.ToList();
        }
    }
}
