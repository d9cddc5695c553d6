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
		// OrphanedEntries is read by reflection. If the property is absent or not this dictionary
		// type, nothing is carried over.
		if (!(AccessTools.Property(typeof(ConfigFile), "OrphanedEntries")?.GetValue(config) is Dictionary<ConfigDefinition, string> dictionary))
		{
			return;
		}
		int num = 0;
		foreach (var (configEntryBase, value, value2) in moves)
		{
			ConfigDefinition key = new ConfigDefinition(value, value2);
			// Only keys still orphaned are moved. Each is removed so the old key is dropped when
			// the file is saved.
			if (dictionary.TryGetValue(key, out var value3))
			{
				configEntryBase.SetSerializedValue(value3);
				dictionary.Remove(key);
				num++;
			}
		}
		// The file is saved only when at least one value moved, so an untouched config is not
		// rewritten.
		if (num > 0)
		{
			config.Save();
		}
	}

	/// <summary>
	/// BepInEx clamps values outside min..max into the range.
	/// </summary>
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
