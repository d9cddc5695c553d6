namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Adding an id to a tech's lists, which is all an unlock really is \u2014 but done
/// through <see cref="TaldatiaBalance"/> so the list is taken back out when the
/// plugin goes.
/// </summary>
/// <remarks>
/// Switched on while a save is open, it takes effect at once.
/// </remarks>
internal static class TaldatiaTechGrants
{
	/// <summary>Lets the player craft what the tech unlocks.</summary>
	internal static IDisposable Craft(string techId, string craftId)
	{
		return Grant(techId, craftId, tech => tech.craftsAfterUnlock,
			(knowledge, id) => knowledge.UnlockCraft(id));
	}

	/// <summary>Lets the player build the building the tech unlocks.</summary>
	internal static IDisposable Building(string techId, string buildingId)
	{
		return Grant(techId, buildingId, tech => tech.buildingsAfterUnlock,
			(knowledge, id) => knowledge.UnlockBuilding(id));
	}

	/// <summary>
	/// Whether the game has initialized its tech definitions.
	/// </summary>
	internal static bool TreeBuilt
	{
		get
		{
			// Read with a null target since the field is static; anything other than a boolean
			// true counts as not built.
			var value = _initialized.GetValue(null);
			return value is bool built && built;
		}
	}

	/// <summary>The flag the game sets once definitions have gone through Initialize.</summary>
	static readonly FieldInfo? _initialized = AccessTools.Field(typeof(TechDef), "isInitialized");

	static IDisposable Grant(string techId, string id,
		Func<TechDef, List<string>> rewards, Action<KnowledgeSystem, string> unlock)
	{
		var balance = TaldatiaBalance.Edit<TechDef>(techId, tech =>
		{
			// The Contains check keeps a second apply from adding the id twice.
			if (!rewards(tech).Contains(id))
				rewards(tech).Add(id);

			// Rows are refreshed after both apply and undo so what the tree shows follows the
			// list.
			TaldatiaTechRows.Refresh(tech);

		}, tech =>
		{
			rewards(tech).Remove(id);
			TaldatiaTechRows.Refresh(tech);
		}, TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger);

		// On every game start, a player who already owns the tech gets the unlock pushed into the
		// save's knowledge.
		var started = TaldatiaGameEvents.GameStarted(() =>
		{
			if (!TaldatiaPlayer.HasTech(techId))
				return;

			var knowledge = MainGame.Instance.GameSave?.knowledgeSystem;
			if (knowledge is not null)
				unlock(knowledge, id);
		});

		// With a save already open, the same unlock is pushed now instead of waiting for the next
		// start, run through TaldatiaSafe.Run with a label naming the id and tech.
		if (TaldatiaGame.IsInGame)
		{
			TaldatiaSafe.Run(() =>
			{
				if (TaldatiaPlayer.HasTech(techId))
				{
					var knowledge = MainGame.Instance.GameSave?.knowledgeSystem;
					if (knowledge is not null)
						unlock(knowledge, id);
				}
			}, TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger, $"TaldatiaTechGrants|Granting '{id}' for '{techId}'");
		}

		// The list edit and the game-start hook go back together through the one returned
		// disposable.
		return TaldatiaUndo.All(balance, started);
	}
}
