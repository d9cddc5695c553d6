/*
 * Adds plugin techs to the game's tech tree. Each tech copies the TechDef of its first parent
 * under a new id, then overwrites the copy's tab, parents, position and sphere prices through
 * private-field accessors. It clears every unlock list and lock, then attaches the copy to its
 * parents. The copy is added only when no other tech on the same tab overlaps its cell. Optional
 * row ids go into a map that TaldatiaTechRows reads. Add returns one disposable that undoes the
 * name, the row ids, the balance copy and the parent links together.
 */
using System;
using System.Collections.Generic;  // List, Dictionary, IReadOnlyList
using System.Linq;                 // Linq: ToList, FirstOrDefault
using System.Reflection;           // MethodInfo
using HarmonyLib;    // AccessTools, FieldRef
using LazyBearTechnology;          // GameRes
using LazyBearTechnology.Loaders;  // TechDef

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal static class TaldatiaTechs
    {
        /// <summary>
        /// Field refs read and write private TechDef fields by name, so position and prices can be
        /// set on the copy.
        /// </summary>
        private static readonly AccessTools.FieldRef<TechDef, float> _x = AccessTools.FieldRefAccess<TechDef, float>("posX");

        private static readonly AccessTools.FieldRef<TechDef, float> _y = AccessTools.FieldRefAccess<TechDef, float>("posY");

        private static readonly AccessTools.FieldRef<TechDef, int> _red = AccessTools.FieldRefAccess<TechDef, int>("redSpheresPrice");

        private static readonly AccessTools.FieldRef<TechDef, int> _green = AccessTools.FieldRefAccess<TechDef, int>("greenSpheresPrice");

        private static readonly AccessTools.FieldRef<TechDef, int> _blue = AccessTools.FieldRefAccess<TechDef, int>("blueSpheresPrice");

        /// <summary>
        /// The game's own linking routine, invoked by Link once the tree is built.
        /// </summary>
        private static readonly MethodInfo _link = AccessTools.Method(typeof(TechDef), "InitTechDef")!;

        /// <summary>
        /// Maps a tech id to the ids named for its unlock rows. TaldatiaTechRows reads this map.
        /// </summary>
        private static readonly Dictionary<string, IReadOnlyList<string>> _rows = new Dictionary<string, IReadOnlyList<string>>();

        internal static IReadOnlyList<string>? RowsOf(string techId)
        {
            return _rows.GetValueOrDefault(techId);
        }

        internal static IDisposable Add(TaldatiaTechBuilder tech)
        {
            // Both checks throw before anything is registered, so a failed Add leaves nothing to
            // undo.
            if (!tech.HasCell)
            {
                throw new InvalidOperationException("Tech " + tech.Id + " needs a cell. Call At on the builder.");
            }

            if (tech.ParentIds.Count == 0)
            {
                throw new InvalidOperationException("Tech " + tech.Id + " needs a tech before it. Call After on the builder.");
            }

            var subscriptions = new List<IDisposable>();

            // An empty name registers no text.
            if (tech.Name.Length > 0)
            {
                subscriptions.Add(TaldatiaLocale.Add(tech.Id, tech.Name));
            }

            if (tech.RowIds is { } rows)
            {
                // The rows are copied into a read-only array, so later changes to the builder
                // don't alter them. A second Add with the same id replaces the entry.
                _rows[tech.Id] = Array.AsReadOnly(rows.ToArray());
                subscriptions.Add(new TaldatiaUndo(() => _rows.Remove(tech.Id)));
            }

            // Shared by the setup delegate and the undo below. It holds the latest copy made,
            // which stays null if the spot check blocked every copy.
            TechDef? added = null;

            // The source is the first parent, and SpotIsFree decides whether the copy is added for
            // a given balance.
            subscriptions.Add(TaldatiaBalance.AddCopy<TechDef>(
                _ => tech.ParentIds[0],
                tech.Id,
                delegate (GameBalance _, TechDef def)
                {
                    // Kept so the undo below can detach the copy from its parents; the copy it
                    // replaces (a balance loaded again) is detached now.
                    if (added != null)
                    {
                        Unlink(added);
                    }

                    added = def;

                    def.tab = tech.TabId;

                    def.parents = tech.ParentIds.ToList();

                    _x(def) = tech.X;

                    _y(def) = tech.Y;

                    _red(def) = tech.Red;

                    _green(def) = tech.Green;

                    _blue(def) = tech.Blue;

                    // Every lock, unlock list and resource is replaced with an empty one, so the
                    // copy inherits nothing its source unlocks. Only the prices set above carry
                    // over.
                    def.customIconId = "";

                    def.availableAtStart = false;

                    def.hiddenAtStart = false;

                    def.techDefType = TechDefType.Common;

                    def.techLockType = default(TechLockType);

                    def.wgoRepLock = new GameRes();

                    def.districtReputationLock = new GameRes();

                    def.craftsAfterUnlock = new List<string>();

                    def.alchemyFormulasAfterUnlock = new List<string>();

                    def.buildingsAfterUnlock = new List<string>();

                    def.townBuildingsAfterUnlock = new List<string>();

                    def.perksAfterUnlock = new List<string>();

                    def.addGameResAfterUnlock = new GameRes();

                    def.setGameResAfterUnlock = new GameRes();

                    def.expressionsAfterUnlock = new List<LazyExpression>();

                    // Linking comes last because it reads the parent list assigned above.
                    Link(def);
                },
                balance => SpotIsFree(balance, tech)
            ));

            // This undo only detaches the copy from its parents; the balance entry is undone by
            // the AddCopy subscription.
            subscriptions.Add(new TaldatiaUndo(delegate
            {
                if (added != null)
                {
                    Unlink(added);
                }
            }));

            return TaldatiaUndo.All(subscriptions);
        }

        private static bool SpotIsFree(GameBalance balance, TaldatiaTechBuilder tech)
        {
            TechDef? blocker = balance.techDefs.FirstOrDefault(other =>
            {
                // The tech's own id is skipped, so an earlier copy of the same tech never blocks
                // it.
                return other.id != tech.Id && other.tab == tech.TabId && TaldatiaTechRules.Overlaps(tech.X, tech.Y, _x(other), _y(other));
            });

            if (blocker == null)
            {
                return true;
            }

            TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(string.Format(
                "{0}|Tech '{1}' was not added. Its spot ({2}, {3}) on the {4} tab is taken by '{5}' at ({6}, {7}). Pick a free spot with At.",
                nameof(TaldatiaTechs),
                tech.Id,
                tech.X,
                tech.Y,
                tech.TabId,
                blocker.id,
                _x(blocker),
                _y(blocker)
            ));

            // Returning false makes AddCopy skip this copy; the warning names the blocker and both
            // cells.
            return false;
        }

        private static void Link(TechDef tech)
        {
            // Detaching first keeps repeated links from leaving the tech twice in a parent's child
            // list.
            Unlink(tech);

            // Before the tree is built the tech is only detached. TaldatiaTechRows likewise waits
            // for this flag.
            if (!TaldatiaTechGrants.TreeBuilt)
            {
                return;
            }

            // Rows copied from the source tech are cleared before the game's linking routine runs.
            tech.linkedEntityWidgetDatas.Clear();

            _link.Invoke(tech, null);
        }

        private static void Unlink(TechDef tech)
        {
            // The tech is removed from each parent's children before its own parent list is
            // cleared, so both sides of the link are dropped.
            foreach (TechDef parent in tech.parentDefinitionList.ToList())
            {
                parent.childDefinitionList.Remove(tech);
            }

            tech.parentDefinitionList.Clear();
        }
    }
}
