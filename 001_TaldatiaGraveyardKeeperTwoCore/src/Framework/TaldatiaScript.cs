namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

// A dialogue's lines and the steps that play it. Lines are kept by key in `Texts`, either numbered under
// the script's prefix or given a name of their own.
internal sealed class TaldatiaScript
{
    // A key name starts with a lowercase letter and holds only lowercase letters, digits and underscores.
    private static readonly Regex _keyName = new(@"^[a-z][a-z0-9_]*$");

    /// <summary>
    /// Counter is a class, so Nested scripts share one count rather than each keeping its own.
    /// </summary>
    private readonly Counter _counter;

    internal List<Action<TaldatiaConversation>> Steps { get; } = [];

    internal TaldatiaScript(string prefix, Dictionary<string, string> texts)
    {
        _counter = new Counter(prefix);
        Texts = texts;
    }

    private TaldatiaScript(Counter counter, Dictionary<string, string> texts)
    {
        _counter = counter;
        Texts = texts;
    }

    internal Dictionary<string, string> Texts { get; }

    /// <summary>A line under the next number.</summary>
    internal TaldatiaLineKey Line(string text) => new(Named($"{_counter.Prefix}_{++_counter.Count}", text), _counter.Count);

    /// <summary>
    /// Puts a name on a <see cref="Line"/>: its text moves to a key made from the name, and when it was the last
    /// numbered line, the counter steps back.
    /// </summary>
    internal void Rename(TaldatiaLineKey line, string name)
    {
        // A text that was already a game key was never stored under a key of this script, so there
        // is nothing to move.
        if (TaldatiaGameTexts.IsKey(line.Value))
        {
            return;
        }

        // The name is checked and the new key is made before the old one is removed, so a bad or
        // taken name throws with Texts unchanged.
        var key = KeyFor(name);
        var text = Texts[line.Value];
        _ = Named(key, text);
        _ = Texts.Remove(line.Value);
        // Only the newest numbered line gives its number back. After lines 1 to 3, renaming line 3
        // makes the next Line prefix_3 again, while renaming line 2 leaves a gap.
        if (line.Number != 0 && line.Number == _counter.Count)
        {
            _counter.Count--;
        }
        line.Value = key;
    }

    internal string Named(string key, string text)
    {
        if (TaldatiaGameTexts.IsKey(text)) { return text; }
        if (Texts.ContainsKey(key)) { throw new InvalidOperationException($"The key '{key}' is made twice. Give each talk and quest its own id."); }
        Texts[key] = text;
        return key;
    }

    // A script that shares this one's counter and texts, so its lines go on with the same numbering.
    internal TaldatiaScript Nested() => new(_counter, Texts);

    // A line under its name rather than a number.
    internal TaldatiaLineKey NamedLine(string name, string text) => new(Named(KeyFor(name), text), 0);

    // A line of the writers', under its own name.
    internal TaldatiaLineKey FileLine(string name) => new(FileNamed(KeyFor(name)), 0);
    internal string FileNamed(string key) => Named(key, TaldatiaLocale.FileText(key));

    private string KeyFor(string name)
    {
        if (!_keyName.IsMatch(name)) { throw new ArgumentException($"The key name '{name}' can only hold lowercase letters, digits and underscores, and starts with a letter."); }
        return $"{_counter.Prefix}_{name}";
    }

    /// <summary>
    /// Shares the texts but counts afresh under the new prefix, and the duplicate check still
    /// covers both.
    /// </summary>
    internal TaldatiaScript Child(string prefix) => new(prefix, Texts);

    /// <summary>
    /// Steps before index skip are not run, and a skip past the end runs nothing.
    /// </summary>
    internal void Replay(TaldatiaConversation conversation, int skip = 0)
    {
        foreach (var step in Steps.Skip(skip))
        {
            step(conversation);
        }
    }

    private sealed class Counter
    {
        public Counter(string prefix) => Prefix = prefix;

        public string Prefix { get; }
        public int Count { get; set; }
    }
}

/// <summary>The key of a line put on a script, with its number (0 for a named line). See <see cref="TaldatiaScript.Rename"/>.</summary>
internal sealed class TaldatiaLineKey
{
    internal TaldatiaLineKey(string value, int number)
    {
        Value = value;
        Number = number;
    }

    internal string Value { get; set; }
    internal int Number { get; }
}
