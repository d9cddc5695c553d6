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
        protected override void OnAwake()
        {
            Subscriptions.Add(TaldatiaGameEvents.GameStarted(OnGameStarted));
            Subscriptions.Add(TaldatiaGameEvents.SaveClosed(OnLeftGame));
            TaldatiaExpressionFunctions.Register();
            Subscriptions.Add(new TaldatiaUndo(TaldatiaMoveBuildingsLink.Detach));
        }

        internal override void Tick()
        {
            TaldatiaGameEvents.Tick();
            TaldatiaMoveBuildingsLink.Check();
            base.Tick();
        }

        internal override void FixedTick()
        {
        }

        internal override void DrawGui()
        {
        }

        /// <summary>Each time a save is loaded and the game has started.</summary>
        private static void OnGameStarted()
        {
        }

        /// <summary>Each time the loaded save is left.</summary>
        private static void OnLeftGame()
        {
            TaldatiaModels.OnLeftGame();
        }
    }
}
