/*
 * Turns a look condition into a conditional-drawer rule. ConditionFor maps the condition's kind to
 * a drawer condition: the item, group and resource kinds carry Id, Value and the comparison
 * converted by TaldatiaLookRules.OperatorFor, while the worker, crafting and fallback kinds ignore
 * them. Rule wraps that condition with a single SetActiveAction on the target object.
 */
using UnityEngine;
namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
internal static class TaldatiaConditionalLooks
{
	internal static IConditionalDrawerCondition ConditionFor(TaldatiaLookCondition condition)
	{
		switch (condition.Kind)
		{
		case TaldatiaLookKind.HoldsItem:
			return new ItemCountCondition
			{
				itemId = condition.Id,
				comparison = TaldatiaLookRules.OperatorFor(condition.Comparison),
				targetCount = condition.Value
			};
		case TaldatiaLookKind.HoldsGroup:
			return new ItemGroupCountCondition
			{
				itemGroupId = condition.Id,
				comparison = TaldatiaLookRules.OperatorFor(condition.Comparison),
				targetCount = condition.Value
			};
		case TaldatiaLookKind.Resource:
			return new GameResCondition
			{
				gameResId = condition.Id,
				comparison = TaldatiaLookRules.OperatorFor(condition.Comparison),
				targetValue = condition.Value
			};
		case TaldatiaLookKind.HasWorker:
			return new WorkCondition
			{
				conditionType = WorkConditionType.HasWorker
			};
		case TaldatiaLookKind.Crafting:
			return new CraftStatusCondition
			{
				expectedStatus = ExpectedCraftStatus.InProgress
			};
		// Any kind not listed above falls back to a has-recipe work check rather than throwing.
		default:
			return new WorkCondition
			{
				conditionType = WorkConditionType.HasRecipe
			};
		}
	}

	internal static ConditionalDrawerRule Rule(TaldatiaLookCondition condition, GameObject target, bool forBase)
	{
		return new ConditionalDrawerRule
		{
			condition = ConditionFor(condition),
			actions = { new SetActiveAction
			{
				// The target starts active only when forBase is true, and
				// TaldatiaLookRules.ShowsWhenFalse decides whether the action inverts.
				target = target,
				invertLogic = TaldatiaLookRules.ShowsWhenFalse(condition, forBase),
				defaultActiveState = forBase
			} }
		};
	}
}
}
