using System;
using Newtonsoft.Json.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// A data object kept in a save file, read from its own section on load and
/// handed to the loaded handler.
/// </summary>
public abstract class TaldatiaData<T> : ITaldatiaSaveEntry where T : class, new()
{
    private readonly Action<T>? _loaded;

    internal TaldatiaData(string id, Action<T>? loaded)
    {
        Id = id;
        _loaded = loaded;
    }

    /// <summary>
    /// Starts as a fresh instance, so it is usable before any load.
    /// </summary>
    public T Current { get; private set; } = new();

    internal string Id { get; }

    string ITaldatiaSaveEntry.Id => Id;

    void ITaldatiaSaveEntry.Load(JToken? section)
    {
        // A missing section, or a JSON null, gives a fresh default, so Current is never left null.
        Current = section?.ToObject<T>(TaldatiaSaves.Serializer) ?? new T();
        // The handler runs only after Current is replaced, so it receives the loaded value.
        TaldatiaSafe.Run(() => _loaded?.Invoke(Current), GetType().Name + "|The loaded handler of " + Id);
    }

    JToken ITaldatiaSaveEntry.Serialize()
    {
        return JToken.FromObject(Current, TaldatiaSaves.Serializer);
    }

    void ITaldatiaSaveEntry.Reset()
    {
        // Reset does not call the loaded handler.
        Current = new T();
    }
}

/// <summary>Data kept with the loaded save.</summary>
public sealed class TaldatiaSaveData<T> : TaldatiaData<T> where T : class, new()
{
    internal TaldatiaSaveData(string id, Action<T>? loaded) : base(id, loaded)
    {
    }

    public string FilePath => TaldatiaSaves.CurrentPath;
}

/// <summary>Data kept for the playthrough as a whole.</summary>
public sealed class TaldatiaGlobalData<T> : TaldatiaData<T> where T : class, new()
{
    internal TaldatiaGlobalData(string id, Action<T>? loaded) : base(id, loaded)
    {
    }

    public string FilePath => TaldatiaGlobalSaves.MainPath;

    public void Save()
    {
        TaldatiaGlobalSaves.Flush();
    }
}
