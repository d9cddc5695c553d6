/*
 * Rebuilds the unlock rows shown for a tech, its list of linked entity widgets. A tech with ids
 * registered in TaldatiaTechs gets one row per id, resolved as a building, item or craft. Any
 * other tech gets rows from its after-unlock lists. Refresh does nothing until the tree is built
 * and a balance is loaded. RefreshAll repeats Refresh for every tech with registered ids.
 */
using System.Collections.Generic;  // IEnumerable
using System.Linq;                 // Linq: Where
using LazyBearTechnology.Loaders;  // TechDef

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal static class TaldatiaTechRows
    {
        internal static void Refresh(TechDef tech)
        {
            // Does nothing until TaldatiaTechGrants reports the tree built; RefreshAll can be
            // called again after that.
            if (!TaldatiaTechGrants.TreeBuilt)
            {
                return;
            }

            if (!(GameBalance.Me is { } balance))
            {
                return;
            }

            // Cleared first, so repeated refreshes replace the rows rather than append to them.
            tech.linkedEntityWidgetDatas.Clear();

            IReadOnlyList<string>? ids = TaldatiaTechs.RowsOf(tech.id);
            // Null means no ids were registered. A registered but empty list gives no rows and
            // does not fall back to the after-unlock lists.
            IEnumerable<LinkedEntityWidgetData> widgets = ids != null ? Named(balance, ids) : Listed(balance, tech);

            foreach (LinkedEntityWidgetData widget in widgets)
            {
                widget.NotShowStudyWidgetInItemTooltips = true;
                // Blueprint rows keep the item's crafted-at info; every other row takes it from
                // the craft definition.
                widget.ShowCraftedAtFromCraftDefInsteadOfItem = widget.LinkedEntityType != LinkedEntityType.Blueprint;
                tech.linkedEntityWidgetDatas.Add(widget);
            }
        }

        internal static void RefreshAll()
        {
            if (!(GameBalance.Me is { } balance))
            {
                return;
            }

            // Only techs with registered ids are refreshed, so game techs keep the rows the game
            // built.
            foreach (TechDef tech in balance.techDefs.Where((TechDef tech) => TaldatiaTechs.RowsOf(tech.id) != null))
            {
                Refresh(tech);
            }
        }

        private static IEnumerable<LinkedEntityWidgetData> Named(GameBalance balance, IReadOnlyList<string> ids)
        {
            foreach (string id in ids)
            {
                // A building id is tried as given, then as the building of the station site it
                // maps to. An id that matches no building, item or craft gives no row.
                if ((balance.GetDataOrNull<BuildingDef>(id) ?? balance.GetDataOrNull<BuildingDef>(TaldatiaStationRules.BuildingId(TaldatiaStationRules.SiteId(id)))) is { } building)
                {
                    yield return new LinkedEntityWidgetData(building, null, 1, false);
                    continue;
                }

                if (balance.GetDataOrNull<ItemDef>(id) is { } item)
                {
                    yield return new LinkedEntityWidgetData(item, null);
                    continue;
                }

                if (balance.GetDataOrNull<CraftDef>(id) is { } craft)
                {
                    yield return new LinkedEntityWidgetData(craft, null);
                }
            }
        }

        private static IEnumerable<LinkedEntityWidgetData> Listed(GameBalance balance, TechDef tech)
        {
            // The lists are walked in a fixed order (crafts, formulas, buildings, town buildings,
            // perks), which is the order the rows appear in.
            foreach (string id in tech.craftsAfterUnlock)
            {
                if (balance.GetDataOrNull<CraftDef>(id) is { } craft)
                {
                    yield return new LinkedEntityWidgetData(craft, null);
                }
            }

            foreach (string id in tech.alchemyFormulasAfterUnlock)
            {
                if (balance.GetDataOrNull<AlchemyFormulaDef>(id) is { } formula)
                {
                    yield return new LinkedEntityWidgetData(formula, null);
                }
            }

            foreach (string id in tech.buildingsAfterUnlock)
            {
                // A null building id is looked up as an empty string, so it yields no row.
                if (balance.GetDataOrNull<BuildingDef>(id ?? "") is { } building)
                {
                    yield return new LinkedEntityWidgetData(building, null, 1, false);
                }
            }

            foreach (string id in tech.townBuildingsAfterUnlock)
            {
                if (balance.GetDataOrNull<TownBuildingDef>(id) is { } building)
                {
                    yield return new LinkedEntityWidgetData(building, null);
                }
            }

            foreach (string id in tech.perksAfterUnlock)
            {
                // Hidden perks get no row even when the tech unlocks them.
                if (balance.GetDataOrNull<PerkDef>(id) is { } perk && !perk.isHidden)
                {
                    yield return new LinkedEntityWidgetData(perk, null);
                }
            }
        }
    }
}
