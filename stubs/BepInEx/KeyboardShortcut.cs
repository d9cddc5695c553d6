// Stand-in for BepInEx's KeyboardShortcut: a main key with modifier keys, read through the Input stand-in.
using System;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration
{
    public struct KeyboardShortcut
    {
        private readonly KeyCode[] _modifiers;

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            MainKey = mainKey;
            _modifiers = modifiers ?? new KeyCode[0];
        }

        public static readonly KeyboardShortcut Empty = new KeyboardShortcut(KeyCode.None);

        public KeyCode MainKey { get; }
        public System.Collections.Generic.IEnumerable<KeyCode> Modifiers => _modifiers ?? new KeyCode[0];

        /// <summary>The main key went down this frame while every modifier is held.</summary>
        public bool IsDown() => MainKey != KeyCode.None && Input.GetKeyDown(MainKey) && Modifiers.All(Input.GetKey);

        public string Serialize() => string.Join(" + ", new[] { MainKey }.Concat(Modifiers).Select(k => k.ToString()));

        public static KeyboardShortcut Deserialize(string text)
        {
            // An unknown key name throws here; BepInEx catches that, logs an error and returns
            // Empty.
            KeyCode[] keys = text.Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim())).ToArray();
            return keys.Length == 0 ? Empty : new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
        }

        public override bool Equals(object obj) => obj is KeyboardShortcut other && MainKey == other.MainKey && Modifiers.SequenceEqual(other.Modifiers);

        public override int GetHashCode() => Modifiers.Aggregate((int)MainKey, (hash, key) => hash * 31 + (int)key);

        public override string ToString() => MainKey == KeyCode.None ? "Not set" : string.Join(" + ", Modifiers.Concat(new[] { MainKey }));
    }
}
