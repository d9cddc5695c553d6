using System.Collections;
using BepInEx.Logging;
using Sirenix.Serialization;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// What plug-ins add to or change in the game balance. Every registration is put into the loaded
/// balance at once and again after each load; its undo takes it out again and brings back the
/// definition it replaced (an edit is reverted).
/// </summary>
public static class TaldatiaBalance
{
    private static readonly List<Entry> _entries = new List<Entry>();
    private static List<Entry> _held;
    private static readonly HashSet<BalanceBaseObject> _made = new HashSet<BalanceBaseObject>();

    /// <summary>The balance the game plays with, or null before one is loaded.</summary>
    public static GameBalance Loaded => GameBalance.Me;

    /// <summary>A game expression from its text, e.g. for a custom interaction.</summary>
    public static LazyExpression Expression(string text) => TaldatiaExpression.Formula(text);

    internal static IDisposable Add(BalanceBaseObject def) => Add(def, null);

    internal static IDisposable Add(BalanceBaseObject def, Action<GameBalance> prepare) =>
        Register(new Added(def.GetType(), def.id, balance =>
        {
            prepare?.Invoke(balance);
            return def;
        }, null));

    internal static IDisposable AddCopy<T>(string templateId, string id, Action<T> edit)
        where T : BalanceBaseObject, new() =>
        AddCopy<T>(_ => templateId, id, (_, def) => edit?.Invoke(def));

    /// <summary>A copy of the template (looked up per load) under the new id, made while the condition holds.</summary>
    internal static IDisposable AddCopy<T>(Func<GameBalance, string> templateOf, string id, Action<GameBalance, T> edit,
        Func<GameBalance, bool> condition = null) where T : BalanceBaseObject =>
        Register(new Added(typeof(T), id, balance =>
        {
            string templateId = templateOf(balance);
            T template = balance.GetDataOrNull<T>(templateId) ??
                throw new InvalidOperationException("There is no " + typeof(T).Name + " " + templateId + " to copy " + id + " from.");
            T copy = SerializationUtility.DeserializeValue<T>(SerializationUtility.SerializeValue(template, DataFormat.Binary), DataFormat.Binary);
            copy.id = id;
            edit(balance, copy);
            return copy;
        }, condition));

    /// <summary>A copy of an item, with its name and description (when not empty) in the texts.</summary>
    internal static IDisposable AddItem(string templateItemId, string id, string name, string description, string iconId, Action<ItemDef> edit)
    {
        IDisposable texts = TaldatiaLocale.Add(TaldatiaStationRules.Texts((id, name), (TaldatiaStationRules.DescriptionKey(id), description)));
        IDisposable item = AddCopy<ItemDef>(templateItemId, id, def =>
        {
            if (iconId.Length > 0) def.customIconId = iconId;
            edit?.Invoke(def);
        });
        return TaldatiaUndo.All(item, texts);
    }

    internal static IDisposable Edit<T>(string id, Action<T> apply, Action<T> revert, ManualLogSource logger)
        where T : BalanceBaseObject =>
        Register(new Edited<T>(id, apply, revert, logger));

    /// <summary>The ids of what the plug-ins add, of this kind.</summary>
    internal static HashSet<string> AddedIds<T>() =>
        new HashSet<string>(_entries.OfType<Added>().Where(entry => typeof(T).IsAssignableFrom(entry.Type)).Select(entry => entry.Id));

    internal static void OnBalanceLoaded(GameBalance balance)
    {
        foreach (Entry entry in _entries.ToList()) entry.Apply(balance);
        TaldatiaModels.OnBalanceLoaded();
    }

    /// <summary>The balance keeps no quest lookups of its own here; its quest list is read afresh.</summary>
    internal static void RefreshQuestCaches(GameBalance balance) { }

    /// <summary>Until released, undone registrations stay in the balance (a reload registers them again).</summary>
    internal static void HoldRemovals() => _held ??= new List<Entry>();

    internal static void ReleaseHeldRemovals()
    {
        List<Entry> held = _held;
        _held = null;
        if (held == null || Loaded == null) return;
        Remove(held);
    }

    /// <summary>Takes the entries out of the loaded balance, last first; what is still registered under their ids is put back over them.</summary>
    private static void Remove(List<Entry> removed)
    {
        for (int i = removed.Count - 1; i >= 0; i--) removed[i].Remove(Loaded);
        foreach (Entry entry in _entries.Where(entry => removed.Any(old => old.Type == entry.Type && old.Id == entry.Id)).ToList())
            entry.Reapply(Loaded);
    }

    private static IDisposable Register(Entry entry)
    {
        _entries.Add(entry);
        if (Loaded != null) entry.Apply(Loaded);
        return new TaldatiaUndo(() =>
        {
            _entries.Remove(entry);
            if (_held != null) _held.Add(entry);
            else if (Loaded != null) Remove([entry]);
        });
    }

    /// <summary>The balance's list that holds definitions of this type (the most specific one).</summary>
    private static IList ListOf(GameBalance balance, Type type)
    {
        FieldInfo field = typeof(GameBalance).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) &&
                typeof(BalanceBaseObject).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]) &&
                f.FieldType.GetGenericArguments()[0].IsAssignableFrom(type))
            .OrderByDescending(f => Depth(f.FieldType.GetGenericArguments()[0]))
            .FirstOrDefault() ?? throw new InvalidOperationException("The balance has no list of " + type.Name + ".");
        return (IList)field.GetValue(balance);

        static int Depth(Type t) => t == null ? 0 : 1 + Depth(t.BaseType);
    }

    private abstract class Entry(Type type, string id)
    {
        public Type Type { get; } = type;
        public string Id { get; } = id;
        public abstract void Apply(GameBalance balance);
        public abstract void Remove(GameBalance balance);
        public virtual void Reapply(GameBalance balance) => Apply(balance);
    }

    private sealed class Added(Type type, string id, Func<GameBalance, BalanceBaseObject> make, Func<GameBalance, bool> condition)
        : Entry(type, id)
    {
        private BalanceBaseObject _def, _game;
        private GameBalance _gameIn;

        public override void Apply(GameBalance balance)
        {
            if (condition != null && !condition(balance)) return;
            if (!TaldatiaSafe.Run(() => _def = make(balance), "TaldatiaBalance|Adding " + Type.Name + " " + Id)) return;
            IList list = ListOf(balance, _def.GetType());
            List<BalanceBaseObject> olds = list.Cast<BalanceBaseObject>().Where(old => old?.id == Id && Type.IsInstanceOfType(old)).ToList();
            // The game's own definition it replaces (none a plug-in made) is kept to be put back; the
            // same balance loaded again no longer holds it, so the one kept then stays.
            BalanceBaseObject game = olds.FirstOrDefault(old => !_made.Contains(old));
            if (game != null || balance != _gameIn) (_game, _gameIn) = (game, balance);
            foreach (object old in olds) list.Remove(old);
            _made.Add(_def);
            list.Add(_def);
        }

        public override void Remove(GameBalance balance)
        {
            if (_def == null) return;
            IList list = ListOf(balance, _def.GetType());
            list.Remove(_def);
            if (_game != null && balance == _gameIn) list.Add(_game);
        }
    }

    private sealed class Edited<T>(string id, Action<T> apply, Action<T> revert, ManualLogSource logger) : Entry(typeof(T), id)
        where T : BalanceBaseObject
    {
        private T _edited;

        public override void Apply(GameBalance balance)
        {
            T def = balance.GetDataOrNull<T>(Id);
            if (def == null)
            {
                logger.LogWarning("TaldatiaBalance|There is no " + typeof(T).Name + " " + Id + " to edit.");
                return;
            }

            // A definition already edited (the same balance loaded again) is not edited twice.
            if (def == _edited) return;
            _edited = def;
            apply(def);
        }

        public override void Remove(GameBalance balance)
        {
            if (_edited != null) revert(_edited);
            _edited = null;
        }

        /// <summary>Reverted first, having been applied once already, so it stands applied once.</summary>
        public override void Reapply(GameBalance balance)
        {
            Remove(balance);
            Apply(balance);
        }
    }
}
