/*
 * Enumerates six row kinds: switch, slider, text, key, read-only and opaque; the file declares
 * only this enum.
 */
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ConfigDef = BepInEx.Configuration.ConfigDefinition;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal enum TaldatiaModsRowKind { Switch, Slider, Text, Key, Readonly, Opaque }
}
