/*
 * Tests hot reloading of script assemblies placed in the script engine's folder. The test copies
 * built DLLs into that folder, steers the test script through AppDomain data slots, and reloads
 * three times. Error log lines and the script's notes are read back so results can be compared
 * across reloads.
 */
using BepInEx.Logging;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using Xunit;

namespace Taldatia.Tests;

public class ScriptReloadTests
{
    [Fact]
    public void AReloadKeepsWhatTheScriptsRegisterAgainAppliedOnceDropsTheRestAndABrokenScriptFailsAlone()
    {
        using var game = new TestGame();
        game.StartNewGame();
        var engine = new ScriptEngine.ScriptEngine();
        Directory.CreateDirectory(engine.ScriptDirectory);
        // File.Copy runs without overwrite, so each script name can be deployed only once while
        // the folder still holds it.
        void Deploy(string name) => File.Copy(Path.Combine(AppContext.BaseDirectory, name + ".dll"), Path.Combine(engine.ScriptDirectory, name + ".dll"));
        var errors = new List<string>();
        Action<LogLevel, string, object> log = (level, _, data) => { if (level == LogLevel.Error) errors.Add(data.ToString()); };
        // The log event is static, so the handler is removed again in finally; otherwise later
        // tests would keep adding to this list.
        ManualLogSource.Logged += log;
        List<string> Note(int shared) => ((TaldatiaData<List<string>>[])AppDomain.CurrentDomain.GetData("Taldatia.Tests.Script.Notes"))[shared].Current;
        try
        {
            GameBalance.Me.itemDefinitions.Add(new ItemDef { id = "soil", price = 10 });
            Deploy("Taldatia.Tests.Script");
            // This slot lists the perk ids the test script registers when it loads. The next
            // reload leaves script_dropped out, so that perk has to disappear.
            AppDomain.CurrentDomain.SetData("Taldatia.Tests.Script.Perks", new[] { "script_kept", "script_dropped" });
            engine.ReloadPlugins();
            game.Step();
            Assert.NotNull(GameBalance.Me.GetDataOrNull<PerkDef>("script_dropped"));
            // Typed before the reload (no save since): the reloaded script's notes, ready at once, still have it.
            Note(0).Add("typed");
            Note(1).Add("shared");

            Deploy("Taldatia.Tests.BrokenScript");
            AppDomain.CurrentDomain.SetData("Taldatia.Tests.Script.Perks", new[] { "script_kept" });
            engine.ReloadPlugins();
            game.Step(2);
            Assert.NotNull(GameBalance.Me.GetDataOrNull<PerkDef>("script_kept"));
            Assert.Null(GameBalance.Me.GetDataOrNull<PerkDef>("script_dropped"));
            Assert.Contains(errors, e => e.StartsWith("Could not reload Taldatia.Tests.BrokenScript,"));
            Assert.Contains(errors, e => e.StartsWith("F6 reload skipped 1 script(s)"));
            // Soil was added at price 10. Seeing 17 here means the reloaded scripts' change to the
            // price landed exactly once, and deleting every script further down brings back 10.
            Assert.Equal(17, GameBalance.Me.GetDataOrNull<ItemDef>("soil").price);
            Assert.Equal(["typed"], Note(0));
            Assert.Equal(["shared"], Note(1));

            foreach (string script in Directory.GetFiles(engine.ScriptDirectory)) File.Delete(script);
            engine.ReloadPlugins();
            game.Step(2);
            Assert.Equal(10, GameBalance.Me.GetDataOrNull<ItemDef>("soil").price);
        }
        finally
        {
            ManualLogSource.Logged -= log;
        }
    }
}
