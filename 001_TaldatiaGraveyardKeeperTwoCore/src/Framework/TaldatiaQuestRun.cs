using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// The serialized variant of a <see cref="TaldatiaQuestRun"/>. NPC IDs are plain strings,
    /// and item values are in the game's "id:var1:var2" form.
    /// </summary>
    internal sealed class TaldatiaQuestRunData
    {
        public int Day { get; set; }

        public Dictionary<string, string> Npcs { get; set; } = new Dictionary<string, string>();

        public Dictionary<string, string> Items { get; set; } = new Dictionary<string, string>();

        public Dictionary<string, int> Numbers { get; set; } = new Dictionary<string, int>();

        public Dictionary<string, string> Texts { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// The facts and per-run values bound to one run of a quest, read by translation and the on-screen
    /// quest text.
    /// </summary>
    /// <remarks>
    /// A fact that does not change between runs goes in a translation's #replace:. What belongs here
    /// are the values a translation picks at random: an item to trade, a name to ask for, and so on.
    /// </remarks>
    public sealed class TaldatiaQuestRun
    {
        /// <summary>
        /// Anchored at both ends, so a name like "item2" passes, while "2item", "Item" or "" fail.
        /// </summary>
        private static readonly Regex _name = new Regex(@"^[a-z][a-z0-9_]*$");

        internal TaldatiaQuestRun(TaldatiaQuestRunData data)
        {
            // The run reads and writes this data object directly, so every Set lands in it and
            // serializing it captures the run.
            Data = data;
        }

        internal TaldatiaQuestRunData Data { get; }

        /// <summary>The day the run was made on.</summary>
        public int Day => Data.Day;

        // These are written in Setup with the quest, and read back by translation and the on-screen
        // quest text, both in this assembly.

        /// <summary>Records a run value holding an NPC id.</summary>
        public TaldatiaQuestRun Npc(string name, string npcId) => Set(Data.Npcs, name, npcId);

        /// <summary>
        /// Records a run value holding an item, in the game's "id:var1:var2" form, so that a
        /// translation can show its name with its variants.
        /// </summary>
        public TaldatiaQuestRun Item(string name, string itemId) => Set(Data.Items, name, itemId);

        /// <summary>Records a run value holding a number.</summary>
        public TaldatiaQuestRun Number(string name, int value) => Set(Data.Numbers, name, value);

        /// <summary>
        /// Records a run value holding a translation key, shown through the same "#(...)" form as
        /// an NPC value.
        /// </summary>
        public TaldatiaQuestRun Text(string name, string key) => Set(Data.Texts, name, key);
        /// <summary>Returns the text value of a name set with <see cref="Text"/>.</summary>
        public string Text(string name) => Get(Data.Texts, name, "Text");

        /// <summary>Returns the NPC id of a name set with <see cref="Npc"/>.</summary>
        public string NpcId(string name) => Get(Data.Npcs, name, "NpcId");

        /// <summary>Returns the NPC id of a name set with <see cref="Npc"/>.</summary>
        public string Npc(string name) => NpcId(name);

        /// <summary>Returns the item of a name set with <see cref="Item"/>.</summary>
        public string Item(string name) => Get(Data.Items, name, "Item");

        /// <summary>Returns the number of a name set with <see cref="Number"/>.</summary>
        public int Number(string name) => Get(Data.Numbers, name, "Number");

        // Whether a translation refers to a run value by this name, and how the quest text then shows it.
        internal string Shown(string name)
        {
            if (Data.Npcs.TryGetValue(name, out string npcId))
            {
                return "#(" + npcId + ")";
            }
            // Items are checked after NPCs, but the rule in Set means a name never appears in
            // both, so this order never decides which value is shown.
            if (Data.Items.TryGetValue(name, out string itemId))
            {
                // An item with its own translation is shown as it is; otherwise only its base id is.
                return "#("
                    + (LazyBearTechnology.LLBase.HasL(itemId) || !itemId.Contains(':')
                        ? itemId
                        : itemId.Split(':')[0])
                    + ")";
            }
            if (Data.Numbers.TryGetValue(name, out int number))
            {
                // Numbers are formatted in the current culture, so the quest text shows the
                // separators the player's locale expects rather than fixed invariant digits.
                return number.ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
            if (Data.Texts.TryGetValue(name, out string textKey))
            {
                return "#(" + textKey + ")";
            }
            // Null means the name is not a run value at all, letting the caller fall through to
            // other placeholder sources instead of treating it as an error.
            return null;
        }

        private TaldatiaQuestRun Set<T>(Dictionary<string, T> values, string name, T value)
        {
            // The name is a plain identifier, which also keeps it valid as a translation placeholder like
            // ${n}, whether it holds an NPC or an item.
            if (!_name.IsMatch(name))
            {
                throw new System.ArgumentException("The run value name '" + name + "' can only hold lowercase letters, digits and underscores, and starts with a letter.");
            }

            // A name may live in only one of the four dictionaries. Counting its hits across all
            // of them and allowing one only when that hit is in the target dictionary lets a value
            // be overwritten with the same kind but refuses a second kind. For example, after
            // Npc("guest", ...), Number("guest", 3) sees occurrences 1 against an allowance of 0
            // and throws.
            int occurrences = (Data.Npcs.ContainsKey(name) ? 1 : 0)
                + (Data.Items.ContainsKey(name) ? 1 : 0)
                + (Data.Numbers.ContainsKey(name) ? 1 : 0)
                + (Data.Texts.ContainsKey(name) ? 1 : 0);
            if (occurrences > (values.ContainsKey(name) ? 1 : 0))
            {
                throw new System.ArgumentException("The run value '" + name + "' is already set as another kind of value.");
            }

            // The indexer replaces an existing value of the same kind instead of throwing, so
            // Setup can set a name again.
            values[name] = value;
            return this;
        }

        private static T Get<T>(Dictionary<string, T> values, string name, string kind)
        {
            // A missing name throws instead of returning a default, so a value forgotten in Setup
            // surfaces at once rather than showing as empty or zero text.
            if (!values.TryGetValue(name, out T value))
            {
                throw new KeyNotFoundException("The run has no " + kind.ToLowerInvariant() + " value named '" + name + "'. Set it in the quest's Setup.");
            }
            return value;
        }
    }
}
