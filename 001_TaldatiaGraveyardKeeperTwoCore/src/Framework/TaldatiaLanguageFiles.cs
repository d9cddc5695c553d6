using System.IO;
using BepInEx.Logging;
using Newtonsoft.Json;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// A plug-in's texts on disk: lang/&lt;language&gt;.json in the plug-in's folder, each one JSON
/// object of key → text (e.g. lang/en.json).
/// </summary>
internal static class TaldatiaLanguageFiles
{
    private const string _folder = "lang";

    internal static bool Exists(string pluginFolder) =>
        Directory.Exists(Path.Combine(pluginFolder, _folder)) && Directory.GetFiles(Path.Combine(pluginFolder, _folder), "*.json").Length > 0;

    /// <summary>The texts by language; a file that cannot be read is logged and left out.</summary>
    internal static IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> Read(string pluginFolder, ManualLogSource logger)
    {
        var texts = new Dictionary<string, IReadOnlyDictionary<string, string>>();
        foreach (string file in Directory.GetFiles(Path.Combine(pluginFolder, _folder), "*.json"))
        {
            try
            {
                texts[Path.GetFileNameWithoutExtension(file)] = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file));
            }
            catch (Exception ex) when (ex is JsonException || ex is IOException)
            {
                logger.LogError("TaldatiaLanguageFiles|" + file + " could not be read, so its texts are missing: " + ex.Message);
            }
        }

        return texts;
    }
}
