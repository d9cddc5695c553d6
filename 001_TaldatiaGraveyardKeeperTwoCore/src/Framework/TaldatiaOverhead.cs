using BepInEx.Logging;
using HarmonyLib;
using LazyBearTechnology;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Items held over the player's head on behalf of plugins, each for the lifetime of its handle.
    /// </summary>
    internal static class TaldatiaOverhead
    {
        /// <summary>
        /// Holds an item over the player's head, for the whole duration of the returned handle:
        /// it is put down where the handle is disposed. A rule other than the default drops
        /// whatever else is overhead first, and keeps anything else from being added meanwhile.
        /// </summary>
        internal static OverheadHandle Add(Item item, Action putDown, TaldatiaOverheadRule rule, ManualLogSource logger)
        {
            // Every path returns a handle. A refused one is already ended, so disposing it does
            // nothing.
            var handle = new OverheadHandle(item, putDown, rule, logger);
            // Refused without a warning when not in game or when there is no item.
            if (!TaldatiaGame.IsInGame || item == null || item.IsEmpty) { handle.End(); return handle; }
            // Counts as a duplicate both when the game already holds it and when another handle
            // has it.
            if (IsHeld(item) || _handles.Exists(other => other.Item == item))
            {
                logger.LogWarning($"TaldatiaPluginPlayer.AddOverheadItem" +
                    $"|The player already has {item.id} overhead, so it is not added again.");
                handle.End();
                return handle;
            }
            // Only an exclusive item that the game still holds locks the hands.
            if (HandsLocked)
            {
                logger.LogWarning($"TaldatiaPluginPlayer.AddOverheadItem" +
                    $"|The player has something exclusive overhead, so {item.id} is not added.");
                handle.End();
                return handle;
            }
            // Drops everything overhead, including items of other handles. Each of those handles
            // sees the drop in its next Check and runs its putDown.
            if (rule != default)
                foreach (var held in MainGame.PlayerData.OverheadItems.ToList())
                    MainGame.PlayerData.DropOverheadItem(held);
            // Registered before the game adds the item, so it is already known as this handle's
            // while it is being added.
            _handles.Add(handle);
            MainGame.PlayerData.AddOverheadItem(item);
            return handle;
        }

        /// <summary>Runs each handle's <see cref="OverheadHandle.Check"/>; the Core calls it each frame.</summary>
        internal static void Check()
        {
            foreach (var handle in _handles.ToList()) handle.Check();
        }

        /// <summary>Whether something exclusive is overhead, so that nothing else is until it is put down.</summary>
        internal static bool HandsLocked => TaldatiaGame.IsInGame && _handles.Exists(handle => handle.Rule != default && IsHeld(handle.Item));

        /// <summary>Whether the game still holds it, through whatever path put it overhead.</summary>
        private static bool IsHeld(Item item) => TaldatiaGame.IsInGame && MainGame.PlayerData.OverheadItems.Contains(item);

        private const string _iconName = "TaldatiaOverheadIcon";

        private const float _iconHeight = 0.3f;

        /// <summary>
        /// Takes the held overhead items out of the player's list while the game writes a save,
        /// and puts them back at their places when the returned object is disposed.
        /// </summary>
        internal static IDisposable RemoveForSave()
        {
            // Nothing is taken out when the field could not be found or no handle is live, and a
            // no-op is returned.
            if (!TaldatiaGame.IsInGame || _overheadItems == null || _handles.Count == 0) return TaldatiaUndo.None;
            List<Item> items = _overheadItems(MainGame.PlayerData);
            if (items == null) return TaldatiaUndo.None;
            var removed = new List<(int At, Item Item)>();
            // Walks backwards so that RemoveAt does not shift the places still to visit, which
            // leaves removed in falling order.
            for (int i = items.Count - 1; i >= 0; i--)
                if (_handles.Exists(handle => handle.Item == items[i]))
                {
                    removed.Add((i, items[i]));
                    items.RemoveAt(i);
                }
            return new TaldatiaUndo(() =>
            {
                // Puts them back in rising order, so each recorded place is right again. Example:
                // from [a,B,c,D] the removed are (3,D),(1,B). B goes back at 1, then D at 3.
                // Math.Min keeps a place inside the list if it grew shorter meanwhile.
                for (int i = removed.Count - 1; i >= 0; i--) items.Insert(Math.Min(removed[i].At, items.Count), removed[i].Item);
            });
        }

        /// <summary>
        /// Only the OnlyByCode rule blocks dropping. The other rules leave the player free to drop
        /// it.
        /// </summary>
        internal static bool BlocksDrop(Item item) => _handles.Exists(handle => handle.Item == item && handle.Rule == TaldatiaOverheadRule.OnlyByCode);

        /// <summary>The thing overhead now, by whatever put it there.</summary>
        internal static Item Current => TaldatiaGame.IsInGame ? MainGame.PlayerData.overheadItem : null;

        internal static bool IsReadingInput { get; set; }

        /// <summary>
        /// Null when the field is not found. RemoveForSave then does nothing.
        /// </summary>
        private readonly static AccessTools.FieldRef<PlayerData, List<Item>> _overheadItems =
            TaldatiaReflection.TryField<PlayerData, List<Item>>("overheadItems");

        /// <summary>
        /// Shared by all plugins. A handle leaves it in End.
        /// </summary>
        private readonly static List<OverheadHandle> _handles = [];

        internal sealed class OverheadHandle : IDisposable
        {
            private readonly Action _putDown;

            private readonly ManualLogSource _logger;

            private bool _ended;

            internal OverheadHandle(Item item, Action putDown, TaldatiaOverheadRule rule, ManualLogSource logger)
            {
                Item = item;
                _putDown = putDown;
                Rule = rule;
                _logger = logger;
            }

            internal Item Item { get; }

            internal TaldatiaOverheadRule Rule { get; }

            internal bool IsDone => _ended;

            internal Action Ended { get; set; }

            /// <summary>Called each frame: put down once the game does so by itself.</summary>
            internal void Check()
            {
                // Ended before putDown runs, so the callback sees the handle as done.
                if (_ended || IsHeld(Item)) return;
                End();
                if (_putDown != null) TaldatiaSafe.Run(_putDown, _logger,
                    $"TaldatiaPluginPlayer.AddOverheadItem|{TaldatiaSafe.Describe(_putDown)}");
            }

            /// <summary>Putting down by code: ends first, so the <see cref="Check"/> sees no event in the removal itself.</summary>
            public void Dispose()
            {
                if (_ended) return;
                End();
                // The game only removes it if it still holds it. Putting down by code never runs
                // putDown.
                if (IsHeld(Item)) MainGame.PlayerData.RemoveOverheadItem(Item);
            }

            internal void End()
            {
                if (_ended) return;
                // Set before Ended runs, so an End or Dispose called from the callback returns
                // early.
                _ended = true;
                _handles.Remove(this);
                Ended?.Invoke();
            }
        }

        /// <summary>
        /// Gives an overhead view a look of its own: a copy of its default element showing the
        /// sprite named by <paramref name="iconId"/>. No sprite of that name, no change.
        /// </summary>
        internal static void GiveLook(DropViewAtomMesh view, string iconId)
        {
            // Only overhead views. Nothing happens when either field could not be found.
            if (!view.isOverhead || String.IsNullOrEmpty(iconId) || _elements == null || _defaultElement == null) return;
            List<DropViewAtomMeshElement> elements = _elements(view);
            // The element's name is the sprite id, so a view that already has that look gets no
            // second copy.
            if (elements.Exists(element => element != null && element.name == iconId)) return;
            EasySpritesCollection sprites = LazySingletonSO<EasySpritesCollection>.Instance;
            if (sprites == null || !sprites.HasSprite(iconId)) return;
            DropViewAtomMeshElement template = _defaultElement(view);
            DropViewAtomMeshElement element = UnityEngine.Object.Instantiate(template, template.transform.parent);
            element.name = iconId;
            // The copy starts hidden.
            element.gameObject.SetActive(false);
            // The default element's own body is a 3D thing: it is switched off rather than kept.
            foreach (Transform child in element.transform)
                if (child.GetComponentInChildren<Object3D>(true) != null) child.gameObject.SetActive(false);
            // A sprite instead, with the material and the scale of a dropped item's sprite.
            var icon = new GameObject(_iconName);
            icon.transform.SetParent(element.transform, false);
            // Raised 0.3 units above the element.
            icon.transform.localPosition = Vector3.up * _iconHeight;
            SpriteRenderer renderer = icon.AddComponent<SpriteRenderer>();
            renderer.sprite = sprites.GetSprite(iconId);
            SpriteRenderer look = SmallDropSprite();
            // Until a drop sprite exists, the icon keeps the default material and scale. It is not
            // fixed later, since the check on the name stops a second copy.
            if (look is not null)
            {
                renderer.sharedMaterial = look.sharedMaterial;
                icon.transform.localScale = look.transform.localScale;
            }
            elements.Add(element);
        }

        /// <summary>The sprite renderer of a thrown item's little drop, found once there is one to find.</summary>
        private static SpriteRenderer SmallDropSprite()
        {
            if (_itemSprite == null) return null;
            // Includes inactive objects and is searched afresh on every call.
            foreach (DropViewAtomSprite drop in Resources.FindObjectsOfTypeAll<DropViewAtomSprite>())
            {
                SpriteRenderer renderer = _itemSprite(drop);
                if (renderer is not null && renderer.sharedMaterial != null) return renderer;
            }
            return null;
        }

        private readonly static AccessTools.FieldRef<DropViewAtomMesh, List<DropViewAtomMeshElement>> _elements =
            TaldatiaReflection.TryField<DropViewAtomMesh, List<DropViewAtomMeshElement>>("elements");

        private readonly static AccessTools.FieldRef<DropViewAtomMesh, DropViewAtomMeshElement> _defaultElement =
            TaldatiaReflection.TryField<DropViewAtomMesh, DropViewAtomMeshElement>("defaultElement");

        private readonly static AccessTools.FieldRef<DropViewAtomSprite, SpriteRenderer> _itemSprite =
            TaldatiaReflection.TryField<DropViewAtomSprite, SpriteRenderer>("itemSprite");
    }
}
