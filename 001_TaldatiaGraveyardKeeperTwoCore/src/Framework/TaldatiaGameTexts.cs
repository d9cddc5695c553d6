/*
 * Gathers the game's text keys once in the static constructor, then maps a key spoken by a known
 * speaker to a voice clip id when that clip exists. Each clip id is registered in the locale on
 * its first use and points back at the key's text, so it shows the same words. Unknown keys,
 * unknown speakers and missing clips all give back the key unchanged.
 */
using System.Collections.Generic;  // HashSet
using System.Linq;                 // Linq: Select
using System.Reflection;           // FieldInfo, BindingFlags

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Keys are the values of the public static fields of TaldatiaGameIds.Texts. GetRawConstantValue
    /// throws if any of them is not a const.
    /// </summary>
    internal static class TaldatiaGameTexts
    {
        private static readonly HashSet<string> _keys;

        private static readonly HashSet<string> _voiced;

        internal static bool IsKey(string text)
        {
            return _keys.Contains(text);
        }

        internal static string Voiced(string speakerId, string key)
        {
            if (!IsKey(key) || !TaldatiaGameVoices.Speakers.TryGetValue(speakerId, out string prefix))
            {
                return key;
            }

            string clip = prefix + "_" + key;

            if (!TaldatiaGameVoices.Clips.Contains(clip))
            {
                return key;
            }

            // Add returns false for a clip already seen, so each clip is registered once; e.g.
            // prefix "p" and key "k" give clip "p_k", mapped to "#(k)" on the first call and only
            // returned on later calls.
            if (_voiced.Add(clip))
            {
                TaldatiaLocale.Add(clip, "#(" + key + ")");
            }

            return clip;
        }

        static TaldatiaGameTexts()
        {
            var keys = new HashSet<string>();

            foreach (string key in typeof(TaldatiaGameIds.Texts).GetFields(BindingFlags.Public | BindingFlags.Static).Select(field => (string)field.GetRawConstantValue()))
            {
                keys.Add(key);
            }

            _keys = keys;

            _voiced = new HashSet<string>();
        }
    }
}
