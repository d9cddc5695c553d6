/*
 * Moves content that mods own, or that has no definition, out of the game's save data into
 * entries, and puts those entries back later. Each entry records where the content sat: a root
 * kind, scene, owner, member and index path. It also holds the content packed as base64 Odin
 * binary. Before the game writes, StripForSave removes what mods added and returns a disposable
 * that undoes it, and KeepSection then files those entries, plus the carried ones, in the store
 * under the save's stamp. OnContinueGame picks the entries for the slot being loaded.
 * OnPrepareForGame puts them back, strips whatever is still undefined into _carried, and recounts
 * inventories. OnGameStarted then ends perks whose mod is gone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using LazyBearTechnology;
using Newtonsoft.Json.Linq;
using Sirenix.Serialization;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // Keeps mod content out of the game's own save and carries it in this mod's section of the
    // Taldatia save file, and puts what belongs to a mod back into the game when that mod is loaded.
    //
    // Everything the game keeps is handled: the player's, every world object's and every vendor's
    // inventories, the stations and their queued crafts, loose items, quests and perks (and what
    // ending a perk does is kept), structure parts, chest filters, hotbar pins, the zombie workers
    // attached to a station, the zones and links that list a station, the town quality and life
    // simulator group a station adds to, and a station's map points.
    // A station whose mod is away hands back what it held onto the ground where it stood.
    internal static class TaldatiaModContent
    {
        /// <summary>
        /// Key under which the store's JSON sits in the sections object; OnContinueGame reads it
        /// and KeepSection overwrites it.
        /// </summary>
        internal const string SectionId = "Taldatia.GraveyardKeeperTwo.Core.ModContent";

        /// <summary>
        /// Item id handed to TaldatiaModOwned with the item check in both ForSave and Missing; the
        /// other kinds get an empty array in that place.
        /// </summary>
        private const string _emptyItemId = "empty";

        /// <summary>
        /// DeclaredOnly makes Members walk each base type itself, so private fields declared on a
        /// base class are found too. GetFields on a derived type does not return a base class's
        /// private fields.
        /// </summary>
        private const BindingFlags _fieldFlags =
            BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        // The game resource that keeps a station from being removed.
        private const string _removalLock = "lock_building_removal";

        // What the Taldatia save file holds, by save.
        private static TaldatiaStrippedStore _store = new();

        // What belonged to a mod that is still missing, kept in the file until it is back.
        private static List<TaldatiaStrippedEntry> _carried = new();

        // Perks whose mod is gone, ended once the game has started.
        private static List<TaldatiaStrippedEntry> _toEnd = new();

        // What the save being loaded had kept out, put back before the game starts.
        private static List<TaldatiaStrippedEntry> _toRestore;

        // Whether the save being loaded was made without Taldatia Core after the save the content came from.
        private static bool _restoringAfterGap;

        // What was kept out of the save being written, and the playthrough it belongs to.
        private static List<TaldatiaStrippedEntry> _pending;
        /// <summary>
        /// Starts empty rather than null, so KeepSection always hands the store a playthrough
        /// string, even before any save was stripped.
        /// </summary>
        private static string _pendingPlaythrough = "";

        // The state of a craft queue a restore took over from, written back once the whole of what
        // was queued is put back, and the queues a removed mod's craft was held in.
        private static Dictionary<CraftComponent, TaldatiaCraftQueueState> _queueStates = new();
        /// <summary>
        /// Unique ids of world objects that have at least one stripped craft whose definition is
        /// still missing. Because part of such a queue stays out, its saved state is not written
        /// back.
        /// </summary>
        private static HashSet<string> _incompleteQueues = new();

        // The members of the game's classes that hold items: an inventory, a list of items or a
        // single item, found by reflection and cached per type.
        private static readonly Dictionary<Type, FieldInfo[]> _members = new();

        // The private game fields this needs: where a definition's line lives in the expression
        // it is parsed from, where a world object keeps its inventory, and what recounts one.
        private static readonly AccessTools.FieldRef<LazyExpressionBase, string> _expressionSource =
            AccessTools.FieldRefAccess<LazyExpressionBase, string>("expressionStringUnparsed");
        /// <summary>
        /// Read in ReleaseHeld to find a station's own inventory item for recounting.
        /// </summary>
        private static readonly AccessTools.FieldRef<WgoData, Inventory> _inventory =
            AccessTools.FieldRefAccess<WgoData, Inventory>("inventory");
        /// <summary>
        /// Invoked on an item after its Inventory list was edited directly, so the game's stored
        /// fill matches the list again.
        /// </summary>
        private static readonly MethodInfo _calculateFillSize =
            AccessTools.Method(typeof(Item), "CalculateInventoryFillSize");

        // A station's craft queue and the state the game keeps with it.
        private static readonly AccessTools.FieldRef<CraftComponent, List<CraftElementBase>> _queue =
            AccessTools.FieldRefAccess<CraftComponent, List<CraftElementBase>>("craftElementsQueue");
        /// <summary>
        /// The index of the running craft in craftElementsQueue. StripCrafts replaces it with the
        /// plan's index, because removing earlier elements shifts it.
        /// </summary>
        private static readonly AccessTools.FieldRef<CraftComponent, int> _currentIndex =
            AccessTools.FieldRefAccess<CraftComponent, int>("curCraftQueueIdx");
        private static readonly AccessTools.FieldRef<CraftComponent, CraftComponentStatus> _status =
            AccessTools.FieldRefAccess<CraftComponent, CraftComponentStatus>("status");
        private static readonly AccessTools.FieldRef<CraftComponent, int> _prevQueueCount =
            AccessTools.FieldRefAccess<CraftComponent, int>("prevQueueCount");
        private static readonly AccessTools.FieldRef<CraftComponent, bool> _hasPreFinishUpdate =
            AccessTools.FieldRefAccess<CraftComponent, bool>("hasPreFinishUpdate");
        /// <summary>
        /// The last craft started with requirements can be a mod craft even when the queue holds
        /// none, so StripCrafts checks it separately.
        /// </summary>
        private static readonly AccessTools.FieldRef<CraftComponent, CraftElementBase> _lastStarted =
            AccessTools.FieldRefAccess<CraftComponent, CraftElementBase>("lastStartedCraftWithRequirements");

        // A station's links to other stations, the station a worker is attached to, and the town's quality.
        private static readonly AccessTools.FieldRef<WgoData, List<SGuid>> _extensions =
            AccessTools.FieldRefAccess<WgoData, List<SGuid>>("attachedWorkbenchExtensions");
        private static readonly AccessTools.FieldRef<WgoData, List<SGuid>> _parents =
            AccessTools.FieldRefAccess<WgoData, List<SGuid>>("workbenchParents");
        private static readonly AccessTools.FieldRef<ZombieWgoData, SGuid> _attachedStation =
            AccessTools.FieldRefAccess<ZombieWgoData, SGuid>("attachedWgoDataUniqueId");
        private static readonly AccessTools.FieldRef<TownSystem, int> _townQuality =
            AccessTools.FieldRefAccess<TownSystem, int>("quality");

        // A worker's type, which makes it do the station's work, and whether it can be interacted with.
        private static readonly AccessTools.FieldRef<ZombieWgoData, ZombieType> _zombieType =
            AccessTools.FieldRefAccess<ZombieWgoData, ZombieType>("zombieType");
        private static readonly AccessTools.FieldRef<WgoData, bool> _interactable =
            AccessTools.FieldRefAccess<WgoData, bool>("isInteractable");

        // The baked data of every structure part, which tells whether a part is defined.
        private static readonly AccessTools.FieldRef<WgoPartBakedDataCollection, Dictionary<string, WgoPartBakedData>> _bakedParts =
            AccessTools.FieldRefAccess<WgoPartBakedDataCollection, Dictionary<string, WgoPartBakedData>>("cachedData");

        // The map points of the scenes, which also list a station's own points.
        private static readonly AccessTools.FieldRef<GdPointsData, List<GDPointData>> _scenePoints =
            AccessTools.FieldRefAccess<GdPointsData, List<GDPointData>>("scenePoints");

        /// <summary>
        /// Resets the carried, to-end and pending lists, then loads the store from the section; a
        /// missing key reaches FromJson as null. Pick matches the slot's save date string, the
        /// parsed date and the playthrough id, and the picked entries wait in _toRestore for
        /// OnPrepareForGame.
        /// </summary>
        internal static void OnContinueGame(JObject sections, SaveSlotData slot, GameSave save)
        {
            _carried = new List<TaldatiaStrippedEntry>();
            _toEnd = new List<TaldatiaStrippedEntry>();
            _pending = null;
            _store = new TaldatiaStrippedStore();
            _store = TaldatiaStrippedStore.FromJson(sections[SectionId]);
            // Pick returns a nullable result; picked?.Entries leaves _toRestore null when nothing
            // matched.
            var picked = _store.Pick(slot.saveDateTime, ReadDate(slot), PlaythroughOf(save));
            _toRestore = picked?.Entries;
            // When ExactStamp is false, the content comes from an earlier save than the slot being
            // loaded. The game's state has moved on without it, so buffs end instead of resuming
            // and craft queue states are not written back.
            _restoringAfterGap = picked.HasValue && !picked.Value.ExactStamp;
            if(picked.HasValue && !picked.Value.ExactStamp)
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|The save of {slot.saveDateTime} was made without Taldatia Core, so the mod content of " +
                    $"{picked.Value.Replaces}, the last save made with it, goes back, and its buffs end rather than pick up again.");
                // The gap case returns here, so the no-match warning below can only come when
                // nothing was picked.
                return;
            }
            // An empty store means no mod content was ever kept, so having no match for this slot
            // is not worth a warning.
            if(!picked.HasValue && !_store.IsEmpty)
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|The Taldatia save file has no mod content for the save of {slot.saveDateTime} " +
                    $"(it has {string.Join(", ", _store.Stamps)}), so none is put back.");
            }
        }

        /// <summary>
        /// Clears every piece of static state, so nothing kept for an earlier session is restored
        /// into a new game or written with its first save.
        /// </summary>
        internal static void OnNewGame()
        {
            _store = new TaldatiaStrippedStore();
            _carried = new List<TaldatiaStrippedEntry>();
            _toEnd = new List<TaldatiaStrippedEntry>();
            _toRestore = null;
            _restoringAfterGap = false;
            _pending = null;
        }

        internal static void OnGameStarted()
        {
            // The list is swapped out before the loop, so each perk is ended at most once, even if
            // End adds to _toEnd or the method runs again.
            List<TaldatiaStrippedEntry> ending = _toEnd;
            _toEnd = new List<TaldatiaStrippedEntry>();
            foreach(TaldatiaStrippedEntry entry in ending)
            {
                TaldatiaSafe.Run(() => End(entry), $"{nameof(TaldatiaModContent)}|Ending {entry.Id}");
            }
        }

        /// <summary>
        /// Restore runs first, so what it puts back is already in the save when the Missing strip
        /// checks it. Anything whose definition is still absent therefore goes straight back into
        /// _carried.
        /// </summary>
        internal static void OnPrepareForGame(GameSave save)
        {
            List<TaldatiaStrippedEntry> toRestore = _toRestore;
            // Cleared before use, so a later load does not restore the same entries a second time.
            _toRestore = null;
            if(toRestore != null && toRestore.Count > 0)
            {
                Restore(save, toRestore);
            }
            // Only Restore reads the gap flag, so it is reset once the restore is done.
            _restoringAfterGap = false;
            // Runs before the Missing strip, which may itself detach zombies from stations that
            // are gone.
            ReleaseStrandedZombies(save);
            List<TaldatiaStrippedEntry> missing = new();
            // A null undo list makes this strip permanent for the session: nothing records how to
            // put the content back into the game.
            Strip(save, Kinds.Missing(), null, missing);
            if(missing.Count > 0)
            {
                foreach(TaldatiaStrippedEntry entry in missing)
                {
                    // A station going missing first drops the defined items it held on the ground.
                    // Only its repacked remainder is carried.
                    TaldatiaSafe.Run(() => ReleaseHeld(save, entry), $"{nameof(TaldatiaModContent)}|Handing back what {entry.Id} held");
                }
                _carried.AddRange(missing);
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|Moved {missing.Count} thing(s) with no definition out of the save into the Taldatia save file " +
                    $"until their mod is back: {Describe(missing)}");
            }
            // Recounting comes last, since Restore, ReleaseHeld and Strip all edit item lists
            // directly.
            RecountInventories(save);
        }

        /// <summary>
        /// Removes everything that mods added from the live save and remembers it in _pending for
        /// KeepSection. The returned disposable puts it back once the caller disposes it after the
        /// game has written. Undo actions run newest first, so each reinsertion sees the list
        /// exactly as it was right after its own removal. For example, items at 2 and 5 are removed
        /// as 5 then 2, and the undo inserts 2 and then 5, which are their original spots.
        /// </summary>
        internal static IDisposable StripForSave(GameSave save)
        {
            List<Action> undo = new();
            List<TaldatiaStrippedEntry> taken = new();
            Strip(save, Kinds.ForSave(), undo, taken);
            _pending = taken;
            // The playthrough is taken when stripping, so KeepSection files the entries under the
            // save they came from.
            _pendingPlaythrough = PlaythroughOf(save);
            if(taken.Count > 0)
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogInfo(
                    $"{nameof(TaldatiaModContent)}|Kept {taken.Count} mod thing(s) out of the save: {Describe(taken)}");
            }
            return new TaldatiaUndo(() =>
            {
                for(int i = undo.Count - 1; i >= 0; i--)
                {
                    undo[i]();
                }
            });
        }

        /// <summary>
        /// Files the pending strip together with everything still carried under the stamp, then
        /// writes the whole store back into sections. _pending is cleared, so a second call without
        /// a fresh strip adds only the carried entries. When there is nothing to add and the store
        /// is empty, sections is left untouched.
        /// </summary>
        internal static void KeepSection(JObject sections, string stamp)
        {
            List<TaldatiaStrippedEntry> pending = _pending ?? new List<TaldatiaStrippedEntry>();
            List<TaldatiaStrippedEntry> entries = new(pending.Count + _carried.Count);
            entries.AddRange(pending);
            entries.AddRange(_carried);
            _pending = null;
            if(entries.Count == 0 && _store.IsEmpty)
            {
                return;
            }
            // The stamp is parsed with the current culture; a stamp that cannot be parsed is
            // stored with a null date.
            DateTime? date = DateTime.TryParse(stamp, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime parsed)
                ? parsed
                : null;
            _store.Add(stamp, date, _pendingPlaythrough, entries);
            sections[SectionId] = _store.ToJson();
        }

        /// <summary>
        /// The one walk used both at load (Missing, with no undo) and before a save (ForSave, with
        /// undo). Stations go first, so a taken station's inventories, crafts, parts and filters
        /// are not visited again; they travel inside its blob. If anything throws, what was already
        /// taken stays in taken with its undo recorded, and the rest stays in the game's save.
        /// </summary>
        private static void Strip(GameSave save, Kinds take, List<Action> undo, List<TaldatiaStrippedEntry> taken)
        {
            try
            {
                StripStations(save, take.Station, taken, undo);
                // The player root has an empty scene and owner; FindOwner finds the player by its
                // root alone.
                StripMembers(save.playerData, "player", "", "", take.Item, taken, undo);
                StripPinned(save.playerData, take.Item, taken, undo);
                foreach(GameSceneData scene in save.worldData.gameSceneDataList)
                {
                    foreach(WgoData wgo in scene.wgoDataList)
                    {
                        // A world object is located again by scene id plus unique id, and a vendor
                        // (below) by its id only.
                        StripMembers(wgo, "wgo", scene.id, wgo.UniqueId.Id, take.Item, taken, undo);
                        StripCrafts(wgo, scene.id, take.Craft, taken, undo);
                        StripParts(wgo, scene.id, take.Part, taken, undo);
                        StripFilters(wgo, scene.id, take.Item, taken, undo);
                    }
                    StripDrops(scene, take.Item, taken, undo);
                }
                foreach(Vendor vendor in save.vendorSystem.vendors)
                {
                    StripMembers(vendor, "vendor", "", vendor.id, take.Item, taken, undo);
                }
                StripPerks(save.perkSystemData.activePerks, take.Perk, taken, undo);
                // Null-conditional access: when the quest system data or its collection is absent,
                // StripQuests just returns.
                StripQuests(save.questSystemData?.questCollection?.quests, take.Quest, taken, undo);
            }
            catch(Exception exception)
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogError(
                    $"{nameof(TaldatiaModContent)}|Stopped partway through the save after taking {taken.Count} mod thing(s), " +
                    $"so any left stay in the game's save: {exception}");
            }
        }

        /// <summary>
        /// A null owner comes from plain List&lt;Item&gt; fields that no item owns; there is
        /// nothing to recount then.
        /// </summary>
        private static void Recount(Item owner)
        {
            if(owner is not null)
            {
                _calculateFillSize.Invoke(owner, null);
            }
        }

        /// <summary>
        /// Walks depth first and recounts each container after its children, so the fill of the
        /// outer item is computed over already recounted contents. An item with no inventory (size
        /// 0 or less) ends the walk.
        /// </summary>
        private static void RecountTree(Item item)
        {
            if(item is null || item.InventorySize <= 0)
            {
                return;
            }
            foreach(Item child in item.Inventory)
            {
                RecountTree(child);
            }
            Recount(item);
        }

        private static void RecountInventories(GameSave save)
        {
            TaldatiaSafe.Run(() =>
            {
                RecountMembers(save.playerData);
                foreach(GameSceneData scene in save.worldData.gameSceneDataList)
                {
                    foreach(WgoData wgo in scene.wgoDataList)
                    {
                        RecountMembers(wgo);
                    }
                    foreach(DropData drop in scene.droppedItems)
                    {
                        RecountTree(drop?.Item);
                    }
                }
                foreach(Vendor vendor in save.vendorSystem.vendors)
                {
                    RecountMembers(vendor);
                }
            }, $"{nameof(TaldatiaModContent)}|Recounting the inventories");
        }

        /// <summary>
        /// Visits the same fields Members gives StripMembers, so every list a strip or restore
        /// could have edited gets recounted.
        /// </summary>
        private static void RecountMembers(object owner)
        {
            if(owner == null)
            {
                return;
            }
            foreach(FieldInfo field in Members(owner.GetType()))
            {
                switch(field.GetValue(owner))
                {
                    case Inventory inventory:
                        RecountTree(inventory.Data);
                        break;
                    case List<Item> items:
                        foreach(Item item in items)
                        {
                            RecountTree(item);
                        }
                        break;
                    case Item item:
                        RecountTree(item);
                        break;
                }
            }
        }

        /// <summary>
        /// For each field that holds items, builds a location template holding root, scene, owner
        /// and field name. A single-item field that is taken is replaced by Item.Empty and gets an
        /// empty path, which PutItem reads as a direct field set. Any other field has its contents
        /// searched.
        /// </summary>
        private static void StripMembers(object owner, string root, string scene, string ownerId, Func<string, bool> take,
            List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            if(owner == null)
            {
                return;
            }
            foreach(FieldInfo field in Members(owner.GetType()))
            {
                TaldatiaStrippedEntry place = new() { Root = root, Scene = scene, Owner = ownerId, Member = field.Name };
                switch(field.GetValue(owner))
                {
                    case Inventory inventory:
                        // The inventory's top item is passed as the owner, so recounts after a
                        // removal land on it.
                        StripList(inventory.Data?.Inventory, inventory.Data, place, new List<int>(), take, taken, undo);
                        break;
                    case List<Item> items:
                        StripList(items, null, place, new List<int>(), take, taken, undo);
                        break;
                    // A taken item carries its own contents inside its blob, so it is not searched
                    // further.
                    case Item item when Takes(item, take):
                        place.Id = item.id;
                        place.Blob = Pack(item);
                        taken.Add(place);
                        field.SetValue(owner, Item.Empty);
                        undo?.Add(() => field.SetValue(owner, item));
                        break;
                    case Item item:
                        StripList(item.Inventory, item, place, new List<int>(), take, taken, undo);
                        break;
                }
            }
        }

        /// <summary>
        /// Works in two passes. The first recurses into the children that stay, adding each child's
        /// index to the path. The second removes the taken items from the end, so the indices still
        /// to be visited keep pointing at the same items. Nested paths are recorded before this
        /// level's removals. For [A, B(mod), C] with a mod item in C at 0, the child is recorded as
        /// [2,0] and then B as [1].
        /// </summary>
        private static void StripList(List<Item> list, Item owner, TaldatiaStrippedEntry place, List<int> path, Func<string, bool> take,
            List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            if(list == null)
            {
                return;
            }
            for(int i = 0; i < list.Count; i++)
            {
                Item child = list[i];
                // Taken children are not searched, since their contents go with them in their
                // blob.
                if(child is not null && !Takes(child, take))
                {
                    StripList(child.Inventory, child, place, new List<int>(path) { i }, take, taken, undo);
                }
            }
            for(int i = list.Count - 1; i >= 0; i--)
            {
                Item item = list[i];
                if(item is null || !Takes(item, take))
                {
                    continue;
                }
                taken.Add(new TaldatiaStrippedEntry
                {
                    Root = place.Root, Scene = place.Scene, Owner = place.Owner, Member = place.Member,
                    Path = new List<int>(path) { i }, Id = item.id, Blob = Pack(item)
                });
                list.RemoveAt(i);
                // Keeps the owner's fill in step with each removal; for a plain List<Item> field
                // the owner is null and Recount does nothing.
                Recount(owner);
                int index = i;
                undo?.Add(() =>
                {
                    // Math.Min keeps the insert inside the list if it has become shorter than the
                    // recorded index.
                    list.Insert(Math.Min(index, list.Count), item);
                    Recount(owner);
                });
            }
        }

        /// <summary>
        /// The whole DropData is packed, so its position and scene come back along with the item in
        /// Put's drop case.
        /// </summary>
        private static void StripDrops(GameSceneData scene, Func<string, bool> take, List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            List<DropData> drops = scene.droppedItems;
            for(int i = drops.Count - 1; i >= 0; i--)
            {
                DropData drop = drops[i];
                Item item = drop?.Item;
                if(item is null || !Takes(item, take))
                {
                    continue;
                }
                taken.Add(new TaldatiaStrippedEntry
                {
                    Root = "drop", Scene = scene.id, Path = new List<int> { i }, Id = item.id, Blob = Pack(drop)
                });
                drops.RemoveAt(i);
                int index = i;
                undo?.Add(() => drops.Insert(Math.Min(index, drops.Count), drop));
            }
        }

        /// <summary>
        /// The perk's ending is read from its definition while the definition still exists. After
        /// its mod is gone nothing else could say what ending the perk does, and End replays it
        /// from the entry.
        /// </summary>
        private static void StripPerks(List<PerkData> perks, Func<string, bool> take, List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            for(int i = perks.Count - 1; i >= 0; i--)
            {
                PerkData perk = perks[i];
                if(perk is null || string.IsNullOrEmpty(perk.id) || !take(perk.id))
                {
                    continue;
                }
                taken.Add(new TaldatiaStrippedEntry
                {
                    Root = "perk", Path = new List<int> { i }, Id = perk.id, Blob = Pack(perk), Ending = EndingOf(perk.id)
                });
                perks.RemoveAt(i);
                int index = i;
                undo?.Add(() => perks.Insert(Math.Min(index, perks.Count), perk));
            }
        }

        private static void StripQuests(List<QuestData> quests, Func<string, bool> take, List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            if(quests == null)
            {
                return;
            }
            for(int i = quests.Count - 1; i >= 0; i--)
            {
                QuestData quest = quests[i];
                if(quest is null || string.IsNullOrEmpty(quest.id) || !take(quest.id))
                {
                    continue;
                }
                taken.Add(new TaldatiaStrippedEntry { Root = "quest", Path = new List<int> { i }, Id = quest.id, Blob = Pack(quest) });
                quests.RemoveAt(i);
                int index = i;
                undo?.Add(() => quests.Insert(Math.Min(index, quests.Count), quest));
            }
        }

        /// <summary>
        /// A pin holds only an item id, so the entry has no blob. The slot is set to an empty
        /// string rather than removed, so the array keeps its length and the other pins keep their
        /// positions.
        /// </summary>
        private static void StripPinned(PlayerData player, Func<string, bool> take, List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            string[] pinned = player?.pinnedItems;
            if(pinned == null)
            {
                return;
            }
            for(int i = 0; i < pinned.Length; i++)
            {
                string itemId = pinned[i];
                if(string.IsNullOrEmpty(itemId) || !take(itemId))
                {
                    continue;
                }
                taken.Add(new TaldatiaStrippedEntry { Root = "pinned", Path = new List<int> { i }, Id = itemId });
                pinned[i] = string.Empty;
                int index = i;
                undo?.Add(() => pinned[index] = itemId);
            }
        }

        /// <summary>
        /// Plan sees only the craft ids (null elements and ids count as ""), the current index and
        /// the status. It returns the indices to remove and the queue's new index and status. The
        /// old state is copied onto every entry from this queue, so any of them can bring it back.
        /// Entries are all packed from the unchanged queue before anything is removed.
        /// </summary>
        private static void StripCrafts(WgoData wgo, string scene, Func<string, bool> take, List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            CraftComponent component = wgo.CraftComponent;
            List<CraftElementBase> queue = component is null ? null : _queue(component);
            if(queue == null)
            {
                return;
            }
            CraftElementBase lastStarted = _lastStarted(component);
            // A null CraftId is passed to take as an empty string.
            bool lastStartedIsMod = lastStarted is not null && take(lastStarted.CraftId ?? "");
            TaldatiaCraftQueuePlan plan = TaldatiaCraftQueueStrip.Plan(queue.Select(element => element?.CraftId ?? "").ToList(),
                _currentIndex(component), _status(component), take);
            // With nothing to take, the component's state is left exactly as the game had it.
            if(plan.Removed.Count == 0 && !lastStartedIsMod)
            {
                return;
            }
            TaldatiaCraftQueueState state = new()
            {
                CurrentIndex = _currentIndex(component),
                Status = (int)_status(component),
                HasPreFinishUpdate = _hasPreFinishUpdate(component),
                PrevQueueCount = _prevQueueCount(component)
            };
            string owner = wgo.UniqueId.Id;
            List<(int Index, CraftElementBase Craft)> removed = new();
            foreach(int index in plan.Removed)
            {
                CraftElementBase craft = queue[index];
                removed.Add((index, craft));
                taken.Add(new TaldatiaStrippedEntry
                {
                    Root = "craft", Scene = scene, Owner = owner, Member = "craftElementsQueue", Path = new List<int> { index },
                    Id = craft.CraftId, Blob = Pack(craft), Queue = state
                });
            }
            if(lastStartedIsMod)
            {
                taken.Add(new TaldatiaStrippedEntry
                {
                    Root = "craft", Scene = scene, Owner = owner, Member = "lastStartedCraftWithRequirements",
                    Id = lastStarted.CraftId ?? "", Blob = Pack(lastStarted), Queue = state
                });
            }
            // Removal walks the recorded list backward after every entry was packed.
            for(int i = removed.Count - 1; i >= 0; i--)
            {
                queue.RemoveAt(removed[i].Index);
            }
            _currentIndex(component) = plan.CurrentIndex;
            _status(component) = plan.Status;
            // The pre-finish flag belongs to the craft that was running, so it is cleared only
            // when that craft is removed. An emptied queue also resets its previous count to 0.
            if(plan.CurrentRemoved)
            {
                _hasPreFinishUpdate(component) = false;
            }
            if(plan.Emptied)
            {
                _prevQueueCount(component) = 0;
            }
            if(lastStartedIsMod)
            {
                _lastStarted(component) = null;
            }
            // Puts the crafts back in their recorded order, then restores all four state fields
            // from the snapshot and the last started craft.
            undo?.Add(() =>
            {
                foreach((int index, CraftElementBase craft) in removed)
                {
                    queue.Insert(Math.Min(index, queue.Count), craft);
                }
                ApplyQueueState(component, state);
                if(lastStartedIsMod)
                {
                    _lastStarted(component) = lastStarted;
                }
            });
        }

        /// <summary>
        /// Each taken part is packed whole with its index in the object's extra part list.
        /// </summary>
        private static void StripParts(WgoData wgo, string scene, Func<string, bool> take, List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            List<WgoPartData> parts = wgo.AdditionalWgoPartsData;
            if(parts == null)
            {
                return;
            }
            for(int i = parts.Count - 1; i >= 0; i--)
            {
                WgoPartData part = parts[i];
                if(part is null || !take(part.id))
                {
                    continue;
                }
                taken.Add(new TaldatiaStrippedEntry
                {
                    Root = "part", Scene = scene, Owner = wgo.UniqueId.Id, Path = new List<int> { i }, Id = part.id, Blob = Pack(part)
                });
                parts.RemoveAt(i);
                int index = i;
                undo?.Add(() => parts.Insert(Math.Min(index, parts.Count), part));
            }
        }

        /// <summary>
        /// A filter holds only an item id, like a pin, so the slot is kept and emptied, and the
        /// entry carries no blob.
        /// </summary>
        private static void StripFilters(WgoData wgo, string scene, Func<string, bool> take, List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            List<ConveyorChestSlotData> slots = SlotsOf(wgo);
            if(slots == null)
            {
                return;
            }
            for(int i = 0; i < slots.Count; i++)
            {
                ConveyorChestSlotData slot = slots[i];
                if(slot is null || !take(slot.slotItemId))
                {
                    continue;
                }
                string itemId = slot.slotItemId;
                taken.Add(new TaldatiaStrippedEntry
                {
                    Root = "filter", Scene = scene, Owner = wgo.UniqueId.Id, Path = new List<int> { i }, Id = itemId
                });
                slot.slotItemId = string.Empty;
                undo?.Add(() => slot.slotItemId = itemId);
            }
        }

        /// <summary>
        /// Only the two conveyor chest component types have filter slots. Any other object, or a
        /// null one (which PutFilter passes when FindWgo finds nothing), gives null.
        /// </summary>
        private static List<ConveyorChestSlotData> SlotsOf(WgoData wgo)
        {
            ConveyorComponent component = (wgo as ConveyorWgoData)?.ConveyorComponent;
            return component switch
            {
                ConveyorChestComponent chest => chest.SlotsData,
                ConveyorChestOutComponent chestOut => chestOut.SlotsData,
                _ => null
            };
        }

        /// <summary>
        /// The first pass takes stations whole and maps each one's Guid to its definition id. The
        /// second pass removes references to those Guids from zones, links, worker attachments and
        /// zombie craft activities. Each reference is recorded under the station's id, so IsKnown
        /// later decides restoring by the station's definition.
        /// </summary>
        private static void StripStations(GameSave save, Func<string, bool> take, List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            Dictionary<Guid, string> stations = new();
            foreach(GameSceneData scene in save.worldData.gameSceneDataList)
            {
                List<WgoData> list = scene.wgoDataList;
                for(int i = list.Count - 1; i >= 0; i--)
                {
                    WgoData wgo = list[i];
                    if(wgo is null || string.IsNullOrEmpty(wgo.id) || !take(wgo.id))
                    {
                        continue;
                    }
                    taken.Add(new TaldatiaStrippedEntry
                    {
                        Root = "station", Scene = scene.id, Owner = wgo.UniqueId.Id, Path = new List<int> { i }, Id = wgo.id, Blob = Pack(wgo)
                    });
                    list.RemoveAt(i);
                    int index = i;
                    undo?.Add(() => list.Insert(Math.Min(index, list.Count), wgo));
                    // Keyed by Guid, so a reference held as a different SGuid object still matches
                    // by value.
                    stations[wgo.UniqueId.Guid] = wgo.id;
                    // A station's share in town quality and its life simulator group are taken at
                    // once, while its definition is at hand.
                    StripTownShare(save, wgo, undo);
                    StripPoints(save, wgo, taken, undo);
                }
            }
            if(stations.Count == 0)
            {
                return;
            }
            // References are matched against the stations of every scene, so this pass starts only
            // after all scenes were searched.
            foreach(GameSceneData scene in save.worldData.gameSceneDataList)
            {
                for(int i = 0; i < scene.worldZones.Count; i++)
                {
                    WorldZoneData zone = scene.worldZones[i];
                    TaldatiaStrippedEntry place = new() { Root = "zone", Scene = scene.id, Owner = zone.id ?? "", Path = new List<int> { i } };
                    StripGuids(zone.wgoDataList, place, "wgoDataList", stations, taken, undo);
                    StripGuids(zone.customQualityWgoDataList, place, "customQualityWgoDataList", stations, taken, undo);
                }
                foreach(WgoData wgo in scene.wgoDataList)
                {
                    TaldatiaStrippedEntry link = new() { Root = "link", Scene = scene.id, Owner = wgo.UniqueId.Id };
                    StripGuids(_extensions(wgo), link, "attachedWorkbenchExtensions", stations, taken, undo);
                    StripGuids(_parents(wgo), link, "workbenchParents", stations, taken, undo);
                    if(wgo is ZombieWgoData zombie)
                    {
                        StripAttachment(zombie, scene.id, stations, taken, undo);
                    }
                }
            }
            StripActivities(save.craftSystemData?.zombieCraftActivities, "craftSystemData", stations, taken, undo);
            StripActivities(save.conveyorSystemData?.zombieCraftActivities, "conveyorSystemData", stations, taken, undo);
        }

        /// <summary>
        /// Takes the definition's townQuality off the town and removes the station from its life
        /// simulator group. No entry is recorded; PutTownShare works the share out again from the
        /// definition on restore. For example, a station worth 3 in a town of 20 leaves 17, and
        /// putting it back makes 20 again.
        /// </summary>
        private static void StripTownShare(GameSave save, WgoData station, List<Action> undo)
        {
            WGODef def = GameBalance.Me.GetDataOrNull<WGODef>(station.id);
            if(def is null)
            {
                return;
            }
            if(def.townQuality > 0)
            {
                TownSystem town = save.townSystem;
                if(town is not null)
                {
                    int quality = def.townQuality;
                    town.Quality -= quality;
                    undo?.Add(() => town.Quality += quality);
                }
            }
            if(!string.IsNullOrEmpty(def.npcLifeSimGroup))
            {
                NPCGroupPointOfInterestData group = save.npcLifeSimulatorData?.GetGroupById(def.npcLifeSimGroup);
                if(group is not null)
                {
                    group.RemoveWgoFromGroup(station);
                    undo?.Add(() => group.AddWgoToGroup(station));
                }
            }
        }

        /// <summary>
        /// Mirrors StripTownShare for a restored station, but adds through the private quality
        /// field instead of the Quality property the strip and its undo use.
        /// </summary>
        private static void PutTownShare(GameSave save, WgoData station)
        {
            WGODef def = GameBalance.Me.GetDataOrNull<WGODef>(station.id);
            if(def is null)
            {
                return;
            }
            if(def.townQuality > 0)
            {
                TownSystem town = save.townSystem;
                if(town is not null)
                {
                    _townQuality(town) += def.townQuality;
                }
            }
            if(!string.IsNullOrEmpty(def.npcLifeSimGroup))
            {
                NPCGroupPointOfInterestData group = save.npcLifeSimulatorData?.GetGroupById(def.npcLifeSimGroup);
                if(group is not null)
                {
                    group.AddWgoToGroup(station);
                }
            }
        }

        /// <summary>
        /// Only the scene-wide list loses the station's points; the station's own list stays in its
        /// blob. The blob stores the point's index in the station's list, and Path stores its index
        /// in the scene list. For example, the station's second point at scene index 7 is stored as
        /// Blob "1" with Path [7], and PutPoint uses both to find and place it.
        /// </summary>
        private static void StripPoints(GameSave save, WgoData station, List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            List<GDPointData> points = station.gdPointsData;
            if(points == null || points.Count <= 0)
            {
                return;
            }
            GdPointsData pointsData = save.worldData.gdPointsData;
            List<GDPointData> scenePoints = pointsData is null ? null : _scenePoints(pointsData);
            if(scenePoints == null)
            {
                return;
            }
            for(int i = 0; i < points.Count; i++)
            {
                GDPointData point = points[i];
                // A point that is not found in the scene list is not taken and gets no entry.
                int index = scenePoints.IndexOf(point);
                if(index < 0)
                {
                    continue;
                }
                taken.Add(new TaldatiaStrippedEntry
                {
                    Root = "point", Scene = station.WorldId ?? "", Owner = station.UniqueId.Id, Path = new List<int> { index },
                    Id = station.id, Blob = i.ToString(CultureInfo.InvariantCulture)
                });
                scenePoints.RemoveAt(index);
                undo?.Add(() => scenePoints.Insert(Math.Min(index, scenePoints.Count), point));
            }
        }

        /// <summary>
        /// The blob holds the Guid's Id string, so InsertGuid can rebuild an SGuid from it. The
        /// path is the template's path plus the position in this list, so zone entries get two
        /// numbers (zone, position) and link entries one.
        /// </summary>
        private static void StripGuids(List<SGuid> list, TaldatiaStrippedEntry place, string member, Dictionary<Guid, string> stations,
            List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            if(list == null)
            {
                return;
            }
            for(int i = list.Count - 1; i >= 0; i--)
            {
                SGuid guid = list[i];
                if(guid is null || !stations.TryGetValue(guid.Guid, out string stationId))
                {
                    continue;
                }
                taken.Add(new TaldatiaStrippedEntry
                {
                    Root = place.Root, Scene = place.Scene, Owner = place.Owner, Member = member,
                    Path = new List<int>(place.Path) { i }, Id = stationId, Blob = guid.Id
                });
                list.RemoveAt(i);
                int index = i;
                undo?.Add(() => list.Insert(Math.Min(index, list.Count), guid));
            }
        }

        /// <summary>
        /// Detaches a worker from a taken station. Its attachment is cleared, its type is reset to
        /// default and it is made interactable again. Its dock parent is cleared only when that
        /// dock is itself one of the taken stations. The entry records all of these so
        /// PutAttachment can reattach it, with Locked worked out by WasLocked.
        /// </summary>
        private static void StripAttachment(ZombieWgoData zombie, string scene, Dictionary<Guid, string> stations,
            List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            SGuid station = _attachedStation(zombie);
            if(station is null || station.IsEmpty || !stations.TryGetValue(station.Guid, out string stationId))
            {
                return;
            }
            ZombieType type = _zombieType(zombie);
            bool interactable = _interactable(zombie);
            SGuid dock = zombie.takenDockPointsParentSGuid;
            bool dockIsStation = dock is not null && stations.ContainsKey(dock.Guid);
            taken.Add(new TaldatiaStrippedEntry
            {
                Root = "worker", Scene = scene, Owner = zombie.UniqueId.Id, Id = stationId,
                Attachment = new TaldatiaWorkerAttachment
                {
                    Station = station.Id,
                    ZombieType = (int)type,
                    DockParent = dockIsStation ? dock.Id : "",
                    Locked = TaldatiaSeatedZombieRules.WasLocked(interactable)
                }
            });
            _attachedStation(zombie) = SGuid.Empty;
            _zombieType(zombie) = default;
            _interactable(zombie) = true;
            if(dockIsStation)
            {
                zombie.takenDockPointsParentSGuid = null;
            }
            undo?.Add(() =>
            {
                _attachedStation(zombie) = station;
                _zombieType(zombie) = type;
                _interactable(zombie) = interactable;
                if(dockIsStation)
                {
                    zombie.takenDockPointsParentSGuid = dock;
                }
            });
        }

        /// <summary>
        /// An activity is matched by the station it works at and is packed whole, with its index in
        /// the list named by member.
        /// </summary>
        private static void StripActivities(List<ZombieCraftActivity> activities, string member, Dictionary<Guid, string> stations,
            List<TaldatiaStrippedEntry> taken, List<Action> undo)
        {
            if(activities == null)
            {
                return;
            }
            for(int i = activities.Count - 1; i >= 0; i--)
            {
                ZombieCraftActivity activity = activities[i];
                SGuid station = activity?.WgoUniqueId;
                if(station is null || !stations.TryGetValue(station.Guid, out string stationId))
                {
                    continue;
                }
                taken.Add(new TaldatiaStrippedEntry
                {
                    Root = "activity", Member = member, Path = new List<int> { i }, Id = stationId, Blob = Pack(activity)
                });
                activities.RemoveAt(i);
                int index = i;
                undo?.Add(() => activities.Insert(Math.Min(index, activities.Count), activity));
            }
        }

        /// <summary>
        /// Builds _incompleteQueues before any Put, so each craft entry knows whether another craft
        /// from its queue stays out. For each entry in RestoreOrder: a perk with an ending whose
        /// definition is gone, or any perk with an ending after a gap, is queued for ending. An
        /// unknown entry is carried, with a station first handing back what it held. A known entry
        /// is Put, and is carried if Put reports false.
        /// </summary>
        private static void Restore(GameSave save, List<TaldatiaStrippedEntry> entries)
        {
            int restored = 0;
            _queueStates = new Dictionary<CraftComponent, TaldatiaCraftQueueState>();
            _incompleteQueues = entries.Where(entry => entry.Root == "craft" && !CraftExists(entry.Id))
                .Select(entry => entry.Owner).ToHashSet();
            foreach(TaldatiaStrippedEntry entry in TaldatiaStrippedStore.RestoreOrder(entries))
            {
                bool isPerk = entry.Root == "perk";
                bool known = IsKnown(entry);
                if(isPerk && (!known || _restoringAfterGap) && entry.Ending != null)
                {
                    _toEnd.Add(entry);
                    continue;
                }
                // After a gap, a perk with no ending is neither restored nor carried, so it leaves
                // the save for good.
                if(isPerk && _restoringAfterGap)
                {
                    continue;
                }
                if(!known)
                {
                    TaldatiaSafe.Run(() => ReleaseHeld(save, entry), $"{nameof(TaldatiaModContent)}|Handing back what {entry.Id} held");
                    _carried.Add(entry);
                }
                else
                {
                    bool put = false;
                    TaldatiaSafe.Run(() => put = Put(save, entry), $"{nameof(TaldatiaModContent)}|Putting back {entry.Id}");
                    // A Put that throws leaves put false, so that entry is carried rather than
                    // lost.
                    if(put)
                    {
                        restored++;
                    }
                    else
                    {
                        _carried.Add(entry);
                    }
                }
            }
            // Queue states are written only after every craft is back in, so the saved index fits
            // the whole queue. After a gap, the queue the game has moved on with is kept as it is.
            if(!_restoringAfterGap)
            {
                foreach(KeyValuePair<CraftComponent, TaldatiaCraftQueueState> queueState in _queueStates)
                {
                    ApplyQueueState(queueState.Key, queueState.Value);
                }
            }
            _queueStates = new Dictionary<CraftComponent, TaldatiaCraftQueueState>();
            TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogInfo(
                $"{nameof(TaldatiaModContent)}|Put back {restored} mod thing(s) from the Taldatia save file.");
            if(_carried.Count > 0)
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogInfo(
                    $"{nameof(TaldatiaModContent)}|{_carried.Count} wait in the Taldatia save file until their mod is back: {Describe(_carried)}");
            }
        }

        /// <summary>
        /// Roots not named here are items, or station references when IsStationPart is set; those
        /// are judged by the item or station definition.
        /// </summary>
        private static bool IsKnown(TaldatiaStrippedEntry entry)
        {
            if(entry.Root == "perk")
            {
                return PerkExists(entry.Id);
            }
            if(entry.Root == "craft")
            {
                return CraftExists(entry.Id);
            }
            if(entry.Root == "part")
            {
                return PartExists(entry.Id);
            }
            if(entry.Root == "quest")
            {
                return QuestExists(entry.Id);
            }
            if(!entry.IsStationPart)
            {
                return ItemExists(entry.Id);
            }
            return StationExists(entry.Id);
        }

        /// <summary>
        /// Returns true when the entry is settled, either put back or dropped on purpose with a
        /// warning. False keeps it carried. The default branch covers the item roots player, wgo
        /// and vendor.
        /// </summary>
        private static bool Put(GameSave save, TaldatiaStrippedEntry entry)
        {
            switch(entry.Root)
            {
                case "perk":
                    PerkData perk = Unpack<PerkData>(entry.Blob);
                    List<PerkData> perks = save.perkSystemData.activePerks;
                    if(perks.Any(active => active.id == perk.id))
                    {
                        TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                            $"{nameof(TaldatiaModContent)}|{perk.id} is already active, so the saved one is dropped.");
                        return true;
                    }
                    // FirstOrDefault gives 0 for an empty path, and Math.Min caps the index at the
                    // end of the list.
                    perks.Insert(Math.Min(entry.Path.FirstOrDefault(), perks.Count), perk);
                    return true;
                case "drop":
                    DropData drop = Unpack<DropData>(entry.Blob);
                    GameSceneData scene = save.worldData.GetGameSceneDataById(entry.Scene);
                    if(scene is not null)
                    {
                        scene.droppedItems.Insert(Math.Min(entry.Path.FirstOrDefault(), scene.droppedItems.Count), drop);
                        return true;
                    }
                    // When the drop's scene is gone, its item goes through PlaceElsewhere instead.
                    return PlaceElsewhere(save, drop.Item, null, entry);
                case "craft":
                    return PutCraft(save, entry);
                case "station":
                    return PutStation(save, entry);
                case "zone":
                    return PutZoneGuid(save, entry);
                case "link":
                    return PutLink(save, entry);
                case "worker":
                    return PutAttachment(save, entry);
                case "activity":
                    return PutActivity(save, entry);
                case "point":
                    return PutPoint(save, entry);
                case "part":
                    return PutPart(save, entry);
                case "filter":
                    return PutFilter(save, entry);
                case "pinned":
                    return PutPinned(save, entry);
                case "quest":
                    return PutQuest(save, entry);
                default:
                    return PutItem(save, entry, Unpack<Item>(entry.Blob));
            }
        }

        /// <summary>
        /// When the station or its queue is gone, the craft's input items are handed back and the
        /// entry counts as settled, however many of them found a place.
        /// </summary>
        private static bool PutCraft(GameSave save, TaldatiaStrippedEntry entry)
        {
            CraftElementBase craft = Unpack<CraftElementBase>(entry.Blob);
            CraftComponent component = FindWgo(save, entry.Scene, entry.Owner)?.CraftComponent;
            List<CraftElementBase> queue = component is null ? null : _queue(component);
            if(queue == null)
            {
                int handedBack = 0;
                foreach(Item ingredient in craft.CraftInput ?? new List<Item>())
                {
                    if(PlaceElsewhere(save, ingredient, null, entry))
                    {
                        handedBack++;
                    }
                }
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|The station {entry.Id} was queued at is gone, so the craft is dropped and " +
                    $"{handedBack} of its ingredients handed back.");
                return true;
            }
            // The last started craft is put back into its own field rather than into the queue.
            if(entry.Member == "lastStartedCraftWithRequirements")
            {
                _lastStarted(component) = craft;
            }
            else
            {
                queue.Insert(Math.Min(entry.Path.FirstOrDefault(), queue.Count), craft);
            }
            TaldatiaCraftQueueState state = entry.Queue;
            // Every entry of one queue carries the same snapshot, so the map holds one state per
            // component, and only for queues that come back whole.
            if(state != null && !_incompleteQueues.Contains(entry.Owner))
            {
                _queueStates[component] = state;
            }
            return true;
        }

        /// <summary>
        /// Handles a station whose mod is absent. Every item in its fields that still has a
        /// definition is taken out and dropped where the station stood, and the station is repacked
        /// without them. For example, a chest with three game items and one item of the absent mod
        /// drops the three and keeps the one in its blob. Entries of any other root are left as
        /// they are.
        /// </summary>
        private static void ReleaseHeld(GameSave save, TaldatiaStrippedEntry entry)
        {
            if(entry.Root != "station")
            {
                return;
            }
            WgoData station = Unpack<WgoData>(entry.Blob);
            List<TaldatiaStrippedEntry> held = new();
            // ItemExists as the take check picks only items the game can still use; undefined ones
            // stay inside the station.
            StripMembers(station, "wgo", entry.Scene, entry.Owner, ItemExists, held, null);
            if(held.Count > 0)
            {
                Item inventory = _inventory(station)?.Data;
                if(inventory is not null)
                {
                    // Recounts the station's own inventory after its contents were taken, before
                    // it is packed again.
                    AccessTools.Method(typeof(Item), "CalculateInventoryFillSize").Invoke(inventory, null);
                }
            }
            // A station still locked against removal is unlocked. If it held nothing, it is
            // repacked and the method returns here. Otherwise the repack at the end covers the
            // unlock as well.
            if(station.GetGameRes(_removalLock) != 0f)
            {
                station.SetGameRes(_removalLock, 0);
                if(held.Count == 0)
                {
                    entry.Blob = Pack(station);
                    TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                        $"{nameof(TaldatiaModContent)}|{entry.Id} ({entry.Owner}) waits for its mod and was still locked against removal " +
                        "with nothing in it, so it is unlocked.");
                    return;
                }
            }
            if(held.Count == 0)
            {
                return;
            }
            GameSceneData scene = save.worldData.GetGameSceneDataById(entry.Scene);
            foreach(TaldatiaStrippedEntry heldEntry in held)
            {
                Item item = Unpack<Item>(heldEntry.Blob);
                if(scene is not null)
                {
                    // A scene that is gone sends each item through PlaceElsewhere instead.
                    scene.droppedItems.Add(new DropData(item, station.Position, entry.Scene));
                }
                else
                {
                    PlaceElsewhere(save, item, null, heldEntry);
                }
            }
            entry.Blob = Pack(station);
            TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                $"{nameof(TaldatiaModContent)}|{entry.Id} ({entry.Owner}) waits for its mod, so the {held.Count} item(s) it held " +
                $"are on the ground where it stood: {Describe(held)}.");
        }

        /// <summary>
        /// A missing scene returns false so the station stays carried. A station whose Guid is
        /// already in the scene settles without adding the saved copy.
        /// </summary>
        private static bool PutStation(GameSave save, TaldatiaStrippedEntry entry)
        {
            GameSceneData scene = save.worldData.GetGameSceneDataById(entry.Scene);
            if(scene is null)
            {
                return false;
            }
            WgoData wgo = Unpack<WgoData>(entry.Blob);
            if(scene.wgoDataList.Any(other => other.UniqueId.Guid == wgo.UniqueId.Guid))
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|{entry.Id} ({entry.Owner}) is already in {entry.Scene}, so the saved one is dropped.");
                return true;
            }
            scene.wgoDataList.Insert(Math.Min(entry.Path.FirstOrDefault(), scene.wgoDataList.Count), wgo);
            PutTownShare(save, wgo);
            return true;
        }

        /// <summary>
        /// Looks for the zone at its recorded index first and falls back to searching by id.
        /// Path[0] is the zone's index and Path[1] the position in its list. An entry with fewer
        /// than two numbers returns false and stays carried.
        /// </summary>
        private static bool PutZoneGuid(GameSave save, TaldatiaStrippedEntry entry)
        {
            GameSceneData scene = save.worldData.GetGameSceneDataById(entry.Scene);
            if(scene is null || entry.Path.Count < 2)
            {
                return false;
            }
            List<WorldZoneData> zones = scene.worldZones;
            int at = entry.Path[0];
            WorldZoneData zone = at < zones.Count && zones[at].id == entry.Owner
                ? zones[at]
                : zones.FirstOrDefault(candidate => candidate.id == entry.Owner);
            if(zone is null)
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|The zone {entry.Owner} in {entry.Scene} is gone, so {entry.Id} is not listed in it.");
                return true;
            }
            InsertGuid(entry.Member == "customQualityWgoDataList" ? zone.customQualityWgoDataList : zone.wgoDataList,
                entry.Path[1], entry.Blob);
            return true;
        }

        /// <summary>
        /// Member picks which of the object's two link lists gets the Guid back.
        /// </summary>
        private static bool PutLink(GameSave save, TaldatiaStrippedEntry entry)
        {
            WgoData wgo = FindWgo(save, entry.Scene, entry.Owner);
            if(wgo is null)
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|The object {entry.Id} was linked to is gone, so the link is dropped.");
                return true;
            }
            InsertGuid(entry.Member == "workbenchParents" ? _parents(wgo) : _extensions(wgo), entry.Path.FirstOrDefault(), entry.Blob);
            return true;
        }

        /// <summary>
        /// Reattaches a worker only if it has no other station now, so its current assignment is
        /// never overwritten. An entry with no attachment or station settles without any change.
        /// </summary>
        private static bool PutAttachment(GameSave save, TaldatiaStrippedEntry entry)
        {
            TaldatiaWorkerAttachment attachment = entry.Attachment;
            if(attachment == null || string.IsNullOrEmpty(attachment.Station))
            {
                return true;
            }
            if(!(FindWgo(save, entry.Scene, entry.Owner) is ZombieWgoData zombie))
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|The zombie that worked at {entry.Id} is gone, so it is not put back to work.");
                return true;
            }
            if(!SGuid.IsNullOrEmpty(_attachedStation(zombie)))
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|The zombie that worked at {entry.Id} works somewhere else now, so it stays there.");
                return true;
            }
            _attachedStation(zombie) = new SGuid(attachment.Station);
            _zombieType(zombie) = (ZombieType)attachment.ZombieType;
            // An empty DockParent means the dock was not a taken station, so the zombie's current
            // dock is left alone.
            if(attachment.DockParent.Length > 0)
            {
                zombie.takenDockPointsParentSGuid = new SGuid(attachment.DockParent);
            }
            // The worker is locked again only when it was locked when taken, as decided by
            // TaldatiaSeatedZombieRules.
            if(attachment.Locked)
            {
                _interactable(zombie) = false;
            }
            return true;
        }

        /// <summary>
        /// Unlocks zombies that TaldatiaSeatedZombieRules finds stranded by their type, their
        /// attachment and their lock.
        /// </summary>
        private static void ReleaseStrandedZombies(GameSave save)
        {
            // Counted only for the warning below.
            int released = 0;
            foreach(GameSceneData scene in save.worldData.gameSceneDataList)
            {
                foreach(WgoData wgo in scene.wgoDataList)
                {
                    // Passes only whether some station is attached, not which one.
                    if(wgo is ZombieWgoData zombie && TaldatiaSeatedZombieRules.IsStranded(_zombieType(zombie),
                        !SGuid.IsNullOrEmpty(_attachedStation(zombie)), _interactable(zombie)))
                    {
                        _interactable(zombie) = true;
                        released++;
                    }
                }
            }
            if(released > 0)
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|Unlocked {released} zombie(s) that were left locked with no station to unlock them.");
            }
        }

        /// <summary>
        /// Any activity of the same zombie is removed first, so after the insert that zombie has
        /// exactly one activity in this list. When the list itself is absent, the entry stays
        /// carried.
        /// </summary>
        private static bool PutActivity(GameSave save, TaldatiaStrippedEntry entry)
        {
            List<ZombieCraftActivity> activities = entry.Member == "conveyorSystemData"
                ? save.conveyorSystemData?.zombieCraftActivities
                : save.craftSystemData?.zombieCraftActivities;
            if(activities == null)
            {
                return false;
            }
            ZombieCraftActivity activity = Unpack<ZombieCraftActivity>(entry.Blob);
            activities.RemoveAll(other =>
            {
                SGuid zombie = other?.ZombieUniqueId;
                return zombie is not null && zombie.Guid == activity.ZombieUniqueId.Guid;
            });
            activities.Insert(Math.Min(entry.Path.FirstOrDefault(), activities.Count), activity);
            return true;
        }

        /// <summary>
        /// Always settles: a missing station or scene list, an unreadable index, or an index beyond
        /// the unpacked station's points drops the entry. Contains keeps a point from being listed
        /// twice.
        /// </summary>
        private static bool PutPoint(GameSave save, TaldatiaStrippedEntry entry)
        {
            WgoData station = FindWgo(save, entry.Scene, entry.Owner);
            GdPointsData pointsData = station is null ? null : save.worldData.gdPointsData;
            List<GDPointData> scenePoints = pointsData is null ? null : _scenePoints(pointsData);
            if(scenePoints == null)
            {
                return true;
            }
            // The blob is the point's index in the station's own list, written with the invariant
            // culture by StripPoints.
            if(!int.TryParse(entry.Blob, NumberStyles.Integer, CultureInfo.InvariantCulture, out int pointIndex) ||
                pointIndex < 0 || pointIndex >= station.gdPointsData.Count)
            {
                return true;
            }
            GDPointData point = station.gdPointsData[pointIndex];
            if(!scenePoints.Contains(point))
            {
                scenePoints.Insert(Math.Min(entry.Path.FirstOrDefault(), scenePoints.Count), point);
            }
            return true;
        }

        /// <summary>
        /// A part whose id the object already has settles without a second copy being added.
        /// </summary>
        private static bool PutPart(GameSave save, TaldatiaStrippedEntry entry)
        {
            WgoData wgo = FindWgo(save, entry.Scene, entry.Owner);
            if(wgo is null)
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|The object that had the part {entry.Id} is gone, so the part is dropped.");
                return true;
            }
            List<WgoPartData> parts = wgo.AdditionalWgoPartsData;
            if(parts.Any(other => other.id == entry.Id))
            {
                return true;
            }
            parts.Insert(Math.Min(entry.Path.FirstOrDefault(), parts.Count), Unpack<WgoPartData>(entry.Blob));
            return true;
        }

        /// <summary>
        /// A filter comes back only into an existing slot that is still empty; otherwise it is
        /// dropped with a warning.
        /// </summary>
        private static bool PutFilter(GameSave save, TaldatiaStrippedEntry entry)
        {
            List<ConveyorChestSlotData> slots = SlotsOf(FindWgo(save, entry.Scene, entry.Owner));
            int index = entry.Path.FirstOrDefault();
            if(slots == null || index >= slots.Count || !string.IsNullOrEmpty(slots[index].slotItemId))
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|The chest slot that filtered {entry.Id} is gone or has another filter now, so the filter is dropped.");
                return true;
            }
            slots[index].slotItemId = entry.Id;
            return true;
        }

        /// <summary>
        /// A pin comes back only into an existing slot that is still empty; otherwise it is dropped
        /// with a warning.
        /// </summary>
        private static bool PutPinned(GameSave save, TaldatiaStrippedEntry entry)
        {
            string[] pinned = save.playerData?.pinnedItems;
            int index = entry.Path.FirstOrDefault();
            if(pinned == null || index >= pinned.Length || !string.IsNullOrEmpty(pinned[index]))
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|The hotbar slot that held {entry.Id} is gone or pins another item now, so the pin is dropped.");
                return true;
            }
            pinned[index] = entry.Id;
            return true;
        }

        /// <summary>
        /// Returns false when the quest collection is absent, so the quest stays carried. An id
        /// already present settles without adding the saved copy.
        /// </summary>
        private static bool PutQuest(GameSave save, TaldatiaStrippedEntry entry)
        {
            List<QuestData> quests = save.questSystemData?.questCollection?.quests;
            if(quests == null)
            {
                return false;
            }
            if(quests.Any(quest => quest?.id == entry.Id))
            {
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|The quest {entry.Id} is already in the save, so the saved one is dropped.");
                return true;
            }
            quests.Insert(Math.Min(entry.Path.FirstOrDefault(), quests.Count), Unpack<QuestData>(entry.Blob));
            return true;
        }

        /// <summary>
        /// Skips the insert when the list already contains an equal SGuid, so a reference put back
        /// twice appears once. The index is capped at the list's end.
        /// </summary>
        private static void InsertGuid(List<SGuid> list, int at, string id)
        {
            SGuid guid = new SGuid(id);
            if(list.Contains(guid))
            {
                return;
            }
            list.Insert(Math.Min(at, list.Count), guid);
        }

        /// <summary>
        /// Writes all four saved fields; the last started craft is handled by the callers.
        /// </summary>
        private static void ApplyQueueState(CraftComponent component, TaldatiaCraftQueueState state)
        {
            _currentIndex(component) = state.CurrentIndex;
            _status(component) = (CraftComponentStatus)state.Status;
            _hasPreFinishUpdate(component) = state.HasPreFinishUpdate;
            _prevQueueCount(component) = state.PrevQueueCount;
        }

        /// <summary>
        /// An empty path is a single-item field, which is set only while it holds nothing or an
        /// empty item. Otherwise the path is walked through nested inventories, all but its last
        /// number picking a container, and the item is inserted at the last number. For example,
        /// Path [2,0] takes the top list's item at 2 and inserts into its inventory at 0. Anything
        /// that does not fit goes to PlaceElsewhere.
        /// </summary>
        private static bool PutItem(GameSave save, TaldatiaStrippedEntry entry, Item item)
        {
            object owner = FindOwner(save, entry);
            FieldInfo member = owner == null ? null : Members(owner.GetType()).FirstOrDefault(field => field.Name == entry.Member);
            if(member == null)
            {
                return PlaceElsewhere(save, item, null, entry);
            }
            object value = member.GetValue(owner);
            if(entry.Path.Count == 0)
            {
                if(value is Item current && !current.IsEmpty)
                {
                    return PlaceElsewhere(save, item, null, entry);
                }
                member.SetValue(owner, item);
                return true;
            }
            if(value == null)
            {
                return PlaceElsewhere(save, item, null, entry);
            }
            Item container = value switch
            {
                Inventory inventory => inventory.Data,
                Item top => top,
                _ => null
            };
            List<Item> list = value as List<Item> ?? container?.Inventory;
            Item parent = null;
            // The walk stops as soon as an index is past the end or hits an item without an
            // inventory, leaving list null.
            for(int depth = 0; list != null && depth < entry.Path.Count - 1; depth++)
            {
                int at = entry.Path[depth];
                parent = at < list.Count ? list[at] : null;
                list = parent is not null && parent.InventorySize > 0 ? parent.Inventory : null;
            }
            int index = entry.Path[entry.Path.Count - 1];
            // An index equal to the list's count appends. Room is checked only for a nested
            // parent, so top-level lists take the item back without a size check.
            if(list != null && index <= list.Count && (parent is null || HasRoom(parent)))
            {
                list.Insert(index, item);
                // Recounts the nested parent, or the top container when the item went straight
                // into the top list.
                Recount(parent ?? container);
                return true;
            }
            return PlaceElsewhere(save, item, container, entry);
        }

        /// <summary>
        /// Tries the original container if it has room, then the player's inventory, then the
        /// ground at the player's position in the player's current scene. Each of these appends
        /// rather than using the old index. False means none worked, and the entry stays carried.
        /// </summary>
        private static bool PlaceElsewhere(GameSave save, Item item, Item container, TaldatiaStrippedEntry entry)
        {
            if(item is null)
            {
                return false;
            }
            if(container is not null && HasRoom(container))
            {
                container.Inventory.Add(item);
                Recount(container);
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|{entry.Id} went back into its container, but not to its old spot.");
                return true;
            }
            Item playerInventory = save.playerData.inventory?.Data;
            if(playerInventory is not null && HasRoom(playerInventory))
            {
                playerInventory.Inventory.Add(item);
                Recount(playerInventory);
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|{entry.Id} could not go back where it was, so it is in the player's inventory.");
                return true;
            }
            string sceneId = save.playerData.currentGameSceneId;
            GameSceneData scene = save.worldData.GetGameSceneDataById(sceneId);
            if(scene is not null)
            {
                scene.droppedItems.Add(new DropData(item, save.playerData.position.Value, sceneId));
                TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(
                    $"{nameof(TaldatiaModContent)}|{entry.Id} could not go back where it was, so it is on the ground at the player.");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the perk has no definition; Restore queues only perks with an ending.
        /// An empty string marks a resource set with nothing in it, and End tests for that by
        /// length. Expressions are kept as their source text from the private field, so End can
        /// build them again.
        /// </summary>
        private static TaldatiaPerkEnding EndingOf(string perkId)
        {
            PerkDef def = GameBalance.Me.GetDataOrNull<PerkDef>(perkId);
            if(def is null)
            {
                return null;
            }
            GameRes setResources = def.setGameResOnRemove;
            GameRes addResources = def.addGameResOnRemove;
            return new TaldatiaPerkEnding
            {
                SetResources = setResources?.List != null && setResources.List.Count > 0 ? Pack(setResources) : "",
                AddResources = addResources is not null && !addResources.IsEmpty() ? Pack(addResources) : "",
                Expressions = (def.onRemoveExpressions ?? new List<LazyExpression>())
                    .Select(expression => _expressionSource(expression))
                    .Where(source => !string.IsNullOrEmpty(source))
                    .ToList()
            };
        }

        /// <summary>
        /// Set resources are applied before added ones, and each expression runs in its own
        /// TaldatiaSafe.Run call with its own label.
        /// </summary>
        private static void End(TaldatiaStrippedEntry entry)
        {
            TaldatiaPerkEnding ending = entry.Ending;
            if(ending.SetResources.Length > 0)
            {
                MainGame.PlayerData.SetRes(Unpack<GameRes>(ending.SetResources));
            }
            if(ending.AddResources.Length > 0)
            {
                MainGame.PlayerData.AddRes(Unpack<GameRes>(ending.AddResources));
            }
            foreach(string source in ending.Expressions)
            {
                TaldatiaSafe.Run(() => new TaldatiaExpression(source).Run(),
                    $"{nameof(TaldatiaModContent)}|Running {source} as {entry.Id} ends");
            }
            TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogInfo(
                $"{nameof(TaldatiaModContent)}|Ended {entry.Id}, since its mod is gone, and ran what it does when it ends.");
        }

        /// <summary>
        /// Any other root has no owner, so PutItem finds no member and turns to PlaceElsewhere.
        /// </summary>
        private static object FindOwner(GameSave save, TaldatiaStrippedEntry entry)
        {
            return entry.Root switch
            {
                "player" => save.playerData,
                "wgo" => FindWgo(save, entry.Scene, entry.Owner),
                "vendor" => save.vendorSystem.vendors.FirstOrDefault(vendor => vendor.id == entry.Owner),
                _ => null
            };
        }

        /// <summary>
        /// Searches only the named scene and matches the unique id string exactly; a missing scene
        /// gives null.
        /// </summary>
        private static WgoData FindWgo(GameSave save, string scene, string uniqueId)
        {
            GameSceneData sceneData = save.worldData.GetGameSceneDataById(scene);
            if(sceneData is null)
            {
                return null;
            }
            return sceneData.wgoDataList.FirstOrDefault(wgo => wgo.UniqueId.Id == uniqueId);
        }

        /// <summary>
        /// Counts entries, not stack sizes. For example, a size of 10 with 10 entries has no room.
        /// </summary>
        private static bool HasRoom(Item container)
        {
            return container.InventorySize > container.Inventory.Count;
        }

        /// <summary>
        /// The unique id of the player's inventory item serves as the playthrough key. Any null
        /// along the way gives an empty string.
        /// </summary>
        private static string PlaythroughOf(GameSave save)
        {
            return save?.playerData?.inventory?.Data?.UniqueId?.Id ?? "";
        }

        /// <summary>
        /// Parses the slot's date string with the culture stored in the slot. An empty or unknown
        /// culture name falls back to the current one, and an unparsable date gives null.
        /// </summary>
        private static DateTime? ReadDate(SaveSlotData slot)
        {
            CultureInfo culture;
            try
            {
                culture = string.IsNullOrEmpty(slot.serializedCulture)
                    ? CultureInfo.CurrentCulture
                    : new CultureInfo(slot.serializedCulture);
            }
            catch(CultureNotFoundException)
            {
                culture = CultureInfo.CurrentCulture;
            }
            return DateTime.TryParse(slot.saveDateTime, culture, DateTimeStyles.None, out DateTime date) ? date : null;
        }

        /// <summary>
        /// Looks at the item's id only; callers check for null items first.
        /// </summary>
        private static bool Takes(Item item, Func<string, bool> take)
        {
            return take(item.id);
        }

        private static bool ItemExists(string id)
        {
            return GameBalance.Me.GetDataOrNull<ItemDef>(id) is not null;
        }

        private static bool PerkExists(string id)
        {
            return GameBalance.Me.GetDataOrNull<PerkDef>(id) is not null;
        }

        private static bool QuestExists(string id)
        {
            return TaldatiaQuests.HasDefinition(id);
        }

        /// <summary>
        /// A craft counts as defined if either the craft definitions or the game's base craft
        /// lookup knows it.
        /// </summary>
        private static bool CraftExists(string id)
        {
            return GameBalance.Me.GetDataOrNull<CraftDef>(id) is not null || GameBalance.GetCraftDefBase(id) is not null;
        }

        private static bool StationExists(string id)
        {
            return GameBalance.Me.GetDataOrNull<WGODef>(id) is not null;
        }

        /// <summary>
        /// Reads the baked part collection from a static field. LoadCache is called before the
        /// cache is read. If the field does not hold a collection, every part counts as undefined.
        /// </summary>
        private static bool PartExists(string id)
        {
            if(!(TaldatiaPartPrefab.BakedDataSingleton.GetValue(null) is WgoPartBakedDataCollection collection))
            {
                return false;
            }
            collection.LoadCache();
            return _bakedParts(collection).ContainsKey(id);
        }

        /// <summary>
        /// Collects, from the type up to object, the fields of type Inventory, Item or
        /// List&lt;Item&gt; that a save would keep. These are fields without NonSerialized that are
        /// public or carry SerializeField or OdinSerialize. The result is cached per concrete type,
        /// so a type is searched once per session.
        /// </summary>
        private static FieldInfo[] Members(Type type)
        {
            if(_members.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> found = new();
            for(Type current = type; current != null && current != typeof(object); current = current.BaseType)
            {
                foreach(FieldInfo field in current.GetFields(_fieldFlags))
                {
                    bool holdsItems = field.FieldType == typeof(Inventory) || field.FieldType == typeof(Item) ||
                        field.FieldType == typeof(List<Item>);
                    bool serialized = !field.IsNotSerialized && (field.IsPublic ||
                        field.IsDefined(typeof(UnityEngine.SerializeField), true) ||
                        field.IsDefined(typeof(OdinSerializeAttribute), true));
                    if(holdsItems && serialized)
                    {
                        found.Add(field);
                    }
                }
            }
            FieldInfo[] members = found.ToArray();
            _members[type] = members;
            return members;
        }

        /// <summary>
        /// Odin binary turned into base64 so it fits in a JSON string; Unpack reverses it and
        /// expects a blob made by Pack of a compatible type.
        /// </summary>
        private static string Pack<T>(T value)
        {
            return Convert.ToBase64String(SerializationUtility.SerializeValue(value, DataFormat.Binary));
        }

        private static T Unpack<T>(string blob)
        {
            return SerializationUtility.DeserializeValue<T>(Convert.FromBase64String(blob), DataFormat.Binary);
        }

        /// <summary>
        /// Groups by id and counts repeats. For example, ids a, b, a give "a x2, b".
        /// </summary>
        private static string Describe(List<TaldatiaStrippedEntry> entries)
        {
            return string.Join(", ", entries.GroupBy(entry => entry.Id)
                .Select(group => group.Count() == 1 ? group.Key : $"{group.Key} x{group.Count()}"));
        }

        // Which ids of each kind are taken out of a save: what mods added, or what has no definition.
        private sealed class Kinds
        {
            /// <summary>
            /// Keeps only each TaldatiaModOwned's Takes check, one per kind that Strip walks.
            /// </summary>
            public Kinds(TaldatiaModOwned items, TaldatiaModOwned perks, TaldatiaModOwned crafts, TaldatiaModOwned stations,
                TaldatiaModOwned parts, TaldatiaModOwned quests)
            {
                Part = parts.Takes;
                this.Item = items.Takes;
                Perk = perks.Takes;
                Craft = crafts.Takes;
                Station = stations.Takes;
                Quest = quests.Takes;
            }

            public Func<string, bool> Part { get; }

            public Func<string, bool> Item { get; }

            public Func<string, bool> Perk { get; }

            public Func<string, bool> Craft { get; }

            public Func<string, bool> Station { get; }

            public Func<string, bool> Quest { get; }

            /// <summary>
            /// Each kind combines the ids that mods added with its definition check. Quests join
            /// the ids added to the game balance and to TaldatiaQuests in one set, so an id listed
            /// by both counts once.
            /// </summary>
            public static Kinds ForSave()
            {
                return new Kinds(
                    new TaldatiaModOwned(TaldatiaBalance.AddedIds<ItemDef>(), ItemExists, new[] { _emptyItemId }),
                    new TaldatiaModOwned(TaldatiaBalance.AddedIds<PerkDef>(), PerkExists, Array.Empty<string>()),
                    new TaldatiaModOwned(TaldatiaBalance.AddedIds<CraftDefBase>(), CraftExists, Array.Empty<string>()),
                    new TaldatiaModOwned(TaldatiaBalance.AddedIds<WGODef>(), StationExists, Array.Empty<string>()),
                    new TaldatiaModOwned(TaldatiaModels.AddedPartIds(), PartExists, Array.Empty<string>()),
                    new TaldatiaModOwned(new HashSet<string>(TaldatiaBalance.AddedIds<QuestDef>().Concat(TaldatiaQuests.AddedIds)), QuestExists, Array.Empty<string>()));
            }

            /// <summary>
            /// Built from the definition checks alone, with no added ids, for the load-time strip
            /// of undefined content.
            /// </summary>
            public static Kinds Missing()
            {
                return new Kinds(
                    TaldatiaModOwned.Missing(ItemExists, new[] { _emptyItemId }),
                    TaldatiaModOwned.Missing(PerkExists, Array.Empty<string>()),
                    TaldatiaModOwned.Missing(CraftExists, Array.Empty<string>()),
                    TaldatiaModOwned.Missing(StationExists, Array.Empty<string>()),
                    TaldatiaModOwned.Missing(PartExists, Array.Empty<string>()),
                    TaldatiaModOwned.Missing(QuestExists, Array.Empty<string>()));
            }
        }
    }
}
