/*
 * Helpers for BepInEx config files. CarryOver copies values that were left orphaned under old
 * section and key pairs into their new entries. The two Bind extensions add either a value range
 * or a tag object with Browsable set to false.
 */
using System;
using System.Collections.Generic;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
public static class TaldatiaConfig
{
	public static void CarryOver(ConfigFile config, params (ConfigEntryBase from, string section, string key)[] moves)
	{
		// Reads the non-public OrphanedEntries property by reflection; if it is missing or is not
		// this dictionary type, nothing moves.
		if (!(AccessTools.Property(typeof(ConfigFile), "OrphanedEntries")?.GetValue(config) is Dictionary<ConfigDefinition, string> orphaned))
		{
			return;
		}
		int moved = 0;
		foreach (var (entry, section, key) in moves)
		{
			ConfigDefinition definition = new ConfigDefinition(section, key);
			if (orphaned.TryGetValue(definition, out var serialized))
			{
				entry.SetSerializedValue(serialized);
				// After removal, a later CarryOver call finds nothing under the old key.
				orphaned.Remove(definition);
				moved++;
			}
		}
		// The file is saved only when at least one value moved, so a call whose old keys are all
		// absent leaves it untouched.
		if (moved > 0)
		{
			config.Save();
		}
	}

	public static ConfigEntry<T> BindRange<T>(this ConfigFile config, string section, string key, T defaultValue, string description, T min, T max) where T : IComparable
	{
		AcceptableValueRange<T> acceptableValues = new AcceptableValueRange<T>(min, max);
		return config.Bind(section, key, defaultValue, new ConfigDescription(description, acceptableValues));
	}

	public static ConfigEntry<T> BindHidden<T>(this ConfigFile config, string section, string key, T defaultValue, string description)
	{
		TaldatiaSettingTags tags = new TaldatiaSettingTags
		{
			Browsable = false
		};
		return config.Bind(section, key, defaultValue, new ConfigDescription(description, null, tags));
	}
}
}
