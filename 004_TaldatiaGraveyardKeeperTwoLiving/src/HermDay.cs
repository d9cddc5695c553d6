using System;
using System.Collections.Generic;
using System.Linq;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown {
    /// <summary>
    /// Herm's day. In the working block he starts at his stand. Every 10 to 30 game minutes he rolls for a trip away
    /// from it. He is less likely to go straight on to another trip than to set out on a first one.
    ///
    /// The common routes come first seven times in ten: the spots on the side road and the pond. The middle bench and
    /// the bot side come after them. Once a day he may also take one rare route, the bathroom or the guard. Until he
    /// takes it, each roll has a one in four chance of offering it.
    ///
    /// A route whose spot is taken is passed over for the next one. A trip never repeats the route he just came from.
    /// With rain, or with less than two hours left in the block, he stays at his stand or heads back to it.
    ///
    /// In the evening he walks down the ramp to a free spot at the tavern. At night he walks back to his stand and
    /// goes home.
    /// </summary>
    internal sealed class HermDay {
        private const string _stand = "RT_herm_spawn";
        private const string _ramp = "npc_sim_village_right_side_road_34";
        private const string _road03 = "npc_sim_village_right_side_road_03";
        private const string _pond = "npc_sim_village_right_side_03";
        private const string _leave = "npc_sim_village_right_side_road_36";
        private const string _bench = "npc_sim_village_right_side_01";
        private const string _botSide = "npc_sim_village_bot_side_01";
        private const string _guard = "npc_sim_village_guard_01";
        private const string _toiletsInside = "npc_sim_village_toilets_01_inside";
        private const string _toiletsOutside = "npc_sim_village_toilets_01_outside";
        private const float _goChance = 0.75f;
        private const float _rareChance = 0.25f;
        private const float _commonChance = 0.7f;
        private const float _chainChance = 0.4f;
        // With fewer minutes than this left in the block he stays at the stall or heads back to it.
        private const double _quietTailMinutes = 120d;
        // The benches he sits on after the bathroom, whichever one is free.
        private static readonly string[] _benches = {
            "npc_sim_village_right_side_05",
            "npc_sim_village_right_side_04"
        };
        // The spots of the side road route, and the way he faces at each.
        private static readonly Dictionary<string, Direction> _loopFacing = new Dictionary<string, Direction> {
            ["npc_sim_village_right_side_road_39"] = Direction.East,
            ["npc_sim_village_right_side_road_02"] = Direction.East,
            ["npc_sim_village_right_side_road_03"] = Direction.East,
            ["npc_sim_village_right_side_road_35"] = Direction.North
        };
        private static readonly string[] _common = { "spot", "pond" };
        private static readonly string[] _uncommon = { "bench01", "bot01" };
        /// <summary>
        /// -1 never matches a clock day, so the rare route is open on the first roll after a reset.
        /// </summary>
        private int _rareDoneDay = -1;
        /// <summary>
        /// Empty matches no route, so nothing is removed before the first trip.
        /// </summary>
        private string _lastRoute = "";

        public TaldatiaNpcDay Build() {
            return new TaldatiaNpcDay()
                .Block("working", VendorHours.Working, block => block
                    .Origin(_stand)
                    .Intro(steps => steps.FireEvent("go_to_spawn"))
                    .LateIntro(steps => steps.FireEvent("tp_to_spawn"))
                    .Loop(steps => steps
                        .WaitGameMinutes(10f, 30f)
                        .ChainTrips((herm, previous) =>
                            TaldatiaWorld.IsRaining
                                ? RollRaining(previous)
                                : Roll(herm, previous))))
                .Block("evening", VendorHours.Evening, block => block
                    .Origin(_stand)
                    .Intro(steps => steps
                        .WalkNavmesh(_ramp)
                        .GoToFreePoint("villagers_day_all", "npc_sim_village_tavern_", false))
                    .LateIntro(steps => steps
                        .GoToFreePoint("villagers_day_all", "npc_sim_village_tavern_", true)))
                .Block("night", VendorHours.Night, block => block
                    .Origin(_stand)
                    .Intro(steps => steps
                        .Walk("npc_sim_village_tavern_road_02")
                        .Walk(_ramp)
                        .WalkNavmesh(_stand)
                        .FireEvent("tp_to_spawn")
                        .FireEvent("go_home"))
                    .LateIntro(steps => steps.FireEvent("tp_to_spot")))
                .LogSteps(() => PluginConfig.WriteDebugLog.Value);
        }

        /// <summary>
        /// Called when a save closes so the rare-route day and last route don't leak into another
        /// save.
        /// </summary>
        public void Reset() {
            _rareDoneDay = -1;
            _lastRoute = "";
        }

        /// <summary>
        /// Rolls the next trip, or returns null to stay at the stall or head back to it. Until the day's rare route
        /// is taken, each roll has a one in four chance of offering it ahead of the others.
        /// </summary>
        private TaldatiaNpcTrip Roll(TaldatiaNpc herm, TaldatiaNpcTrip previous) {
            double minutesLeft = herm.MinutesLeftInBlock;
            // Checked before any roll, so in the last two hours no trip starts and a chained trip
            // turns back.
            if (minutesLeft < _quietTailMinutes) {
                Log(previous == null
                    ? $"Staying at the stall, the next block starts in {minutesLeft:0} minutes."
                    : $"Heading back to the stall, the next block starts in {minutesLeft:0} minutes.");
                return null;
            }
            int day = TaldatiaClock.Day;
            bool secondThatDay = previous != null;
            // Only once per clock day: after the rare route is taken, rare is null until the day
            // changes.
            string rare = _rareDoneDay != day ? TodaysRare() : null;
            // The rare route is never offered straight after it was the last route, and the
            // one-in-four chance is drawn from a per-minute roll apart from Herm's own random.
            string rareOffer = rare != null
                               && rare != _lastRoute
                               && TaldatiaRolls.ThisMinute("npc_herm/rare").NextDouble() < _rareChance
                ? rare
                : null;
            double roll;
            System.Random random = herm.RollChance(
                rareOffer != null ? 1f : secondThatDay ? _chainChance : _goChance,
                out roll,
                secondThatDay ? "another trip" : "a trip");
            if (random == null) {
                return null;
            }
            // 70% of the time the common pair leads; each pair is shuffled within itself.
            bool preferCommon = random.NextDouble() < _commonChance;
            List<string> ordered = new List<string>();
            if (rareOffer != null) {
                ordered.Add(rareOffer);
            }
            ordered.AddRange((preferCommon ? _common : _uncommon).OrderBy(_ => random.Next()));
            ordered.AddRange((preferCommon ? _uncommon : _common).OrderBy(_ => random.Next()));
            // A trip that goes straight on never repeats the route he just came from.
            if (secondThatDay) {
                // Remove drops only the first match; with every route listed once, that leaves the
                // last route out entirely.
                ordered.Remove(_lastRoute);
            }
            List<string> passedOver = new List<string>();
            foreach (string route in ordered) {
                string destination = Destination(route, herm, random);
                string blocked = herm.BlockedReason(destination);
                if (blocked != null) {
                    passedOver.Add($"{route} ({destination}: {blocked})");
                    continue;
                }
                // Claimed before the trip is built so other NPCs see the spot as taken.
                herm.Claim(destination);
                _lastRoute = route;
                Log((route == rareOffer
                        ? $"Rolled the {route} route (once a day)."
                        : $"Rolled {roll:0.00}, the {route} route.")
                    + (secondThatDay ? " Going straight on from the last trip." : "")
                    + (passedOver.Count > 0 ? $" Passed over {string.Join(", ", passedOver)}." : ""));
                // The day is marked done only when the rare route is actually taken; a blocked
                // rare route can still be offered on a later roll that day.
                if (route == rareOffer) {
                    _rareDoneDay = day;
                }
                return Trip(route, destination);
            }
            // Reached only when every candidate spot was blocked or the list came out empty.
            Log(secondThatDay
                ? $"Heading back to the stall, every other route had its spot taken: {string.Join(", ", passedOver)}."
                : $"Skipped, every route had its spot taken: {string.Join(", ", passedOver)}. Staying at the stall.");
            return null;
        }

        /// <summary>
        /// In the rain he stays at the stall, or heads back to it from a trip.
        /// </summary>
        private static TaldatiaNpcTrip RollRaining(TaldatiaNpcTrip previous) {
            Log(previous == null ? "Staying at the stall, it's raining." : "Heading back to the stall, it's started raining.");
            return null;
        }

        private TaldatiaNpcTrip Trip(string route, string destination) {
            switch (route) {
                case "spot":
                    return new TaldatiaNpcTrip()
                        .Leave(steps => steps.WalkNavmesh(_ramp))
                        .Body(steps => steps
                            .Walk(destination)
                            .Face(_loopFacing[destination])
                            .WaitGameMinutes(15f, 30f))
                        .Return(steps => steps.Walk(_road03).WalkNavmesh(_ramp).WalkNavmesh(_stand));
                case "pond":
                    return Away(false, trip => trip
                        .Walk(_pond)
                        .WaitGameMinutes(45f));
                case "bench01":
                    return Away(true, trip => trip
                        .GoToFreePoint(new[] { _bench }, false)
                        .WaitGameMinutes(30f));
                case "bot01":
                    return Away(true, trip => trip
                        .Walk(_botSide)
                        .WaitGameMinutes(30f));
                case "guard":
                    return Away(true, trip => trip
                        .Walk(_guard)
                        .WaitGameMinutes(20f));
                default:
                    return Away(true, trip => trip
                        .Walk(_toiletsInside)
                        .WaitGameMinutes(10f)
                        .Walk(_toiletsOutside)
                        .Teleport(_toiletsOutside)
                        .GoToFreePoint(_benches, false)
                        .WaitGameMinutes(30f)
                        .Walk("npc_sim_village_right_side_road_29")
                        .Walk("npc_sim_village_right_side_road_32"));
            }
        }

        /// <summary>
        /// Down the ramp, on along the leave road if asked, what he does there, then back to the stall.
        /// </summary>
        private static TaldatiaNpcTrip Away(bool viaLeave, Func<TaldatiaNpcSteps, TaldatiaNpcSteps> body) {
            return new TaldatiaNpcTrip()
                .Leave(steps => viaLeave
                    ? steps.WalkNavmesh(_ramp).Walk(_leave)
                    : steps.WalkNavmesh(_ramp))
                .Body(body)
                .Return(steps => steps.Walk(_ramp).WalkNavmesh(_stand));
        }

        private static void Log(string line) {
            if (PluginConfig.WriteDebugLog.Value) {
                TaldatiaFrameworkPlugin<Plugin>.Logger.LogDebug(
                    $"day {TaldatiaClock.Day} {TaldatiaClock.TimeText} Herm: {line}");
            }
        }

        private static string Destination(string route, TaldatiaNpc herm, Random random) {
            switch (route) {
                case "pond":
                    return _pond;
                case "bench01":
                    return _bench;
                case "bot01":
                    return _botSide;
                case "guard":
                    return _guard;
                case "bathroom":
                    return _toiletsInside;
                default:
                    // Picks a random free spot on the side road; if none is free it falls back to
                    // the first key, which BlockedReason may then reject.
                    return _loopFacing.Keys.OrderBy(_ => random.Next()).FirstOrDefault(herm.IsFree)
                           ?? _loopFacing.Keys.First();
            }
        }

        /// <summary>
        /// One of the two rare spots, taken from this day's number rather than the live random so the same day plans
        /// the same one.
        /// </summary>
        private static string TodaysRare() {
            // Seeded by the day, so every roll on the same day names the same rare route and
            // reloading doesn't change it.
            return TaldatiaRolls.ThisDay("npc_herm").Next(2) != 0
                ? "bathroom"
                : "guard";
        }
    }
}
