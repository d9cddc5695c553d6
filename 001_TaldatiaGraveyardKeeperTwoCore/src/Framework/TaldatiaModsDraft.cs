/*
 * Holds one config file's unsaved edits, keyed by entry, and turns values into text and back. Get
 * shows a pending value over the live one, Set records an edit only while it differs from the live
 * value, and Save writes every pending value to its entry before saving the file once. Entries
 * from another file bypass the draft and change at once. TaldatiaModsValues does the conversions
 * through a converter the caller passes, or through BepInEx's TomlTypeConverter, and compares
 * against defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// The edits sitting in a panel, behind Save and Discard. Unsaved edits live here and reach
    /// the file in one Save.
    /// </summary>
    internal sealed class TaldatiaModsDraft
    {
        public TaldatiaModsDraft(ConfigFile config)
        {
            _config = config;
        }

        public bool IsDirty => _pending.Count > 0;

        public bool Changes(ConfigEntryBase entry) => _pending.ContainsKey(entry);

        public object Get(ConfigEntryBase entry)
        {
            return _pending.TryGetValue(entry, out var value) ? value : entry.BoxedValue;
        }

        public void Set(ConfigEntryBase entry, object value)
        {
            // An entry this draft does not own, or any entry when there is no file, is written
            // live here, so Discard can not undo it.
            if (!Owns(entry))
            {
                entry.BoxedValue = value;
                return;
            }

            // Clamping comes before the comparison. With a range of 0 to 10 and a live value of
            // 10, setting 15 clamps to 10, equals the live value, and clears the edit.
            value = entry.Description?.AcceptableValues?.Clamp(value) ?? value;
            // Going back to the live value drops the edit, so IsDirty turns false once every
            // change is undone.
            if (Equals(value, entry.BoxedValue))
            {
                _pending.Remove(entry);
                return;
            }

            _pending[entry] = value;
        }

        public string GetText(ConfigEntryBase entry, Func<object, string> toText = null)
        {
            return TaldatiaModsValues.TextOf(entry, Get(entry), toText);
        }

        public void SetText(ConfigEntryBase entry, string text,
            Func<string, object> fromText = null, ManualLogSource logger = null)
        {
            if (TaldatiaModsValues.TryRead(entry, text, fromText, logger, out var value))
            {
                Set(entry, value);
            }
        }

        public bool IsDefault(ConfigEntryBase entry)
        {
            return TaldatiaModsValues.IsDefault(entry, Get(entry));
        }

        public void Save()
        {
            if (_config == null) return;

            // Turned off so each entry written below does not save the file on its own; one Save
            // follows the loop.
            var saveOnSet = _config.SaveOnConfigSet;
            _config.SaveOnConfigSet = false;
            try
            {
                // A copy is walked, so a handler that changes the draft while values are written
                // can not break the loop.
                foreach (var edit in new List<System.Collections.Generic.KeyValuePair<ConfigEntryBase, object>>(_pending))
                {
                    edit.Key.BoxedValue = edit.Value;
                }
            }
            finally
            {
                // Restored even when a setter throws, so the file keeps its own saving behaviour.
                _config.SaveOnConfigSet = saveOnSet;
            }

            _config.Save();
            // Cleared only after a successful save; if Save throws, the edits stay pending.
            _pending.Clear();
        }

        public void Discard()
        {
            _pending.Clear();
        }

        private bool Owns(ConfigEntryBase entry)
        {
            return _config != null && entry.ConfigFile == _config;
        }

        private readonly ConfigFile _config;
        private readonly Dictionary<ConfigEntryBase, object> _pending = new();
    }

    /// <summary>How a config entry's value becomes text and comes back, for raw editing and comparison.</summary>
    internal static class TaldatiaModsValues
    {
        internal static bool IsDefault(ConfigEntryBase entry, object value)
        {
            if (Equals(value, entry.DefaultValue)) return true;

            // Some values have more than one valid spelling, so equality by value is not enough.
            try
            {
                // Both sides go through the same converter, so two spellings that write the same
                // text count as the default; a value the converter can not write counts as not
                // default.
                return TomlTypeConverter.ConvertToString(value, entry.SettingType)
                    == TomlTypeConverter.ConvertToString(entry.DefaultValue, entry.SettingType);
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static string TextOf(ConfigEntryBase entry, object value, Func<object, string> toText)
        {
            try
            {
                return toText != null ? toText(value) : TomlTypeConverter.ConvertToString(value, entry.SettingType);
            }
            catch (Exception)
            {
                // Plain text when the converter can not write the value.
                return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            }
        }

        internal static bool TryRead(ConfigEntryBase entry, string text, Func<string, object> fromText,
            ManualLogSource logger, out object value)
        {
            object read;
            try
            {
                read = fromText != null ? fromText(text) : TomlTypeConverter.ConvertToValue(text, entry.SettingType);
            }
            catch (Exception e)
            {
                // Only a custom converter's failure is reported.
                if (fromText != null)
                    logger?.LogWarning($"{entry.Definition}|StrToObj could not read \"{text}\". {e.Message}");

                value = null;
                return false;
            }

            // A null result counts as a failed read, so SetText leaves the draft unchanged.
            if (read == null) logger?.LogWarning($"{entry.Definition}|StrToObj gave nothing for \"{text}\".");

            value = read;
            return read != null;
        }
    }
}
