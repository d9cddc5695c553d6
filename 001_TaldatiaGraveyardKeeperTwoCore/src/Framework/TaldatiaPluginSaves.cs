/*
 * Per-plugin front for save registration. Each Register or RegisterGlobal call builds per-save or
 * global data keyed by the plugin GUID, optionally suffixed with a name. The data is registered
 * with TaldatiaSaves or TaldatiaGlobalSaves, and the returned handle is added to the owner's
 * Subscriptions.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
public sealed class TaldatiaPluginSaves
{
	private readonly TaldatiaFrameworkPlugin _owner;

	internal TaldatiaPluginSaves(TaldatiaFrameworkPlugin owner)
	{
		_owner = owner;
	}

	public TaldatiaSaveData<T> Register<T>(Action<T> loaded = null) where T : class, new()
	{
		return Register<T>(null, loaded);
	}

	public TaldatiaSaveData<T> Register<T>(string name, Action<T> loaded = null) where T : class, new()
	{
		TaldatiaSaveData<T> taldatiaSaveData = new TaldatiaSaveData<T>(SectionId(name), loaded);
		_owner.Subscriptions.Add(TaldatiaSaves.Register(taldatiaSaveData));
		return taldatiaSaveData;
	}

	public TaldatiaGlobalData<T> RegisterGlobal<T>(Action<T> loaded = null) where T : class, new()
	{
		return RegisterGlobal<T>(null, loaded);
	}

	public TaldatiaGlobalData<T> RegisterGlobal<T>(string name, Action<T> loaded = null) where T : class, new()
	{
		TaldatiaGlobalData<T> taldatiaGlobalData = new TaldatiaGlobalData<T>(SectionId(name), loaded);
		_owner.Subscriptions.Add(TaldatiaGlobalSaves.Register(taldatiaGlobalData));
		return taldatiaGlobalData;
	}

	private string SectionId(string name)
	{
		// For example, GUID "a.b" with name "stats" gives "a.b.stats". A null or empty name gives
		// "a.b", so every unnamed registration of one plugin gets the same id.
		if (!string.IsNullOrEmpty(name))
		{
			return _owner.Metadata.GUID + "." + name;
		}
		return _owner.Metadata.GUID;
	}
}
}
