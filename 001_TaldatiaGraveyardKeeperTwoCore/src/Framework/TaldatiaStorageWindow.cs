/*
 * Opens the game's chest window on a temporary inventory filled from a dictionary of item ids and
 * counts, and writes the inventory back into that same dictionary as items move. A stand-alone
 * chest world object carries the inventory, which is attached through a reflected field. Every add
 * or remove event saves again. Closing, whether from the window or by disposing the returned
 * handle, saves once more, unhooks the events and calls the closed action once. When the window
 * can't open, TaldatiaUndo.None is returned and the contents are untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using HarmonyLib;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal static class TaldatiaStorageWindow
    {
        private const String _chestId = "chest_home";
        private static readonly AccessTools.FieldRef<WgoData, Inventory> _inventory = TaldatiaReflection.TryField<WgoData, Inventory>("inventory");

        internal static IDisposable Open(IDictionary<String, Int32> contents, String titleKey, Int32 slots, IReadOnlyCollection<String> itemIds, ManualLogSource logger, Action closed = null)
        {
            UIChestWindow window = LazyBearTechnology.LazyUI.IsInitialized ? LazyBearTechnology.LazyUI.GetWindow<UIChestWindow>() : null;
            // Nothing opens outside a game, without the reflected field, player or window, or
            // while the chest window is already showing.
            if (!TaldatiaGame.IsInGame || _inventory is null || MainGame.PlayerController == null || window == null || window.IsShown)
            {
                return TaldatiaUndo.None;
            }
            // An empty id list means no filter, so any item may be placed. Otherwise only the
            // listed ids are accepted.
            var filter = itemIds.Count > 0 ? new WhiteListItemFilter() : null;
            if (filter != null)
            {
                filter.itemsIds.AddRange(itemIds);
            }
            var inventory = Inventory.Create(slots, false, filter, null, titleKey);
            var leftOver = new Dictionary<String, Int32>();
            // Iterates a copy of the entries. Counts of zero or less are skipped, so they vanish
            // from contents at the first save.
            foreach (KeyValuePair<String, Int32> stack in contents.ToList())
            {
                (String itemId, Int32 count) = stack;
                if (count <= 0)
                {
                    continue;
                }

                // Ids unknown to the game's balance data go straight to leftOver, so they survive
                // saving instead of being lost.
                if (GameBalance.Me.GetDataOrNull<ItemDef>(itemId) == null)
                {
                    leftOver[itemId] = count;
                    continue;
                }

                // Adds only what fits. With 50 of an item and room for 30, 30 go in and 20 go to
                // leftOver.
                Int32 canHold = inventory.Data.CanAddItemCountToInventory(new Item(itemId, count), count, true, null);
                Int32 added = Math.Min(count, canHold);
                if (added > 0)
                {
                    inventory.AddItemToInventory(new Item(itemId, added), null);
                }
                if (count > added)
                {
                    leftOver[itemId] = count - added;
                }
            }
            var wgo = new WgoData(_chestId, MainGame.PlayerController.MovablePosition, MainGame.PlayerData.currentGameSceneId);
            // The inventory is attached through the field reference to the chest object built just
            // above.
            _inventory.Invoke(wgo) = inventory;

            // Guards Closed so the window callback and the returned handle together save and call
            // closed only once.
            Boolean open = true;

            // Matches the inventory event signature. It rebuilds contents by summing counts per id
            // across slots, so stacks of 10 and 5 of one id save as 15, then adds any leftovers.
            void Save(List<Item> _ = null)
            {
                contents.Clear();
                foreach (Item item in inventory.Data.Inventory)
                {
                    if (item is not null && !item.IsEmpty)
                    {
                        contents[item.id] = contents.TryGetValue(item.id, out Int32 held) ? held + item.Count : item.Count;
                    }
                }
                foreach (KeyValuePair<String, Int32> stack in leftOver)
                {
                    (String itemId, Int32 count) = stack;
                    contents[itemId] = contents.TryGetValue(itemId, out Int32 held) ? held + count : count;
                }
            }

            void Closed()
            {
                if (!open)
                {
                    return;
                }
                open = false;
                Save();
                inventory.OnItemsAdd -= Save;
                inventory.OnItemsRemove -= Save;
                closed?.Invoke();
            }

            inventory.OnItemsAdd += Save;
            inventory.OnItemsRemove += Save;
            // The player's inventory is the other side of the transfer, and the window's close
            // callback routes to Closed.
            window.Open(new UIBaseChestWindowData(MainGame.PlayerData.inventory, null, wgo), _ => Closed());
            logger.LogDebug($"TaldatiaPluginUI.OpenStorage|Opened {titleKey} with {String.Join(", ", contents.Select(pair => $"{pair.Value} {pair.Key}"))}.");
            return new TaldatiaUndo(() =>
                {
                    // Reads open before Closed clears it. The window is then force-closed only if
                    // this call did the closing and it is still shown, and without triggering its
                    // callback.
                    Boolean was = open;
                    Closed();
                    if (was && window != null && window.IsShown)
                    {
                        window.CloseWithoutCallback();
                    }
                }
            );
        }
    }
}
