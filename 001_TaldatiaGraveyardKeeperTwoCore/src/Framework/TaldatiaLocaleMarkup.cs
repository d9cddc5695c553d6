/*
 * Converts plugin text into the game's locale form. It first rewrites the icon shorthand and a few
 * punctuation characters. It then calls two non-public LLBase methods, through delegates bound by
 * reflection, to parse nested key references and replacement markup. If either method can't be
 * bound, Parse returns the rewritten text with empty nested info and no replacement metadata. In
 * that case it logs the error only once.
 */
using System.Reflection;  // MethodInfo
using HarmonyLib;                   // AccessTools
using LazyBearTechnology;           // NestedLocalesMetaInfo, ReplacementKeysMetadata, LLBase

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal static class TaldatiaLocaleMarkup
    {
        /// <summary>
        /// The ref string mirrors the bound method's signature, so the game's parser can rewrite
        /// the text in place.
        /// </summary>
        private delegate NestedLocalesMetaInfo NestedParser(LLBase lang, ref string text);

        private delegate ReplacementKeysMetadata ReplacementParser(LLBase lang, string key, ref string text);

        private static readonly NestedParser? _parseNested = TaldatiaReflection.TryDelegate<NestedParser>(
            () => AccessTools.Method(typeof(LLBase), "GetNestedLocalesMetaInfo")!,
            "LLBase.GetNestedLocalesMetaInfo"
        );

        private static readonly ReplacementParser? _parseReplacement = TaldatiaReflection.TryDelegate<ReplacementParser>(
            () => AccessTools.Method(typeof(LLBase), "FormReplacementMetadataFor")!,
            "LLBase.FormReplacementMetadataFor"
        );

        /// <summary>
        /// Set on the first failed Parse, so the missing-parser error is logged once per session
        /// and not on every text.
        /// </summary>
        private static bool _warned;

        internal static string Parse(LLBase lang, string key, string text, out NestedLocalesMetaInfo nested, out ReplacementKeysMetadata? replacement)
        {
            // (*name*) becomes a sprite tag, matching TaldatiaMarkup.Icon. These replacements run
            // even when the game's parsers are missing.
            text = text.Replace("(*", "<sprite name=\"").Replace("*)", "\">").Replace('“', '"').Replace('„', '"').Replace('・', '⊙');

            // Both parsers must be bound. If only one were called, half the markup would be parsed
            // and the other half left as written.
            if (_parseNested == null || _parseReplacement == null)
            {
                if (!_warned)
                {
                    _warned = true;

                    TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogError("TaldatiaLocaleMarkup|The game's text parsers were not found, so #(key) and @(GameKeyInteraction) markup in plugin text shows as written.");
                }

                nested = new NestedLocalesMetaInfo();

                replacement = null;

                return text;
            }

            // Both calls take text by ref, so the replacement parser works on the text as the
            // nested parser left it.
            nested = _parseNested(lang, ref text);

            replacement = _parseReplacement(lang, key, ref text);

            return text;
        }
    }
}
