using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using LazyBearTechnology;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Taldatia.Tests;

/// <summary>
/// Does the host's part for one test: puts the built plug-ins in a fresh plugins folder, loads them
/// through the stand-in Chainloader and steps frames; disposing quits the game.
/// </summary>
internal sealed class TestGame : IDisposable
{
    private readonly string _root = Path.Combine(Path.GetTempPath(), "taldatia-tests-" + Guid.NewGuid().ToString("N"));

    public TestGame(params Assembly[] extraPlugins)
    {
        Paths.GameRootPath = _root;
        Application.persistentDataPath = _root;
        Directory.CreateDirectory(Paths.PluginPath);
        var plugins = Directory.GetFiles(AppContext.BaseDirectory, "Taldatia.GraveyardKeeperTwo.*.dll")
            .Concat(extraPlugins.Select(a => a.Location));
        foreach (string dll in plugins)
            Install(dll);
        GameBalance.Me = new GameBalance();
        Chainloader.Start(Paths.PluginPath);
        Step();
    }

    /// <summary>Puts a plug-in in its own folder under plugins, with its language files, as its release does.</summary>
    private static void Install(string dll)
    {
        string name = Path.GetFileNameWithoutExtension(dll), folder = Path.Combine(Paths.PluginPath, name);
        string lang = Path.Combine(AppContext.BaseDirectory, "lang", name);
        Directory.CreateDirectory(Path.Combine(folder, "lang"));
        File.Copy(dll, Path.Combine(folder, name + ".dll"));
        foreach (string file in Directory.Exists(lang) ? Directory.GetFiles(lang) : [])
            File.Copy(file, Path.Combine(folder, "lang", Path.GetFileName(file)));
    }

    /// <summary>Loads the game scene and starts a new game in it, as the title screen's New Game does.</summary>
    public void StartNewGame()
    {
        new GameObject("MainGame").AddComponent<MainGame>();
        Step();
        MainGame.Instance.CreateGameSaveAndStart();
        Step();
    }

    /// <summary>Saves the game into the slot, as the game's save menu does.</summary>
    public SaveSlotData Save(string slotName)
    {
        var slot = new SaveSlotData { slotName = slotName };
        MainGame.Instance.SaveGame(slot);
        return slot;
    }

    /// <summary>Goes back to the title screen: the game scene and its MainGame are destroyed.</summary>
    public void Leave()
    {
        UnityEngine.Object.Destroy(MainGame.Instance.gameObject);
        Step(2);
    }

    /// <summary>Loads the game scene and continues the slot's save, as the title screen's Continue does.</summary>
    public void Continue(SaveSlotData slot)
    {
        new GameObject("MainGame").AddComponent<MainGame>();
        Step();
        MainGame.Instance.ContinueGame(slot, MainGame.LoadGameSave(slot));
        Step();
    }

    /// <summary>Lets the speech bubbles say their lines, skipping each; what was said, by whom.</summary>
    public List<string> Said()
    {
        var said = new List<string>();
        for (int frame = 0; frame < 50; frame++)
        {
            foreach (UISpeechBubble bubble in UISpeechBubble.activeBubbles.Values.ToList())
            {
                said.Add((bubble.phrase.isPlayer ? "player" : bubble.phrase.speaker.id) + ": " + bubble.phrase.text);
                bubble.Skip();
            }
            Step();
        }
        return said;
    }

    /// <summary>Picks the answer of the shown dialogue with the words, as the player's click does.</summary>
    public static void Pick(string text)
    {
        var answers = LazyUI.Get<UIMultiAnswer>();
        answers.Pick(answers.Answers.ToList().FindIndex(answer => answer.Text == text));
    }

    public void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++) PlayerLoop.Step();
    }

    public void Dispose()
    {
        Chainloader.Stop();
        PlayerLoop.Quit();
        Directory.Delete(_root, true);
    }
}
