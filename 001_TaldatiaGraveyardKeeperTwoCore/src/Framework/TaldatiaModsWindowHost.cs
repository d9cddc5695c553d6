using BepInEx.Configuration;
using BepInEx.Logging;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Hosts the Mods window inside Core. It binds the window's settings and shows the Mod Settings
/// button while that setting is on.
/// </summary>
internal static class TaldatiaModsWindowHost
{
    private const string _section = "Mods Window";

    /// <summary>The Mod Settings button beside the vanilla Settings button. Turn off to hide it.</summary>
    internal static ConfigEntry<bool> ShowModSettings { get; private set; }

    /// <summary>How much of the screen's width the window takes, as a percentage.</summary>
    internal static ConfigEntry<int> WidthPercent { get; private set; }

    /// <summary>How much of the screen's height the window takes, as a percentage.</summary>
    internal static ConfigEntry<int> HeightPercent { get; private set; }

    /// <summary>Shows every mod's advanced settings. Has no button.</summary>
    internal static ConfigEntry<bool> ShowAdvanced { get; private set; }

    internal static ManualLogSource Log => TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Instance.PluginLogger;

    /// <summary>Binds this host's settings in the Mods Window section.</summary>
    internal static void Bind(ConfigFile config)
    {
        ShowModSettings = config.Bind(_section, "ShowModSettings", true,
            "Shows the Mod Settings button on the main menu and in the pause menu, which opens the Mods window. Turn off to hide it.");
        // Width and height are kept between 40 and 100 percent, so the window never fills less
        // than 40 percent of the screen.
        WidthPercent = TaldatiaConfig.BindRange(config, _section, "WidthPercent", 85,
            "How much of the screen's width the Mods window takes. 100 fills it.", 40, 100);
        HeightPercent = TaldatiaConfig.BindRange(config, _section, "HeightPercent", 85,
            "How much of the screen's height the Mods window takes. 100 fills it.", 40, 100);
        // Bound hidden, so it is set only in the config file and has no button in the window.
        ShowAdvanced = TaldatiaConfig.BindHidden(config, _section, "ShowAdvanced", false,
            "Shows every mod's advanced settings in the Mods window.");
    }

    /// <summary>
    /// Adds the window's texts, and adds the Mod Settings button to the open menus while
    /// <see cref="ShowModSettings"/> is on.
    /// </summary>
    internal static void Start(TaldatiaCorePlugin plugin)
    {
        // The button and the window share one label but keep separate keys, so each can change
        // apart.
        plugin.Text.Add(TaldatiaModSettingsButton.LabelToken, TaldatiaModSettingsButton.LabelText);
        plugin.Text.Add(TaldatiaModsScreen.TitleToken, TaldatiaModsScreen.TitleText);
        plugin.Text.Add(TaldatiaModsText.ResetTooltipToken, TaldatiaModsText.ResetTooltip);

        // The factory runs each time the setting turns on, and the removal it hands back is
        // disposed when it turns off, so the button follows the setting both ways.
        plugin.Settings.While(ShowModSettings, () =>
        {
            TaldatiaModSettingsButton.AddToOpenMenus();
            return new ButtonsRemoval();
        });
    }

    /// <summary>Removes the buttons of all mods on their way out.</summary>
    private sealed class ButtonsRemoval : System.IDisposable
    {
        /// <summary>
        /// Removes every button at once, not just one menu's, since the setting covers all of them.
        /// </summary>
        public void Dispose() => TaldatiaModSettingsButton.RemoveAll();
    }
}
