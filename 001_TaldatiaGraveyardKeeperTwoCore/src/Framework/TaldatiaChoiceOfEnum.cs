/*
 * Binds an enum value to a choice widget. The enum's public static fields supply both the values
 * and, through TaldatiaEnumNames, the labels, so an index means the same field in both arrays. The
 * widget reads and writes only an index, which BuildWidget maps to and from values.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A chooser among an enum's values, in their declared order,
/// each named through TaldatiaEnumNames.</summary>
public sealed class TaldatiaChoice<T> : TaldatiaControl where T : struct, Enum
{
    private readonly Func<T> _get;
    private readonly Action<T> _set;
    private readonly FieldInfo[] _fields;

    public TaldatiaChoice(Func<T> get, Action<T> set)
    {
        _get = get;
        _set = set;
        _fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static);
    }

    internal override TaldatiaWidget BuildWidget(Transform parent)
    {
        var values = _fields
            .Select(field => (T)field.GetValue(null))
            .ToArray();
        var names = _fields
            .Select(field => TaldatiaEnumNames.For(typeof(T), field.Name))
            .ToArray();
        // Array.IndexOf returns -1 when the current value matches no field, for example a combined
        // flags value; a picked index goes back through values before reaching the guarded setter.
        return new TaldatiaChoiceWidget(
            TaldatiaWidgets.InputRow(parent), names,
            () => Array.IndexOf(values, _get()), Guarded<int>(
                index => _set(values[index])));
    }
}
