/*
 * Tests of the framework plug-in base class, each running a test game built from this assembly.
 * One plug-in binds two toggles. One feature class has a second patch that cannot bind, and an
 * unmarked patch class still applies. The tests check that a patch that fails turns off only its
 * feature's setting, and that While starts and disposes a subscription as its setting changes and
 * when the game is disposed. They also check that save and day events arrive in the game's order,
 * with session subscriptions ending before the close event.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using Xunit;

namespace Taldatia.Tests;

/// <summary>A plug-in written against a game that has since changed: one of its features no longer patches.</summary>
[BepInPlugin("Taldatia.Tests.Outdated", "Outdated Test Mod", "1.0.0")]
[BepInDependency("Taldatia.GraveyardKeeperTwo.Core", "2.0.0")]
public class OutdatedPlugin : TaldatiaFrameworkPlugin<OutdatedPlugin>
{
    /// <summary>
    /// Fishing is matched to OutdatedFishingPatch by the name in its feature attribute. Baits has
    /// no feature class, so no patch result can turn it off.
    /// </summary>
    internal static ConfigEntry<bool> Fishing, Baits;
    /// <summary>
    /// Static count of live counters, so each test resets it to 0 before a game starts and OnAwake
    /// can run.
    /// </summary>
    internal static int Subscribed;

    protected override void BindConfig(ConfigFile config)
    {
        Fishing = config.Bind("Tweaks", "Fishing", true, "Patched by a class that no longer fits the game.");
        Baits = config.Bind("Tweaks", "Baits", true, "Patched by a class that still fits.");
    }

    /// <summary>
    /// The first test expects the counter never to run, because the broken feature's setting reads
    /// as disabled by the time While checks it.
    /// </summary>
    protected override void OnAwake() => Settings.While(Fishing, () => new TaldatiaSubscriptionCounter());

    private sealed class TaldatiaSubscriptionCounter : IDisposable
    {
        public TaldatiaSubscriptionCounter() => Subscribed++;
        public void Dispose() => Subscribed--;
    }
}

/// <summary>
/// Both postfixes belong to one feature. The second cannot bind, and the bait test shows the first
/// one's item is absent too, so the class's patches are dropped together.
/// </summary>
[HarmonyPatch(typeof(FishingDef))]
[TaldatiaFeature("Fishing")]
internal static class OutdatedFishingPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(FishingDef.GetAvailableBaits))]
    private static void Added(List<Item> baits) => baits.Add(new Item("from_the_broken_feature", 1));

    // The game's method no longer has the argument the patch asks for.
    [HarmonyPostfix]
    [HarmonyPatch(typeof(Item), nameof(Item.CanAddItemCountToInventory))]
    private static void Gone(int noSuchArgument) { }
}

/// <summary>
/// It has no feature attribute, so it keeps patching GetAvailableBaits while the Fishing class
/// fails.
/// </summary>
[HarmonyPatch(typeof(FishingDef))]
internal static class WorkingBaitPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(FishingDef.GetAvailableBaits))]
    private static void Added(List<Item> baits) => baits.Add(new Item("from_the_working_patch", 1));
}

public class FrameworkPluginTests
{
    [Fact]
    public void APatchThatNoLongerFitsTurnsOnlyItsFeatureOff()
    {
        OutdatedPlugin.Subscribed = 0;
        using var game = new TestGame(typeof(OutdatedPlugin).Assembly);
        OutdatedPlugin plugin = OutdatedPlugin.Instance;

        // IsFeatureBroken looks features up by the attribute's name, and the broken feature's
        // setting reports disabled even though it was bound with true.
        Assert.True(plugin.IsFeatureBroken("Fishing"));
        Assert.False(plugin.IsFeatureBroken("Baits"));
        Assert.False(plugin.Settings.IsEnabled(OutdatedPlugin.Fishing));
        Assert.True(plugin.Settings.IsEnabled(OutdatedPlugin.Baits));
        Assert.Equal(0, OutdatedPlugin.Subscribed);

        var baits = new List<Item>();
        new FishingDef().GetAvailableBaits(baits);
        // Only the working patch adds its item, which proves no part of the broken class stayed
        // applied.
        Assert.Equal(["from_the_working_patch"], baits.Select(b => b.id));
    }

    [Fact]
    public void WhileFollowsTheSettingAndUnloadingUndoesIt()
    {
        OutdatedPlugin.Subscribed = 0;
        // This test has no using because it disposes the game itself to check unloading.
        var game = new TestGame(typeof(OutdatedPlugin).Assembly);
        OutdatedPlugin plugin = OutdatedPlugin.Instance;
        int runs = 0;
        // Worked count: Baits is true, so the factory runs at once (1). Turning it off disposes
        // the result (+100, 101). Turning it on runs the factory again (102). Disposing the game
        // disposes the live subscription (202).
        plugin.Settings.While(OutdatedPlugin.Baits, () => { runs++; return new TaldatiaNoop(() => runs += 100); });
        Assert.Equal(1, runs);

        OutdatedPlugin.Baits.Value = false;
        Assert.Equal(101, runs);
        OutdatedPlugin.Baits.Value = true;
        Assert.Equal(102, runs);

        game.Dispose();
        Assert.Equal(202, runs);
        Assert.Null(OutdatedPlugin.Instance);
    }

    [Fact]
    public void SaveEventsFollowTheGameAndSessionSubscriptionsEndWithTheSave()
    {
        using var game = new TestGame(typeof(OutdatedPlugin).Assembly);
        OutdatedPlugin plugin = OutdatedPlugin.Instance;
        var heard = new List<string>();
        plugin.Events.SaveReady(() => heard.Add("ready in game: " + TaldatiaGame.IsInGame));
        plugin.Events.SaveClosed(() => heard.Add("closed"));
        plugin.Events.NewDayStarted(day => heard.Add("day " + day));
        // The throwing Update handler must not stop the other handlers; the expected list shows
        // they all still fire.
        plugin.Events.Update(() => throw new InvalidOperationException("a handler that throws"));

        game.StartNewGame();
        // It is added after the save starts, so it belongs to that session and is disposed before
        // SaveClosed fires.
        plugin.SessionSubscriptions.Add(() => heard.Add("session over"));
        MainGame.Instance.GameSave.environmentData.Day = 2;
        // With Day set to 2, one step raises NewDayStarted with 2.
        game.Step();
        // Destroying MainGame's object ends the session; the next two steps let the framework end
        // session subscriptions and then raise SaveClosed.
        UnityEngine.Object.Destroy(MainGame.Instance.gameObject);
        game.Step(2);

        // SaveReady runs while IsInGame is already true, and IsInGame is false again once the save
        // has closed.
        Assert.Equal(["ready in game: True", "day 2", "session over", "closed"], heard);
        Assert.False(TaldatiaGame.IsInGame);
    }

    /// <summary>
    /// Wraps an action as IDisposable so that While's disposal can be counted.
    /// </summary>
    private sealed class TaldatiaNoop(Action dispose) : IDisposable
    {
        public void Dispose() => dispose();
    }
}
