using System;
using System.Linq;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown
{
    /// <summary>
    /// Now and then someone with no quest of their own has a parcel for someone else: from the village to
    /// one of the towns, or the other way round. Accepting hands the parcel to the player, delivering it
    /// pays its sale price, and a cancelled or lapsed errand charges the player that price instead.
    /// </summary>
    internal sealed class Deliveries
    {
        private sealed class Parcel
        {
            public Parcel(string kind, string[] items)
            {
                Kind = kind;
                Items = items;
            }

            public string Kind { get; }

            public string[] Items { get; }
        }

        private static readonly Parcel[] _parcels =
        {
            new Parcel(
                "keepsake",
                new[] { "trinkets_wood", "trinkets_stone", "trinkets_bronze" }),
            new Parcel("vegetables", new[] { "box_vegetables" }),
            new Parcel("potion", new[] { "heal_potion" })
        };

        private readonly Plugin _plugin;

        private TaldatiaQuest _errand;

        private bool _turningOff;
        private readonly Random _random = new Random();
        /// <summary>
        /// One chance in this many per day, so a new errand starts about once a week on average.
        /// </summary>
        private const int _daysPerDelivery = 7;
        private const int _daysToDeliver = 7;
        private const string _lapsedKey = "taldatia_living_town_errand_lapsed";

        public Deliveries(Plugin plugin)
        {
            _plugin = plugin;
        }

        public void Start()
        {
            _errand = _plugin.Quests.Add("taldatia_living_town_delivery", quest => quest.Repeatable().ExpiresAfter(_daysToDeliver).Setup(Pick)
                .Giver(run => run.NpcId("sender")).Icon("portrait_icon_hero")
                .Marker(() => _plugin.Settings.IsEnabled(PluginConfig.OfferMarkers), () => _plugin.Settings.IsEnabled(PluginConfig.HandInMarkers))
                .OfferWhen(() => _plugin.Settings.IsEnabled(PluginConfig.VillagerDeliveries))
                .Description()
                .Offer(talk =>
                {
                    foreach (var parcel in _parcels)
                    {
                        // Only the line for the kind holding the run's parcel item is spoken.
                        talk.When(() => IsParcel(parcel), then => then.Line("ask_" + parcel.Kind));
                    }

                    talk.Accept(then => then.RunCode(HandOver).Line("thanks")).Decline(null);
                })
                .TalksWith(run => run.NpcId("recipient"))
                .Cost((cost, run) => cost.Item(run.Item("parcel"), 1))
                .Reward((reward, run) => reward.Money(TaldatiaItems.SalePrice(run.Item("parcel"))))
                .Talk(talk => talk.Accept(then =>
                {
                    foreach (var parcel in _parcels)
                    {
                        then.When(() => IsParcel(parcel), thanks => thanks.Line("thanks_" + parcel.Kind));
                    }
                }).Decline(null)).OnCancel(PayForParcel));

            _plugin.Events.NewDayStarted(_ =>
            {
                // A random roll, not a fixed schedule: errands can start on consecutive days, or
                // weeks can pass without one.
                if (_random.Next(_daysPerDelivery) == 0)
                {
                    _errand.NewRun();
                }
            });

            _plugin.Settings.Changed(PluginConfig.VillagerDeliveries, on =>
            {
                if (on)
                {
                    return;
                }

                // Set before Cancel and cleared after, so PayForParcel, hooked up through
                // OnCancel, sees it while the cancel runs and skips the charge.
                _turningOff = true;
                _errand.Cancel();
                _turningOff = false;
            });
        }

        /// <summary>
        /// Picks a sender and a recipient, one in the village and one in a town district, and a parcel
        /// that sells for something. No errand when any of these is missing.
        /// </summary>
        private bool Pick(TaldatiaQuestRun run)
        {
            var village = Areas.FreeInVillage();
            var towns = Areas.FreeInTowns();
            // Items that sell for nothing are left out, so the reward and the cancel charge are
            // above zero when the parcel is picked.
            var items = _parcels.SelectMany(parcel => parcel.Items).Where(item => TaldatiaItems.SalePrice(item) > 0).ToList();
            if (village.Count == 0 || towns.Count == 0 || items.Count == 0)
            {
                TaldatiaFrameworkPlugin<Plugin>.Logger.LogInfo("Deliveries: no errand today, " + village.Count + " free villagers, " + towns.Count + " open town districts and " + items.Count + " parcels.");
                return false;
            }

            // The district is picked before anyone in it, so each open district is equally likely
            // however many people are free there.
            var town = towns[_random.Next(towns.Count)];
            var toTown = _random.Next(2) == 0;
            var senders = toTown ? village : town;
            var recipients = toTown ? town : village;
            var parcelItem = items[_random.Next(items.Count)];
            run.Npc("sender", senders[_random.Next(senders.Count)])
                .Npc("recipient", recipients[_random.Next(recipients.Count)])
                .Text("where", toTown ? Areas.TownKey : Areas.VillageKey)
                .Item("parcel", parcelItem)
                .Text("delivering", DeliveringKey(_parcels.First(parcel => parcel.Items.Contains(parcelItem))));
            return true;
        }

        private static string DeliveringKey(Parcel parcel)
        {
            return "taldatia_living_town_delivery_delivering_" + parcel.Kind;
        }

        private bool IsParcel(Parcel parcel)
        {
            var run = _errand.CurrentRun;
            return run != null && parcel.Items.Contains(run.Item("parcel"));
        }

        /// <summary>
        /// Gives the parcel to the player once the errand is accepted.
        /// </summary>
        private void HandOver()
        {
            var run = _errand.CurrentRun;
            // Without a current run there is no parcel to give, so accepting hands over nothing.
            if (run == null)
            {
                return;
            }

            TaldatiaItems.GiveToPlayer(new Item(run.Item("parcel"), 1));
        }

        /// <summary>
        /// A cancelled or lapsed errand charges the player the parcel's sale price, unless the errand is
        /// being cancelled because it was switched off in the settings.
        /// </summary>
        private void PayForParcel(TaldatiaQuestRun run)
        {
            // OnCancel runs before the quest is reset, so an accepted errand still reads InProgress;
            // one never accepted, a null run or a switch-off skips the charge.
            if (_turningOff || _errand.Status != QuestStatus.InProgress || run == null)
            {
                return;
            }

            var parcelItem = run.Item("parcel");
            var owed = TaldatiaItems.SalePrice(parcelItem);
            var charged = TaldatiaPlayer.TakeMoney(owed);
            TaldatiaFrameworkPlugin<Plugin>.Logger.LogInfo("Deliveries: " + parcelItem + " was never delivered, the player paid " + charged + " for it.");
            TaldatiaUI.Notify(_lapsedKey);
        }
    }
}
