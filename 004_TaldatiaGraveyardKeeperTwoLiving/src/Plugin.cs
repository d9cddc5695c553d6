/*
 * Builds one day planner each for Herm, Linda, Larry and the astrologer, plus the church visit
 * planner, then hands them to the framework. Each NPC day is scheduled while DailyRoutine is on,
 * and the planners that keep state get their Tick, Reset and save hooks registered. After that it
 * adds an action to a box, ties Herm's trading to opening hours, and starts requests and
 * deliveries.
 */
using BepInEx;
using BepInEx.Configuration;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown {
    [BepInPlugin("Taldatia.GraveyardKeeperTwo.LivingTown", "Taldatia Living Town", "1.0.0")]
    [BepInDependency("Taldatia.GraveyardKeeperTwo.Core", "2.0.0")]
    public class Plugin : TaldatiaFrameworkPlugin<Plugin> {
        private const string _hermClosedKey = "taldatia_living_town_herm_closed";
        private const string _petKey = "taldatia_living_town_pet";

        protected override void BindConfig(ConfigFile config) {
            PluginConfig.Bind(config);
        }

        protected override void OnAwake() {
            // Each planner is created once here and shared by every callback below, so state such
            // as Herm's rare-route day lasts for the whole session unless a Reset hook clears it.
            HermDay herm = new HermDay();
            LindaDay linda = new LindaDay(this);
            LarryDay larry = new LarryDay();
            AstrologerDay astrologer = new AstrologerDay();
            ChurchVisits visits = new ChurchVisits(this);

            // People

            Settings.While(PluginConfig.DailyRoutine, () => Npcs.Schedule("npc_herm", herm.Build()));
            Settings.While(PluginConfig.DailyRoutine, () => Npcs.Schedule("npc_tavern_owner", linda.Build()));
            Events.Update(linda.Tick);
            Events.SaveClosed(linda.Reset);
            Settings.Toggle(PluginConfig.DailyRoutine, () => { }, linda.Reset);
            Settings.While(PluginConfig.DailyRoutine, () => Npcs.Schedule("npc_larry", larry.Build()));
            Settings.While(PluginConfig.DailyRoutine, () => Npcs.Schedule("npc_astrologer", astrologer.Build()));
            // Clearing Herm's rare-route day and last route when a save closes keeps one save's
            // trip history from steering the trips in another save.
            Events.SaveClosed(herm.Reset);

            // Crowds

            UI.AddObjectAction(new TaldatiaObjectAction(
                "common_box_08",
                new UnityEngine.Vector3(-104.36f, 0f, -338.2f),
                _petKey));
            Events.SaveReady(visits.Prepare);
            Events.Update(visits.Tick);
            Events.SaveClosed(visits.Reset);
            Events.BeforeSave(visits.SendAway);
            Settings.Toggle(PluginConfig.ChurchVisits, () => { }, visits.Reset);
            Settings.Toggle(PluginConfig.Funerals, () => { }, visits.Reset);
            // The new int value is discarded; Replan is called whichever of the three crowd
            // numbers changed.
            Settings.Changed(PluginConfig.GratitudePerVisitor, (int _) => visits.Replan());
            Settings.Changed(PluginConfig.MinimumChurchVisitors, (int _) => visits.Replan());
            Settings.Changed(PluginConfig.MaximumChurchVisitors, (int _) => visits.Replan());

            // Vendors

            Settings.While(PluginConfig.OpeningHours, () => Npcs.CloseTradeWhen("npc_herm", VendorHours.IsClosed, _hermClosedKey));

            // Requests

            new Requests(this).Start();
            new Deliveries(this).Start();
        }
    }
}
