using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The colour tags a picker offers: a set of plain colours and whatever custom ones are passed in.
/// </summary>
internal static class TaldatiaColorTags
{
    /// <summary>
    /// The plain colours every picker offers, in the <c>&#35;rrggbb</c> form a tag carries.
    /// </summary>
    public static readonly string[] Defaults = { Hex(Color.white), Hex(Color.black), Hex(Color.gray), Hex(Color.red), Hex(Color.green), Hex(Color.blue), Hex(Color.yellow), Hex(Color.cyan), Hex(Color.magenta) };

    /// <summary>
    /// Whether a tag is a colour.
    /// </summary>
    /// <param name="tag">The tag.</param>
    public static bool IsColor(string tag) => ColorUtility.TryParseHtmlString(tag, out _);

    /// <summary>
    /// The choices offered, in order: none, the current tag when it is not among the rest, then the custom colours and the defaults, each once, ignoring case.
    /// </summary>
    /// <param name="custom">The custom.</param>
    /// <param name="current">The current.</param>
    /// <param name="isColor">A predicate testing whether a tag is a colour.</param>
    public static List<string> BuildChoices(IEnumerable<string> custom, string current, Func<string, bool> isColor)
    {
        // The first choice is null, standing for no colour, which is what IndexOf falls back to.
        var choices = new List<string> { null };

        foreach (var color in custom.Concat(Defaults))
        {
            // Tags are trimmed before testing, so padded entries in a custom list still match.
            var tag = color.Trim();

            // Duplicates are dropped ignoring case, so a custom colour equal to a default appears
            // once, at the custom colour's place.
            if (isColor(tag) && !Contains(choices, tag))
            {
                choices.Add(tag);
            }
        }

        if (current != null && !Contains(choices, current))
        {
            // A current tag not among the choices goes right after none so it stays selectable,
            // even when it is not a colour.
            choices.Insert(1, current);
        }

        return choices;
    }

    /// <summary>
    /// Where a tag sits in a list of choices, ignoring case, or 0 (no colour) when it is not there.
    /// </summary>
    public static int IndexOf(List<string> choices, string tag) => Math.Max(0, choices.FindIndex(choice => string.Equals(choice, tag, StringComparison.OrdinalIgnoreCase)));

    /// <summary>
    /// A colour in the <c>&#35;rrggbb</c> form a tag carries.
    /// </summary>
    /// <param name="color">The colour.</param>
    private static string Hex(Color color) => "#" + ColorUtility.ToHtmlStringRGB(color);

    private static bool Contains(List<string> choices, string tag) => choices.Contains(tag, StringComparer.OrdinalIgnoreCase);
}
