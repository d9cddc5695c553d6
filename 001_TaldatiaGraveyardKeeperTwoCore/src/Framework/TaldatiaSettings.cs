/*
 * Per-plugin settings helpers that forward to the internal TaldatiaSettings. Each handle they
 * return is also kept in the owner's Subscriptions. Toggle and While pass isOn through Working, so
 * a feature the owner reports broken for the entry's key counts as off. TaldatiaSettingTags is the
 * tag object that BindHidden attaches to a config description.
 */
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
		// For the bool overload, the entry's own value is its on state.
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

	public bool IsEnabled(ConfigEntry<bool> entry)
	{
		// This is a one-off check, and it does not follow later changes to the value.
		if (entry.Value)
		{
			return !_owner.IsFeatureBroken(entry.Definition.Key);
		}
		return false;
	}

	private Func<T, bool> Working<T>(ConfigEntry<T> entry, Func<T, bool> isOn)
	{
		// The broken check runs only when isOn is evaluated, which Edges does on setting changes,
		// so a feature marked broken later takes effect at the next change.
		return (T value) => !_owner.IsFeatureBroken(entry.Definition.Key) && isOn(value);
	}
}
/// <summary>
/// Option fields carried as a ConfigDescription tag; BindHidden sets only Browsable, to false.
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
namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    using BepInEx.Logging;

    /// <summary>
    /// Ties work to a setting's edges: Toggle applies on the on edge and reverts on the off edge,
    /// While subscribes on each on edge and disposes on each off edge, Changed passes each new
    /// value. Disposing one unhooks it and undoes what is still applied.
    /// </summary>
    internal static class TaldatiaSettings
    {
        internal static IDisposable Toggle<T>(ConfigEntry<T> entry, Func<T, bool> isOn, Action apply, Action revert, ManualLogSource logger)
        {
            string what = $"TaldatiaSettings|{entry.Definition}";
            // Each edge runs apply on the on edge or revert on the off edge through
            // TaldatiaSafe.Run, labelled with the entry definition.
            return Edges(entry, isOn, on => TaldatiaSafe.Run(on ? apply : revert, logger, what), logger);
        }

        internal static IDisposable While<T>(ConfigEntry<T> entry, Func<T, bool> isOn, Func<IDisposable> subscribe, ManualLogSource logger)
        {
            string what = $"TaldatiaSettings|{entry.Definition}";
            // Holds the subscription from the latest on edge, and is shared by the on and off
            // branches.
            IDisposable current = null;
            return Edges(entry, isOn, on =>
            {
                if (on)
                {
                    TaldatiaSafe.Run(() => current = subscribe(), logger, what);
                }
                else
                {
                    // Clears current before disposing, so a later off edge cannot dispose the same
                    // handle again.
                    IDisposable held = current;
                    current = null;
                    TaldatiaSafe.Run(() => held?.Dispose(), logger, what);
                }
            }, logger);
        }

        internal static IDisposable Changed<T>(ConfigEntry<T> entry, Action<T> handler, ManualLogSource logger)
        {
            // The handler reads entry.Value when the event fires, and it is not called with the
            // current value at hook time.
            EventHandler changed = (_, _) =>
                TaldatiaSafe.Run(() => handler(entry.Value), logger, $"TaldatiaSettings|{entry.Definition}");
            entry.SettingChanged += changed;
            return new TaldatiaUndo(() => entry.SettingChanged -= changed);
        }

        /// <summary>Calls edge(true) now if on, then on every change of isOn, and edge(false) on dispose if on.</summary>
        private static IDisposable Edges<T>(ConfigEntry<T> entry, Func<T, bool> isOn, Action<bool> edge, ManualLogSource logger)
        {
            // Every evaluation of isOn goes through TaldatiaSafe.Check.
            bool IsOn() => TaldatiaSafe.Check(() => isOn(entry.Value), logger, $"TaldatiaSettings|{entry.Definition}");

            bool on = IsOn();
            if (on)
            {
                // The initial edge(true) runs before the event is hooked.
                edge(true);
            }

            EventHandler changed = (_, _) =>
            {
                bool now = IsOn();
                // Only transitions fire. For a Toggle<int> with isOn v > 0, a change from 3 to 5
                // fires nothing, and a change from 5 to 0 fires edge(false).
                if (now != on)
                {
                    on = now;
                    edge(now);
                }
            };
            entry.SettingChanged += changed;
            return new TaldatiaUndo(() =>
            {
                entry.SettingChanged -= changed;
                if (on)
                {
                    // on is cleared before edge(false), so a second dispose does not run it again.
                    on = false;
                    edge(false);
                }
            });
        }
    }
}
