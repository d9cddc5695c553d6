/*
 * Holds the mod's settings as static config entries, grouped into People, Crowds, Requests and
 * Debug sections. Bind must run first, from Plugin.BindConfig, because every property stays null
 * until Bind assigns it, and the day classes read WriteDebugLog.Value on every log call. The
 * setters are private, so only Bind can assign the entries.
 */
using BepInEx.Configuration;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown {
    internal static class PluginConfig {
        /// <summary>
        /// Plugin reads this to decide whether the four NPC days are scheduled, and the same
        /// setting drives the toggle that resets Linda.
        /// </summary>
        public static ConfigEntry<bool> DailyRoutine {
            get;
            private set;
        }

        /// <summary>
        /// Plugin reads this to decide whether it registers the rule that closes Herm's trading
        /// through VendorHours.IsClosed.
        /// </summary>
        public static ConfigEntry<bool> OpeningHours {
            get;
            private set;
        }

        /// <summary>
        /// The toggle callbacks for this entry and for Funerals both run the church visit planner's
        /// Reset.
        /// </summary>
        public static ConfigEntry<bool> ChurchVisits {
            get;
            private set;
        }

        public static ConfigEntry<bool> WriteDebugLog {
            get;
            private set;
        }

        public static ConfigEntry<bool> Funerals {
            get;
            private set;
        }

        /// <summary>
        /// A change to this entry or to either visitor count below calls ChurchVisits.Replan.
        /// </summary>
        public static ConfigEntry<int> GratitudePerVisitor {
            get;
            private set;
        }

        public static ConfigEntry<int> MinimumChurchVisitors {
            get;
            private set;
        }

        public static ConfigEntry<int> MaximumChurchVisitors {
            get;
            private set;
        }

        public static ConfigEntry<bool> VillagerRequests {
            get;
            private set;
        }

        public static ConfigEntry<bool> VillagerDeliveries {
            get;
            private set;
        }

        public static ConfigEntry<bool> OfferMarkers {
            get;
            private set;
        }

        public static ConfigEntry<bool> HandInMarkers {
            get;
            private set;
        }

        public static void Bind(ConfigFile config) {
            DailyRoutine = config.Bind("People",
                "DailyRoutine",
                true,
                "Enable to have Herm, Linda, Larry and the astrologer go about their day. Turning it off puts them back in their usual spots.");
            OpeningHours = config.Bind("People",
                "OpeningHours",
                true,
                "Enable the vendors to be closed to trading outside of opening hours.");
            ChurchVisits = config.Bind("Crowds",
                "ChurchVisits",
                true,
                "Enable to have villagers and townsfolk visit the graveyard each day with crowd sizes scaling up with town gratitude.");
            Funerals = config.Bind("Crowds",
                "Funerals",
                true,
                "Enable villagers to hold funerals for bodies you recently buried. They gather in the church, three of them speak at the choir in turn, then everyone lines up at the grave to pay their respects. Funerals are postponed on sermon day.");
            // The range is 1 to 50, so a ratio of zero gratitude points per extra visitor can't be
            // stored.
            GratitudePerVisitor = config.BindRange("Crowds",
                "GratitudePerVisitor",
                7,
                "Ratio of town gratitude to additional graveyard visitors. For example, every 7 gratitude points result in one extra visitor.",
                1,
                50);
            // The minimum (0 to 30) and the maximum (0 to 50) are bound separately, so nothing
            // here stops a stored minimum of 30 alongside a maximum of 10.
            MinimumChurchVisitors = config.BindRange("Crowds",
                "MinimumChurchVisitors",
                2,
                "The minimum number of villagers that visit the graveyard in a day, regardless of town gratitude.",
                0,
                30);
            MaximumChurchVisitors = config.BindRange("Crowds",
                "MaximumChurchVisitors",
                30,
                "The maximum number of villagers that visit the graveyard in a day, regardless of town gratitude.",
                0,
                50);
            VillagerRequests = config.Bind("Requests",
                "VillagerRequests",
                true,
                "Enable to have villagers in the village or town ask you to cook a dish you know the recipe for, and pay its sale price when you bring it.");
            VillagerDeliveries = config.Bind("Requests",
                "VillagerDeliveries",
                true,
                "Enable to have villagers in the village or town give you something to take between the village and town, and the friend pays its sale price. Deliveries expire after one week.");
            OfferMarkers = config.Bind("Requests",
                "OfferMarkers",
                false,
                "Shows a marker on the villager who wants to ask you for a dish or an errand, pointing the way while they're off screen.");
            HandInMarkers = config.Bind("Requests",
                "HandInMarkers",
                true,
                "Shows a marker on the villager waiting for your dish or parcel once you have it, pointing the way while they're off screen.");
            // This entry is bound with BindHidden rather than Bind. The Log helpers and the
            // LogSteps lambdas read its Value on every call, so a change applies from the next
            // line written.
            WriteDebugLog = config.BindHidden("Debug",
                "WriteDebugLog",
                false,
                "Writes every church visit, walk and schedule decision to the log at the debug level.");
        }
    }
}
