using BepInEx;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// The Core plug-in: the framework's own start, which drives the hooks that belong to no
    /// single plug-in.
    /// </summary>
    [BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
    public sealed class TaldatiaCorePlugin : TaldatiaFrameworkPlugin<TaldatiaCorePlugin>
    {
        protected override void BindConfig(BepInEx.Configuration.ConfigFile config) => TaldatiaModsWindowHost.Bind(config);

        protected override void OnAwake()
        {
            TaldatiaModsWindowHost.Start(this);
            Subscriptions.Add(TaldatiaGameEvents.GameStarted(OnGameStarted));
            Subscriptions.Add(TaldatiaGameEvents.SaveClosed(OnLeftGame));
            Subscriptions.Add(TaldatiaPatchedEvents.WorldObjectRemoved(TaldatiaNavmeshBake.Remove));
            TaldatiaExpressionFunctions.Register();
            Subscriptions.Add(new TaldatiaUndo(TaldatiaMoveBuildingsLink.Detach));
            Subscriptions.Add(TaldatiaDialog.Hook());
            Subscriptions.Add(TaldatiaQuests.Hook());
            Subscriptions.Add(TaldatiaScriptReloads.Install(PluginLogger));
        }

        internal override void Tick()
        {
            TaldatiaGameEvents.Tick();
            TaldatiaPlayerGrid.Tick();
            TaldatiaPlayerAnimation.Tick();
            TaldatiaNpcs.Tick();
            TaldatiaOverhead.Check();
            TaldatiaMoveBuildingsLink.Check();
            TaldatiaQuests.Tick();
            TaldatiaDialog.Tick();
            TaldatiaInteractionSpots.Tick();
            base.Tick();
            TaldatiaUI.Tick();
            TaldatiaKeyHints.Tick();
            TaldatiaControlWarmUp.Tick();
        }

        internal override void FixedTick()
        {
            TaldatiaPlayerWalk.FixedTick();
        }

        internal override void DrawGui() => TaldatiaGui.Draw();

        /// <summary>Each time a save is loaded and the game has started.</summary>
        private static void OnGameStarted()
        {
            TaldatiaSaves.OnGameStarted();
            TaldatiaNpcs.OnGameStarted();
        }

        /// <summary>Each time the loaded save is left.</summary>
        private static void OnLeftGame()
        {
            TaldatiaNavmeshBake.OnLeftGame();
            TaldatiaNpcs.OnLeftGame();
            TaldatiaPlayerGrid.Forget();
            TaldatiaPlayerAnimation.ReleaseAll();
            TaldatiaMovement.ReleaseAll();
            TaldatiaModels.OnLeftGame();
            // A plug-in talk left while playing does not keep its cinematic bars up in the next game.
            if (TaldatiaStoryScene.BarsAreOurs) TaldatiaStoryScene.HideBars();
            TaldatiaStoryScene.Reset();
        }
    }
}
