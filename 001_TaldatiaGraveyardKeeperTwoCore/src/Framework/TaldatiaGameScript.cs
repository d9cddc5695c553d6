using System;
using System.Collections.Generic;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // Creates game scripts and sets their fields by name.
    internal static class TaldatiaGameScript
    {
        // Builds the script on a new child of parent, ignored by layout, sets the given
        // fields while the child is inactive and then activates it.
        internal static T Add<T>(Transform parent, params (string Field, object Value)[] fields) where T : MonoBehaviour
        {
            var child = new GameObject(typeof(T).Name, typeof(RectTransform));
            // The child stays inactive until every field is set, so its Awake and OnEnable see the
            // final values.
            child.SetActive(false);
            child.transform.SetParent(parent, false);
            // Ignoring layout keeps the helper object from taking a slot in the parent's layout
            // group.
            child.AddComponent<LayoutElement>().ignoreLayout = true;
            var script = child.AddComponent<T>();
            foreach (var (field, value) in fields)
            {
                Set(script, field, value);
            }
            child.SetActive(true);
            return script;
        }

        /// <summary>
        /// The field may be private; a missing name throws MissingFieldException instead of passing
        /// silently.
        /// </summary>
        internal static void Set(object target, string field, object value)
        {
            (AccessTools.Field(target.GetType(), field) ?? throw new MissingFieldException(target.GetType().Name, field))
                .SetValue(target, value);
        }

        // Replaces the script's decrease and increase keys with GameKey.None alone, as a list
        // or as an array depending on the script's field type.
        internal static void SilenceKeys(object script, bool listsOfKeys = false)
        {
            if (listsOfKeys)
            {
                Set(script, "decreaseKeys", new List<GameKey> { GameKey.None });
                Set(script, "increaseKeys", new List<GameKey> { GameKey.None });
            }
            else
            {
                Set(script, "decreaseKeys", new[] { GameKey.None });
                Set(script, "increaseKeys", new[] { GameKey.None });
            }
        }
    }
}
