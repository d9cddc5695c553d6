using BepInEx.Configuration;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The mods page's texts: the header above the mod name and its details, the
/// settings column's header and footer, the Save tab, the action buttons, the filter, and the
/// pages' confirmations.
/// </summary>
internal static class TaldatiaModsText
{
    /// <summary>
    /// The header of the settings page, in the game's language when it has one.
    /// </summary>
    internal static string Settings => Translated("ui_settings_header", "Settings");

    internal const string Enabled = "Enabled";
    internal const string ByAuthor = "by {0}";
    internal const string ModCount = "{0} mods";
    internal const string BackToGroup = "Back to Group";
    internal const string Overview = "Overview";
    internal const string NoInfoTaldatia = "This mod uses Taldatia Core and has not given any extra information about itself.";
    internal const string NoInfoOther = "This mod is not managed by Taldatia Core, so there is no extra information about it.";
    /// <summary>
    /// Translated keys fall back to English when the plugin is not running yet or the game has no
    /// text for the key.
    /// </summary>
    internal static string Save => Translated("ui_save", "Save");
    // The game's text for the key when it has one, else the English text.
    internal static string Translated(string key, string english)
        => TaldatiaCorePlugin.Instance is { } core && core.Text.Has(key)
            ? core.Text.Get(key)
            : english;
    internal const string Defaults = "Default All";
    internal const string ResetSetting = "Reset Setting";
    internal const string HoldToResetAll = "Hold to Reset All";
    internal const string ResetTooltipToken = "taldatia_ui_reset";
    internal const string ResetTooltip = "Put this setting back to its default";
    internal const string GameVersion = "Game Version:";
    internal const string ModsPlate = "Mods {0}";
    internal const string Advanced = "Advanced";
    internal const string ReadOnly = "Read Only";
    internal const string ShowAdvanced = "Show advanced settings";
    internal const string ShowAdvancedLine =
        "Settings most players never need to change. The choice is kept for every mod.";
    internal const string Search = "Search settings";
    /// <summary>
    /// {0} is the text the player searched for.
    /// </summary>
    internal const string NoMatches = "No settings match \"{0}\".";
    internal const string SaveTitle = "Save changes";
    internal const string SaveMessage = "Save the changes to {0}?";
    internal const string DefaultsTitle = "Defaults";
    internal const string DefaultsMessage = "Put every setting of {0} back to its default? The changes still wait for Save.";
    internal const string RestartTitle = "Restart needed";
    /// <summary>
    /// {0} is the mod's name, and {1} is On or Off.
    /// </summary>
    internal const string RestartMessage = "Restart the game to finish turning {0} {1}.";
    internal const string On = "on";
    internal const string Off = "off";
    internal const string NoSettings = "This mod has no settings.";
    internal const string Discard = "Discard";
    internal const string UnsavedTitle = "Unsaved changes";
    internal const string UnsavedMessage = "{0} has changes that are not saved.";
    internal const string BrokenLine = "Off since a game update changed what it relies on. It comes back once the mod is updated.";

    /// <summary>
    /// The About paragraph's key: the mod's guid followed by ".description".
    /// </summary>
    internal static string AboutKey(string guid) => guid + ".description";

    /// <summary>
    /// The language key for one setting: the guid, then the section, then the key.
    /// </summary>
    internal static string SettingKey(string guid, ConfigDefinition definition) =>
        $"{guid}.{definition.Section}.{definition.Key}";

    /// <summary>
    /// The count of settings shown beside a mod's name.
    /// </summary>
    internal static string SettingCount(int count) => count == 1 ? "1 Setting" : $"{count} Settings";
}
