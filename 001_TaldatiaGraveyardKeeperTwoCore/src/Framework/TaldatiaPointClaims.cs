using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The simulator's set points that are taken, one holder per point.
///
/// A set point is one stand one NPC works at. Two NPCs walking at the same point stand on top of
/// each other, so a point is one stand, whoever holds it, and the claim is per point not per schedule.
///
/// The holder is compared by the object itself and not by what it claims to be, so a holder that
/// stops existing never hands its point to a fresh object that reports the same identity.
///
/// A point taken in the game can be respected as well, see <see cref="Claim"/>.
///
/// The point itself is passed in already keyed, so how to key one stays with whoever decides it.
///
/// The occupy and release actions are told which point is taken, so the game side can follow.
/// </summary>
internal sealed class TaldatiaPointClaims<TOwner> where TOwner : class
{
    // The holder per point, and the point per holder, kept the same way round, adding or taking one goes through Claim or Release.
    private readonly Dictionary<string, TOwner> _holders = new();
    /// <summary>
    /// Keyed by reference, so an owner overriding Equals can't match another object's point.
    /// </summary>
    private readonly Dictionary<TOwner, string> _spots = new(new SameObject());

    private readonly Action<string, TOwner> _occupy;
    private readonly Action<string> _release;

    internal TaldatiaPointClaims(Action<string, TOwner> occupy, Action<string> release)
    {
        _occupy = occupy;
        _release = release;
    }

    /// <summary>How many points are held.</summary>
    internal int Count => _holders.Count;

    /// <summary>The holder of every point held.</summary>
    internal IEnumerable<KeyValuePair<string, TOwner>> Held => _holders;

    /// <summary>The point an object holds, or none.</summary>
    internal string PointOf(TOwner owner) => _spots.TryGetValue(owner, out var point) ? point : null;

    /// <summary>The object holding a point, or none.</summary>
    internal TOwner HolderOf(string point) => _holders.TryGetValue(point, out var owner) ? owner : null;

    /// <summary>
    /// Takes a point for an object, true when it's held, or already is by the same object.
    /// <paramref name="takenInGame"/> stops the point when the game already has someone on it.
    /// </summary>
    internal bool Claim(string point, TOwner owner, bool takenInGame = false)
    {
        var holder = HolderOf(point);
        // A point already held is only true for its own holder, whatever the game says about it.
        if (holder != null) { return holder == owner; }
        if (takenInGame) { return false; }

        // An owner holds one point at most, so its previous point is released before this one is
        // taken.
        Release(owner);

        _holders[point] = owner;
        _spots[owner] = point;
        // The maps are updated before the occupy action, so the action sees the new holder.
        _occupy(point, owner);
        return true;
    }

    /// <summary>Puts an object's point back, and does nothing when it holds none.</summary>
    internal void Release(TOwner owner)
    {
        if (!_spots.TryGetValue(owner, out var point)) { return; }

        _spots.Remove(owner);
        _holders.Remove(point);
        _release(point);
    }

    /// <summary>Puts every point back, on leaving the game.</summary>
    internal void ReleaseAll()
    {
        // Copied to a list first, since Release removes from the dictionary being gone through.
        foreach (var owner in _spots.Keys.ToList()) { Release(owner); }
    }

    /// <summary>
    /// Why a point can't be taken for an object, null when it can.
    /// </summary>
    internal string WhyBlocked(string point, TOwner owner, bool exists, bool enabled, bool takenInGame, string standingThere)
    {
        if (!exists) { return "no such point"; }
        if (!enabled) { return "disabled"; }

        var holder = HolderOf(point);
        // A point held by the same owner is not blocked, since taking it again is allowed.
        if (holder != null && holder != owner) { return "claimed by another schedule"; }
        // The game's own claim only counts when no one here holds the point, matching Claim.
        if (takenInGame && holder == null) { return "claimed in the simulator"; }
        if (standingThere != null) { return "occupied by " + standingThere; }
        return null;
    }

    /// <summary>
    /// Compares holders by reference and not with the owners' own equality.
    /// </summary>
    private sealed class SameObject : IEqualityComparer<TOwner>
    {
        /// <summary>
        /// Reference equality, as TOwner is a class and the operator isn't overloaded on a generic.
        /// </summary>
        public bool Equals(TOwner first, TOwner second) => first == second;
        public int GetHashCode(TOwner owner) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(owner);
    }
}
