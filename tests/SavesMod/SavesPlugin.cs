using BepInEx;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.Tests.SavesMod;

/// <summary>A plug-in that keeps a note with each save and one shared by all saves.</summary>
[BepInPlugin("Taldatia.Tests.Saves", "Saves Test Mod", "1.0.0")]
[BepInDependency("Taldatia.GraveyardKeeperTwo.Core", "2.0.0")]
public class SavesPlugin : TaldatiaFrameworkPlugin<SavesPlugin>
{
    public TaldatiaSaveData<Note> Note;
    public TaldatiaGlobalData<Note> Shared;
    public readonly List<string> Loaded = new();
    public int Saving;

    protected override void OnAwake()
    {
        Note = Saves.Register<Note>(note => Loaded.Add(note.Text));
        Shared = Saves.RegisterGlobal<Note>("shared");
        Events.BeforeSave(() => Saving++);
    }
}

public class Note
{
    public string Text = "";
}

