using System.Runtime.CompilerServices;
using LazyBearTechnology;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The plug-ins' texts, written into the game's table of the current language with their markup
/// parsed: at once when a table is built, and again each time the game rebuilds it. The latest
/// text under a key wins; its undo brings back the one before.
/// </summary>
internal static class TaldatiaLocale
{
    private const string _fallbackLanguage = "en";

    private static readonly List<Func<string, IReadOnlyDictionary<string, string>>> _texts = new List<Func<string, IReadOnlyDictionary<string, string>>>();
    private static readonly List<IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>>> _files = new List<IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>>>();
    private static readonly List<(List<string> Keys, Func<string, string> Fill)> _fills = new List<(List<string>, Func<string, string>)>();
    // Each table's own entries under the keys the plug-ins write, for the undo to bring back (no text: the table had none).
    private static readonly ConditionalWeakTable<LLBase, Dictionary<string, (string Text, NestedLocalesMetaInfo Nested, ReplacementKeysMetadata Replacement)>> _games = new();

    private static readonly AccessTools.FieldRef<LLBase, Dictionary<string, string>> _table = AccessTools.FieldRefAccess<LLBase, Dictionary<string, string>>("hashDictionary");
    private static readonly AccessTools.FieldRef<LLBase, Dictionary<string, NestedLocalesMetaInfo>> _nested = AccessTools.FieldRefAccess<LLBase, Dictionary<string, NestedLocalesMetaInfo>>("nestedLocales");
    private static readonly AccessTools.FieldRef<LLBase, Dictionary<string, ReplacementKeysMetadata>> _replacements = AccessTools.FieldRefAccess<LLBase, Dictionary<string, ReplacementKeysMetadata>>("replacementKeys");
    private static readonly FieldInfo _current = AccessTools.Field(typeof(LLBase), "current");

    internal static IDisposable Add(string key, string text) =>
        Add(new Dictionary<string, string> { [key] = text });

    internal static IDisposable Add(IReadOnlyDictionary<string, string> texts) => Register(_ => texts);

    /// <summary>The files' texts of the current language, and English for each key that language's file lacks.</summary>
    internal static IDisposable AddFromFiles(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> files)
    {
        _files.Add(files);
        IDisposable texts = Register(language => new[] { _fallbackLanguage, language }.Where(files.ContainsKey)
            .SelectMany(file => files[file]).GroupBy(pair => pair.Key).ToDictionary(pair => pair.Key, pair => pair.Last().Value));
        return TaldatiaUndo.All(new TaldatiaUndo(() => _files.Remove(files)), texts);
    }

    /// <summary>Writes every plug-in text into the table the game has just built.</summary>
    internal static void ApplyTo(LLBase lang)
    {
        _games.Remove(lang);
        foreach (var texts in _texts.ToList())
            foreach (var pair in texts(lang.language)) Write(lang, pair.Key, pair.Value);
    }

    internal static void WarnIfMissing(string key)
    {
        if (!LLBase.HasL(key)) TaldatiaCorePlugin.Logger.LogWarning("TaldatiaLocale|There is no text for " + key + ".");
    }

    /// <summary>A text from the plug-ins' language files; the key itself, with a warning, when none has it.</summary>
    internal static string FileText(string key)
    {
        string text = FileTextOrNull(key);
        if (text == null) TaldatiaCorePlugin.Logger.LogWarning("TaldatiaLocale|No language file has a text for " + key + ".");
        return text ?? key;
    }

    internal static string FileTextOrNull(string key)
    {
        foreach (var files in Enumerable.Reverse(_files))
            foreach (string language in new[] { LLBase.CurrentLang, _fallbackLanguage })
                if (files.TryGetValue(language, out var texts) && texts.TryGetValue(key, out string text)) return text;
        return null;
    }

    /// <summary>The texts of these keys go through <paramref name="fill"/> each time they are written.</summary>
    internal static IDisposable Fill(List<string> keys, Func<string, string> fill)
    {
        var entry = (keys, fill);
        _fills.Add(entry);
        Rewrite(keys);
        return new TaldatiaUndo(() =>
        {
            _fills.Remove(entry);
            Rewrite(keys);
        });
    }

    /// <summary>Writes the texts of these keys into the current table again.</summary>
    internal static void Rewrite(List<string> keys)
    {
        if (!(_current.GetValue(null) is LLBase lang)) return;
        foreach (var texts in _texts.ToList())
            foreach (var pair in texts(lang.language).Where(pair => keys.Contains(pair.Key))) Write(lang, pair.Key, pair.Value);
    }

    private static IDisposable Register(Func<string, IReadOnlyDictionary<string, string>> texts)
    {
        _texts.Add(texts);
        var lang = _current.GetValue(null) as LLBase;
        if (lang != null)
            foreach (var pair in texts(lang.language)) Write(lang, pair.Key, pair.Value);
        return new TaldatiaUndo(() =>
        {
            _texts.Remove(texts);
            if (!(_current.GetValue(null) is LLBase now)) return;
            List<string> keys = texts(now.language).Keys.ToList();
            foreach (string key in keys)
            {
                _table(now).Remove(key);
                _nested(now).Remove(key);
                _replacements(now).Remove(key);
                if (_games.TryGetValue(now, out var games) && games.TryGetValue(key, out var game) && game.Text != null)
                {
                    _table(now)[key] = game.Text;
                    _nested(now)[key] = game.Nested;
                    if (game.Replacement != null) _replacements(now)[key] = game.Replacement;
                }
            }
            Rewrite(keys);
        });
    }

    private static void Write(LLBase lang, string key, string text)
    {
        foreach (var fill in _fills.Where(fill => fill.Keys.Contains(key))) text = fill.Fill(text);
        var games = _games.GetOrCreateValue(lang);
        if (!games.ContainsKey(key))
            games[key] = (_table(lang).GetValueOrDefault(key), _nested(lang).GetValueOrDefault(key), _replacements(lang).GetValueOrDefault(key));
        _table(lang)[key] = TaldatiaLocaleMarkup.Parse(lang, key, text ?? "", out NestedLocalesMetaInfo nested, out ReplacementKeysMetadata replacement);
        _nested(lang)[key] = nested;
        if (replacement != null) _replacements(lang)[key] = replacement;
    }
}
