/*
 * Rebuilds each tick the set of world objects that quests point at, with a tint per object, and
 * asks the HUD to redraw only the ones that entered or left the set. The HUD redraw method and the
 * widget's stored icon sprite and size are reached by reflection. When a widget is drawn, Recolor
 * swaps its icon, and its pointer while off screen, for a tinted copy built once per sprite and
 * colour. Every member is static, so Tick must run before Recolor has any colours to apply, and
 * Clear resets the marked set, colours and cached HUD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.GameData;
using HarmonyLib;
using ResourceLibrary;
using SaveData;
using UnityEngine;
using UnityEngine.UI;
using World;
using WorldGeneric;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // Colours the magnifying-glass markers of the NPCs that quests point
    // at. The marked set is rebuilt every tick and the HUD is asked to
    // redraw only the WGOs that entered or left it.
    internal static class TaldatiaQuestMarker
    {
        /// <summary>
        /// Refresh invokes this only when it is non-null, so a failed lookup leaves markers
        /// unredrawn rather than throwing.
        /// </summary>
        private static readonly Action<HUD, WgoData> _refresh =
            TaldatiaReflection.TryDelegate<Action<HUD, WgoData>>(
                () => AccessTools.Method(
                    typeof(HUD),
                    "HandleInteractionEventChangedAndRedraw"),
                "HUD.HandleInteractionEventChangedAndRedraw");

        /// <summary>
        /// Recolor reads the widget's untinted icon from here and null-checks both the accessor and
        /// the sprite.
        /// </summary>
        private static readonly AccessTools.FieldRef<
                UIMagnifyingGlassWidget, Sprite> _icon =
            TaldatiaReflection.TryField<UIMagnifyingGlassWidget, Sprite>(
                "originalIconSprite");

        private static readonly AccessTools.FieldRef<
                UIMagnifyingGlassWidget, Vector2> _iconSize =
            TaldatiaReflection.TryField<UIMagnifyingGlassWidget, Vector2>(
                "originalIconSize");

        /// <summary>
        /// Ids marked as of the last tick whose set changed; Tick compares the fresh set against
        /// it.
        /// </summary>
        private static readonly HashSet<SGuid> _marked = new HashSet<SGuid>();

        /// <summary>
        /// Refilled on every Tick before the unchanged-set early return, so a colour-only change
        /// triggers no HUD refresh and shows when the widget next redraws.
        /// </summary>
        private static readonly
            Dictionary<SGuid, Color> _colors = new Dictionary<SGuid, Color>();

        private static readonly Dictionary<string, Color> _npcsNow =
            new Dictionary<string, Color>();
        /// <summary>
        /// Reused scratch collections, cleared at the start of each use.
        /// </summary>
        private static readonly HashSet<SGuid> _markedNow = new HashSet<SGuid>();
        private static readonly List<SGuid> _changed = new List<SGuid>();

        /// <summary>
        /// Maps each tinted sprite back to its base, so re-tinting a pointer sprite that is already
        /// tinted starts from the untinted one.
        /// </summary>
        private static readonly Dictionary<Sprite, Sprite> _sourceOf =
            new Dictionary<Sprite, Sprite>();
        /// <summary>
        /// Never emptied, not even by Clear, so a failed name is not retried.
        /// </summary>
        private static readonly HashSet<string> _failed = new HashSet<string>();

        private static HUD _hud;

        internal static bool IsMarked(WgoData data)
        {
            // Reachability is checked again here because the object may have been hidden or moved
            // since the last Tick.
            return data != null && IsMarked(data.UniqueId) &&
                IsReachable(data);
        }

        internal static bool IsMarked(SGuid id)
        {
            return _marked.Count > 0 && id != null && _marked.Contains(id);
        }

        // Hidden WGOs and those parked far off the map get no marker.
        private static bool IsReachable(WgoData data)
        {
            return !data.IsHidden && data.Position.x > _hiddenGridX;
        }

        /// <summary>
        /// For example, x = -600 is treated as parked and gets no marker, while x = -400 does.
        /// </summary>
        private const float _hiddenGridX = -500f;

        internal static void Tick()
        {
            if (!TaldatiaGame.IsInGame) return;

            _npcsNow.Clear();
            TaldatiaQuests.CollectMarkerNpcs(_npcsNow);

            _markedNow.Clear();
            _colors.Clear();
            foreach (KeyValuePair<string, Color> npc in _npcsNow)
            {
                WgoData data = TaldatiaNpcs.FindData(npc.Key);
                // Unresolved or unreachable NPCs drop out of the set, so their markers are redrawn
                // away.
                if (data == null || !IsReachable(data)) continue;
                _markedNow.Add(data.UniqueId);
                _colors[data.UniqueId] = npc.Value;
            }

            // Same set as before: nothing to redraw.
            if (_markedNow.SetEquals(_marked)) return;

            _changed.Clear();
            // The two lines give the symmetric difference: old {A, B} and new {B, C} give [A, C],
            // and B is not redrawn.
            _changed.AddRange(_marked.Where(id => !_markedNow.Contains(id)));
            _changed.AddRange(_markedNow.Where(id => !_marked.Contains(id)));

            // The set is updated before any redraw, so IsMarked already answers with the new state
            // during Refresh.
            _marked.Clear();
            _marked.UnionWith(_markedNow);
            foreach (SGuid id in _changed)
            {
                // Ids are looked up by id because removed ones no longer appear in this tick's NPC
                // list; ids with no data are skipped.
                WgoData data = MainGame.WorldData.GetWgoData(id);
                if (data != null) Refresh(data);
            }
        }

        internal static void Recolor(UIMagnifyingGlassWidget widget,
            UIMagnifyingGlassWidgetData data)
        {
            // Widgets of objects that are not marked keep their sprites.
            if (!_colors.TryGetValue(data.UniqueId, out Color color)) return;

            if (widget.iconImage != null)
            {
                Sprite original = _icon?.Invoke(widget);
                if (original != null)
                {
                    widget.iconImage.sprite = Recolored(original, color);

                    // SetupIcon fitted the original sprite. Leaving the
                    // recoloured one at that size lets its own margins
                    // show as a dark square.
                    if (_iconSize != null)
                    {
                        widget.iconImage.rectTransform.sizeDelta =
                            _iconSize(widget);
                    }
                }
            }

            // The pointer is only tinted while the target is off screen.
            if (data.IsOutOfScreen && widget.pointerImage != null)
            {
                Sprite original = widget.pointerImage.sprite;
                if (original != null)
                {
                    widget.pointerImage.sprite = Recolored(original, color);
                }
            }
        }

        internal static void Clear()
        {
            _marked.Clear();
            _colors.Clear();
            // The next Refresh looks the HUD up again.
            _hud = null;
        }

        private static Sprite Recolored(Sprite sprite, Color color)
        {
            // The name is keyed on source and colour, so each pair is created at most once. For
            // example, a red tint gives "taldatia_marker_<source>_FF0000".
            Sprite source = _sourceOf.TryGetValue(sprite, out Sprite s)
                ? s : sprite;
            // Only RGB goes into the name, so colours that differ only in alpha share one sprite.
            string name = "taldatia_marker_" + source.name + "_" +
                ColorUtility.ToHtmlStringRGB(color);

            if (!TaldatiaSprites.TryGet(name, out Sprite tinted))
            {
                // The add can fail (e.g. no readable copy of the icon).
                // Make that one failure rather than a call per frame.
                if (_failed.Contains(name)) return source;

                TaldatiaSafe.Run(
                    () => TaldatiaSprites.AddRecolored(name, source, color),
                    "TaldatiaQuestMarker|Recoloring " + source.name);

                if (!TaldatiaSprites.TryGet(name, out tinted))
                {
                    _failed.Add(name);
                    return source;
                }
            }

            _sourceOf[tinted] = source;
            return tinted;
        }

        private static void Refresh(WgoData data)
        {
            if (_hud == null) _hud = FindHud();
            if (_hud != null) _refresh?.Invoke(_hud, data);
        }

        private static HUD FindHud()
        {
            // A lookup that throws yields null; Refresh then skips the redraw and tries again on
            // the next change.
            try { return LazyBearTechnology.LazyUI.Get<HUD>(); }
            catch (Exception) { return null; }
        }
    }
}
