using System;
using BepInEx.Configuration;
namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
public sealed class TaldatiaPluginSettings
{
	private readonly TaldatiaFrameworkPlugin _owner;

	internal TaldatiaPluginSettings(TaldatiaFrameworkPlugin owner)
	{
		_owner = owner;
	}

	public IDisposable Toggle(ConfigEntry<bool> entry, Action apply, Action revert = null)
	{
		return Toggle(entry, (bool on) => on, apply, revert);
	}

	public IDisposable Toggle<T>(ConfigEntry<T> entry, Func<T, bool> isOn, Action apply, Action revert = null)
	{
		return _owner.Subscriptions.Add(TaldatiaSettings.Toggle(entry, Working(entry, isOn), apply, revert, _owner.PluginLogger));
	}

	public IDisposable While(ConfigEntry<bool> entry, Func<IDisposable> subscribe)
	{
		return While(entry, (bool on) => on, subscribe);
	}

	public IDisposable While<T>(ConfigEntry<T> entry, Func<T, bool> isOn, Func<IDisposable> subscribe)
	{
		return _owner.Subscriptions.Add(TaldatiaSettings.While(entry, Working(entry, isOn), subscribe, _owner.PluginLogger));
	}

	public IDisposable Changed<T>(ConfigEntry<T> entry, Action<T> handler)
	{
		return _owner.Subscriptions.Add(TaldatiaSettings.Changed(entry, handler, _owner.PluginLogger));
	}

	/// <summary>
	/// True only when the setting is on and no feature with the entry's key, not its section, is
	/// marked broken.
	/// </summary>
	public bool IsEnabled(ConfigEntry<bool> entry)
	{
		if (entry.Value)
		{
			return !_owner.IsFeatureBroken(entry.Definition.Key);
		}
		return false;
	}

	/// <summary>
	/// Wraps isOn so a feature marked broken reads as off whatever its value. The broken check runs
	/// first, so isOn is not called then.
	/// </summary>
	private Func<T, bool> Working<T>(ConfigEntry<T> entry, Func<T, bool> isOn)
	{
		return (T value) => !_owner.IsFeatureBroken(entry.Definition.Key) && isOn(value);
	}
}
/// <summary>
/// Fields left null keep BepInEx's defaults. BindHidden sets only Browsable to false.
/// </summary>
public sealed class TaldatiaSettingTags
{
	public string DispName;

	public int? Order;

	public bool? ReadOnly;

	public bool? IsAdvanced;

	public bool? Browsable;

	public bool? HideDefaultButton;

	public Func<object, string> ObjToStr;

	public Func<string, object> StrToObj;
}
}
