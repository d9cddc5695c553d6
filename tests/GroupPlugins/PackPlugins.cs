/*
 * Two test plug-ins that share one mod group name. PackOnePlugin binds settings of several kinds:
 * booleans, a string and a keyboard shortcut. Its Fireflies setting is tied to a feature whose
 * patch names a FishingDef method the game lacks, so that feature and its setting count as broken.
 */
using BepInEx.Configuration;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.Tests;

[BepInEx.BepInPlugin("Taldatia.Tests.PackOne", "Pack One", "1.2.0")]
[BepInEx.BepInDependency("Taldatia.GraveyardKeeperTwo.Core")]
public class PackOnePlugin : TaldatiaFrameworkPlugin<PackOnePlugin>
{
    public static ConfigEntry<bool> Lanterns;
    public static ConfigEntry<string> Motto;
    public static ConfigEntry<KeyboardShortcut> LightKey;
    public static ConfigEntry<bool> Fireflies;

    /// <summary>
    /// An expression-bodied property, so each read builds a new info object.
    /// </summary>
    protected override TaldatiaModInfo ModInfo => new()
    {
        ModGroupName = "Test Pack", Author = "Tester", Description = "Lights the graveyard.",
        NexusLink = "https://www.nexusmods.com/mods/1", WebsiteLink = "http://not-https.example",
    };

    protected override void BindConfig(ConfigFile config)
    {
        Lanterns = config.Bind("Lights", "Lanterns", true, "Lanterns along the paths.");
        LightKey = config.Bind("Lights", "LightKey", new KeyboardShortcut(UnityEngine.KeyCode.F6), "Lights them all.");
        // FirefliesPatch carries this setting's key, so its failure marks this setting.
        Fireflies = config.Bind("Lights", "Fireflies", true, "Patched where the game has since changed.");
        Motto = config.Bind("Lights", "Motto", "Rest well", "Carved over the gate.");
    }
}

[BepInEx.BepInPlugin("Taldatia.Tests.PackTwo", "Pack Two", "0.3.0")]
[BepInEx.BepInDependency("Taldatia.GraveyardKeeperTwo.Core")]
public class PackTwoPlugin : TaldatiaFrameworkPlugin<PackTwoPlugin>
{
    /// <summary>
    /// It shares PackOnePlugin's group name and binds no settings of its own.
    /// </summary>
    protected override TaldatiaModInfo ModInfo => new() { ModGroupName = "Test Pack", Author = "Tester" };
}

/// <summary>A feature whose game method is gone, so its setting's row shows as broken.</summary>
[HarmonyPatch(typeof(FishingDef), "GetAvailableLures")]
[TaldatiaFeature("Fireflies")]
internal static class FirefliesPatch
{
    /// <summary>
    /// An empty postfix; only whether Harmony can find the target method matters.
    /// </summary>
    private static void Postfix() { }
}
