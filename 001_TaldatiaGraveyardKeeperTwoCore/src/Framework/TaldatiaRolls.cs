using System;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

public static class TaldatiaRolls
{
    // A seed, not a draw: the same inputs shuffle a one minute bucket the same way every frame.
    private const ulong _golden = 0x9E3779B97F4A7C15UL;

    /// <summary>
    /// Every call within one in-game minute returns a Random that yields the same sequence.
    /// </summary>
    public static Random ThisMinute(string key) => Seeded(key, (long) TaldatiaClock.Minutes);

    /// <summary>
    /// The "/day" suffix keeps a day roll from matching a minute roll that has the same key and
    /// number.
    /// </summary>
    public static Random ThisDay(string key) => Seeded(key + "/day", TaldatiaClock.Day);

    internal static Random Seeded(string key, long when)
    {
        ulong seed = Mix(StableHash(key));
        // Multiplying by the golden constant spreads consecutive minutes or days far apart before
        // mixing; the sign bit is masked off so the Random seed is never negative.
        unchecked { seed = Mix(seed + (ulong) (when * (long) _golden)); }
        return new Random((int) (seed & int.MaxValue));
    }

    // FNV-1a on chars: String.GetHashCode varies per process since .NET 5.
    private static ulong StableHash(string text)
    {
        ulong h = 14695981039346656037UL;
        foreach (char c in text) unchecked { h = (h ^ c) * 1099511628211UL; }
        return h;
    }

    // splitmix64: hashing alone puts consecutive minutes side by side in one Random.
    private static ulong Mix(ulong value)
    {
        unchecked
        {
            value += _golden;
            value = (value ^ (value >> 30)) * 0xBF58476D1CE4E5B9UL;
            value = (value ^ (value >> 27)) * 0x94D049BB133111EBUL;
            return value ^ (value >> 31);
        }
    }
}
