using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The Taldatia file shared by every save: one JSON object of sections by id. A section is read
/// when its data is registered, and written when the data is saved, the game saves or its plug-in unloads.
/// </summary>
internal static class TaldatiaGlobalSaves
{
    private static readonly List<ITaldatiaSaveEntry> _entries = new();

    internal static string MainPath => Path.Combine(MainGame.SavesFolder, "taldatia.json");

    internal static IDisposable Register(ITaldatiaSaveEntry entry)
    {
        _entries.Add(entry);
        entry.Load(Read()[entry.Id]);
        // Written as it goes, so the data a reloaded plug-in registers again reads it back.
        return new TaldatiaUndo(() =>
        {
            Flush([entry]);
            _entries.Remove(entry);
        });
    }

    /// <summary>Writes every registered section; the sections of plug-ins not loaded stay as they are.</summary>
    internal static void Flush() => Flush(_entries);

    private static void Flush(IEnumerable<ITaldatiaSaveEntry> entries)
    {
        JObject sections = Read();
        foreach (ITaldatiaSaveEntry entry in entries)
        {
            sections[entry.Id] = entry.Serialize();
        }
        Directory.CreateDirectory(Path.GetDirectoryName(MainPath));
        File.WriteAllText(MainPath, sections.ToString());
    }

    private static JObject Read() => File.Exists(MainPath) ? JObject.Parse(File.ReadAllText(MainPath)) : new JObject();
}
