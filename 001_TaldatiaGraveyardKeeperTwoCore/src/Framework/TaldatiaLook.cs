namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// A rule about a station's look, built by the static
/// <see cref="TaldatiaLook"/> factory and chained from there.
/// </summary>
public sealed class TaldatiaLookCondition
{
	internal TaldatiaLookCondition(TaldatiaLookKind kind, string id, TaldatiaComparison comparison, int value, bool inverted)
	{
		Kind = kind;
		Id = id;
		Comparison = comparison;
		Value = value;
		IsInverted = inverted;
	}

	/// <summary>
	/// Turns the whole rule about: inverting one reads as the opposite.
	/// </summary>
	public TaldatiaLookCondition Not()
	{
		// Returns a new condition and leaves this one as it was, so Not().Not() reads as the
		// original rule.
		return new TaldatiaLookCondition(Kind, Id, Comparison, Value, !IsInverted);
	}

	internal TaldatiaLookKind Kind { get; }
	internal string Id { get; }
	internal TaldatiaComparison Comparison { get; }
	internal int Value { get; }
	internal bool IsInverted { get; }
}

/// <summary>
/// The conditions an overlay's rules can be built from \u2014 what the station
/// holds, what its machine is doing, what its resource stands at.
/// </summary>
public static class TaldatiaLook
{
	/// <summary>The station holds the item \u2014 that many of it, at least.</summary>
	public static TaldatiaLookCondition HoldsItem(string itemId, int atLeast = 1)
	{
		// Ids and counts are checked as the condition is built, so a bad one throws inside the
		// author's own setup.
		TaldatiaLookRules.CheckId(itemId, "item id");
		TaldatiaLookRules.CheckAtLeast(atLeast);

		// HoldsItem and HoldsGroup are the same shape: a greater-or-equal test against atLeast,
		// e.g. atLeast 3 holds at 3 or more.
		return new TaldatiaLookCondition(TaldatiaLookKind.HoldsItem, itemId, TaldatiaComparison.GreaterOrEqual, atLeast, false);
	}

	/// <summary>The station holds an item of that group \u2014 that many of it, at least.</summary>
	public static TaldatiaLookCondition HoldsGroup(string groupId, int atLeast = 1)
	{
		TaldatiaLookRules.CheckId(groupId, "group id");
		TaldatiaLookRules.CheckAtLeast(atLeast);

		return new TaldatiaLookCondition(TaldatiaLookKind.HoldsGroup, groupId, TaldatiaComparison.GreaterOrEqual, atLeast,
			false);
	}

	/// <summary>Compares the station's resource with the value.</summary>
	public static TaldatiaLookCondition Resource(string resourceId, TaldatiaComparison comparison, int value)
	{
		TaldatiaLookRules.CheckId(resourceId, "resource id");

		// The value gets no range check here; any comparison with any int is accepted.
		return new TaldatiaLookCondition(TaldatiaLookKind.Resource, resourceId, comparison, value, false);
	}

	/// <summary>The machine is running.</summary>
	public static TaldatiaLookCondition IsWorking()
	{
		// These state tests carry no id; their comparison and value aren't chosen by the author,
		// so only Kind tells them apart.
		return new TaldatiaLookCondition(TaldatiaLookKind.Working, "", TaldatiaComparison.Equal, 0, false);
	}

	/// <summary>The machine is crafting.</summary>
	public static TaldatiaLookCondition IsCrafting()
	{
		return new TaldatiaLookCondition(TaldatiaLookKind.Crafting, "", TaldatiaComparison.Equal, 0, false);
	}

	/// <summary>A worker is at the station.</summary>
	public static TaldatiaLookCondition HasWorker()
	{
		return new TaldatiaLookCondition(TaldatiaLookKind.HasWorker, "", TaldatiaComparison.Equal, 0, false);
	}
}
