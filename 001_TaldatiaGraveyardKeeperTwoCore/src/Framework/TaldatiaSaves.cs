using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The Taldatia save file that goes with each game save: one JSON object of sections by id,
/// written beside the game's save each time the game writes it and read when that save is
/// continued. Sections of plug-ins that are not loaded are written back as they were read.
/// </summary>
internal static partial class TaldatiaSaves
{
    private static readonly List<ITaldatiaSaveEntry> _entries = new();
    private static JObject _sections = new();

    internal static JsonSerializer Serializer { get; } = JsonSerializer.CreateDefault();

    /// <summary>The file of the save being played; null for a new game not saved yet.</summary>
    internal static string CurrentPath { get; private set; }

    internal static IDisposable Register(ITaldatiaSaveEntry entry)
    {
        _entries.Add(entry);
        // Registered while a save is played, it reads that save's section at once.
        if (TaldatiaGame.IsInGame)
        {
            entry.Load(_sections[entry.Id]);
        }
        // Undone while a save is played, it leaves its data in that save's sections (a reload reads it back).
        return new TaldatiaUndo(() =>
        {
            if (TaldatiaGame.IsInGame) _sections[entry.Id] = entry.Serialize();
            _entries.Remove(entry);
        });
    }

    internal static void OnNewGameStarting()
    {
        CurrentPath = null;
        _sections = new JObject();
        foreach (ITaldatiaSaveEntry entry in _entries)
        {
            entry.Reset();
        }
        ContentOnNewGame();
    }

    internal static void OnContinueGame(SaveSlotData slot, GameSave save)
    {
        CurrentPath = PathOf(slot);
        _sections = File.Exists(CurrentPath) ? JObject.Parse(File.ReadAllText(CurrentPath)) : new JObject();
        foreach (ITaldatiaSaveEntry entry in _entries)
        {
            entry.Load(_sections[entry.Id]);
        }
        ContentOnContinue(_sections, slot, save);
    }

    internal static void OnGameStarted() => ContentOnGameStarted();

    /// <summary>
    /// Just before the game writes its save: the plug-ins hear of it, then what must not be in the
    /// game's save is taken out. Disposing the result puts it all back and tells the plug-ins.
    /// </summary>
    internal static IDisposable BeforeWrite(GameSave save)
    {
        TaldatiaSaveEvents.RaiseBefore();
        var putBack = new List<IDisposable>
        {
            TaldatiaNpcs.RemoveSpawnedForSave(), TaldatiaNpcs.ReleaseClaimsForSave(), TaldatiaNpc.ClearAnimationsForSave(),
            TaldatiaOverhead.RemoveForSave(), TaldatiaBaseGamePlaces.PlaceAllForSave(), TaldatiaDialog.RemoveForSave(),
        };
        StripContent(save, putBack);
        IDisposable all = TaldatiaUndo.All(putBack);
        return new TaldatiaUndo(() =>
        {
            all.Dispose();
            TaldatiaSaveEvents.RaiseAfter();
        });
    }

    /// <summary>Once the game's save is written: the slot's Taldatia save file, and the shared one.</summary>
    internal static void Write(SaveSlotData slot)
    {
        foreach (ITaldatiaSaveEntry entry in _entries)
        {
            _sections[entry.Id] = entry.Serialize();
        }
        KeepContent(_sections, slot.saveDateTime);
        CurrentPath = PathOf(slot);
        Directory.CreateDirectory(Path.GetDirectoryName(CurrentPath));
        File.WriteAllText(CurrentPath, _sections.ToString());
        TaldatiaGlobalSaves.Flush();
    }

    private static string PathOf(SaveSlotData slot) => MainGame.SavePath(slot) + ".taldatia.json";

    // The mod content kept out of the game's save (TaldatiaSaves.ModContent.cs).
    static partial void ContentOnNewGame();

    static partial void ContentOnContinue(JObject sections, SaveSlotData slot, GameSave save);

    static partial void ContentOnGameStarted();

    static partial void StripContent(GameSave save, List<IDisposable> putBack);

    static partial void KeepContent(JObject sections, string stamp);
}
