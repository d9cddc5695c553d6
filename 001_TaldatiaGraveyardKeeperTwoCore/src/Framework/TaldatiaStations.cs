using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Adds a built station, with a model for each side, a build order and an order that takes it down again.
    /// Build one with TaldatiaStation, then add it with Add below.
    /// </summary>
    internal static class TaldatiaStations
    {
        /// <summary>
        /// Puts the station in the game. That covers its texts, its model on each side, a copy of its template object, its build order and the order
        /// that takes it down. Unless it builds straight into a slot or skips construction, a construction site is added as well, and it turns into
        /// the station once it is done. The refund is half the cost unless one is given. Throws when the sides, overlays or slots don't fit together.
        /// </summary>
        /// <param name="station">What to build from.</param>
        /// <returns>Yours to undo.</returns>
        internal static IDisposable Add(TaldatiaStationBuilder station)
        {
            if (station.StationModel == null)
                throw new InvalidOperationException("Station " + station.Id + " needs a model. Call Model on the builder.");
            var sides = station.Sides;
            var overlays = station.Overlays.Select(overlay => (overlay.Facing, overlay.ReplacesBase)).ToList();
            var drawn = new List<TaldatiaFacing>();
            drawn.AddRange(from side in sides where !side.MirrorOf.HasValue select side.Facing);
            var problem = TaldatiaLookRules.FindProblem(overlays, drawn, sides.Where(side => side.MirrorOf.HasValue).ToDictionary(side => side.Facing, side => side.MirrorOf.Value));
            if (problem != null)
                throw new InvalidOperationException("Station " + station.Id + ". " + problem);

            var slotProblem = TaldatiaSlotRules.FindProblem(station.Slots, sides);
            if (slotProblem != null)
                throw new InvalidOperationException("Station " + station.Id + ". " + slotProblem);

            var intoSlot = station.InSlotId;
            if (intoSlot != null && sides.Any(side => side.Site != null))
                throw new InvalidOperationException("Station " + station.Id + " builds into slot " + intoSlot + ", where it goes down finished with no construction site. Leave out its site.");

            // A station that builds into a slot always goes down finished, so it skips the site
            // even when SkipsConstruction is false.
            var skipsConstruction = station.SkipsConstruction || station.InSlotId != null;
            var id = station.Id;
            var siteId = TaldatiaStationRules.SiteId(id);
            var buildingId = TaldatiaStationRules.BuildingId(siteId);
            var cost = station.CostItems.ToList();
            // An explicit refund list wins, even an empty one; only a null list falls back to half
            // the cost.
            var refund = station.RefundItems != null ? TaldatiaStationRules.Refund(station.RefundItems) : TaldatiaStationRules.HalfRefund(cost);
            var undo = new List<IDisposable>();
            AddTexts(undo, TaldatiaStationRules.StationTexts(id, station.Name, station.Description));
            undo.Add(TaldatiaModels.AddStation(id, sides, station.DockGap, station.HasZombieSpot, station.Overlays, station.Slots));
            if (station.HasZombieSpot)
                undo.Add(TaldatiaZombieSpots.Register(id, station.ZombieTakesOrders));
            // SiteSides adds the undo for each new construction site it creates, so those undo
            // entries come before the site model's own.
            if (!skipsConstruction)
                undo.Add(TaldatiaModels.AddStation(siteId, SiteSides(id, sides, undo), TaldatiaPartShape.SiteDockDistance(station.DockGap)));
            // The template is read through a function of the balance, so the copy is made from
            // whatever the template id names when the balance is loaded.
            undo.Add(TaldatiaBalance.AddCopy<WGODef>(balance => station.TemplateId, id, (_, def) =>
            {
                // An empty icon id keeps the template's icon; the same rule holds for the build
                // order's icon.
                if (station.IconId.Length > 0) def.craftIconId = station.IconId;
                if (station.ClearsFuel)
                {
                    def.fuelItemId = "";
                    def.fuelItemId2 = "";
                }
                if (station.ExtensionIds != null) def.attachedWorkbenchExtensionIds = station.ExtensionIds.ToList();
                if (station.TalentId != null) def.talent = station.TalentId;
                if (station.AllowsZombie.HasValue) def.canInsertZombie = station.AllowsZombie.Value;
                if (station.ToolType.HasValue) def.toolAction = new ToolAction { actionableTool = station.ToolType.Value };
                if (station.CraftSlotCount.HasValue) def.craftInventorySize = station.CraftSlotCount.Value;
                if (station.StorageSlotCount.HasValue) def.inventorySize = station.StorageSlotCount.Value;
                if (station.IsAutomatic.HasValue)
                {
                    def.isAutoCrafter = station.IsAutomatic.Value;
                    // The tick duration is only applied together with IsAutomatic; set alone it is
                    // ignored.
                    if (station.AutoTickDuration.HasValue) def.autocraftTickDuration = TaldatiaExpression.Number(station.AutoTickDuration.Value);
                }
                if (station.ActionSound != null) def.sfxOnActionTick = station.ActionSound;
                // HoldZombie runs after the slot, auto and handler settings above, so it overrides
                // inventorySize and isAutoCrafter; EditStation runs last and can override
                // anything.
                if (station.HoldsZombieItem) HoldZombie(def);
                // The check reads the handler after HoldZombie may have changed it, so a held
                // zombie's handler is the one warned about.
                if (station.HasZombieSpot && !TaldatiaZombieSpotRules.HandlerSeatsAtPoint(def.interactionType))
                    TaldatiaCorePlugin.Logger.LogWarning("TaldatiaStations|" + id + " has a zombie spot but is based on " + station.TemplateId +
                        ", whose handler never seats a zombie there. Base it on zombie_supplier_station.");
                station.EditStation?.Invoke(def);
            }));
            if (!skipsConstruction)
                undo.Add(TaldatiaBalance.AddCopy<WGODef>(balance => TaldatiaStationRules.SiteId(BuildFamily(balance)), siteId, (_, site) =>
                {
                    // When the site is finished it turns into the station itself.
                    site.replaceToWgoOnDie = TaldatiaExpression.PureText(id);
                    // Zeroing the tech points means finishing the site grants no red, green or
                    // blue tech.
                    site.techRed = site.techGreen = site.techBlue = 0;
                }));
            // With no site the order places the station directly; otherwise it places the site,
            // while the preview always shows the finished station.
            undo.Add(AddBuilding(balance => TaldatiaStationRules.BuildingId(TaldatiaStationRules.SiteId(BuildFamily(balance))), buildingId, skipsConstruction ? id : siteId, id, station.BuildDeskId, station.AreaId, cost, station.IconId, station.TechId, station.TabId, station.BuildLimit, station.InSlotId));
            undo.Add(AddRemoval(balance => TaldatiaStationRules.RemovalId(BuildFamily(balance)), TaldatiaStationRules.RemovalId(id), id, station.BuildDeskId, refund));
            // Removing an unfinished site gives back the full cost, not the refund, since nothing
            // was built from it yet.
            if (!skipsConstruction)
                undo.Add(AddRemoval(balance => TaldatiaStationRules.RemovalId(TaldatiaStationRules.SiteId(BuildFamily(balance))), TaldatiaStationRules.RemovalId(siteId), siteId, station.BuildDeskId, cost));
            return TaldatiaUndo.All(undo);

            // The family is worked out per balance, from which building ids exist, so it is looked
            // up each time a copy is made rather than once.
            string BuildFamily(GameBalance balance) => TaldatiaStationRules.BuildFamily(station.TemplateId, building => HasBuilding(balance, building));
        }

        /// <summary>
        /// Adds an extension for a station to the game. That covers its texts and model, a copy of its template object, its build order and the
        /// order that takes it down again.
        /// </summary>
        /// <param name="extension">What to build from.</param>
        /// <returns>Yours to undo.</returns>
        internal static IDisposable AddExtension(TaldatiaExtensionBuilder extension)
        {
            var model = extension.ExtensionModel ?? throw new InvalidOperationException("Extension " + extension.Id + " needs a model. Call Model on the builder.");
            var id = extension.Id;
            var cost = extension.CostItems.ToList();
            var refund = extension.RefundItems != null ? TaldatiaStationRules.Refund(extension.RefundItems) : TaldatiaStationRules.HalfRefund(cost);
            var undo = new List<IDisposable>();
            AddTexts(undo, TaldatiaStationRules.ExtensionTexts(id, extension.Name, extension.Description));
            undo.Add(TaldatiaModels.AddExtension(id, model, extension.Size, extension.ReachDistance));
            undo.Add(TaldatiaBalance.AddCopy<WGODef>(_ => extension.TemplateId, id, (_, def) =>
            {
                if (extension.IconId.Length > 0) def.craftIconId = extension.IconId;
                extension.EditExtension?.Invoke(def);
            }));
            // Extensions get no tab and no build limit; the placed and previewed object are both
            // the extension.
            undo.Add(AddBuilding(balance => TaldatiaStationRules.BuildingId(ExtensionFamily(balance)), TaldatiaStationRules.BuildingId(id), id, id, extension.BuildDeskId, extension.AreaId, cost, extension.IconId, extension.TechId, null, null, extension.InSlotId));
            undo.Add(AddRemoval(balance => TaldatiaStationRules.RemovalId(ExtensionFamily(balance)), TaldatiaStationRules.RemovalId(id), id, extension.BuildDeskId, refund));
            return TaldatiaUndo.All(undo);

            string ExtensionFamily(GameBalance balance) => TaldatiaStationRules.ExtensionFamily(extension.TemplateId, building => HasBuilding(balance, building));
        }

        /// <summary>
        /// Returns the sides the construction site draws, one per side. A side without a site of its own gets a new construction site. A mirrored
        /// side wears its base side's site. What goes in is added to the undo list.
        /// </summary>
        private static List<TaldatiaSide<TaldatiaModel>> SiteSides(string id, IReadOnlyList<TaldatiaSide<TaldatiaModel>> sides, List<IDisposable> undo)
        {
            var models = new Dictionary<TaldatiaFacing, TaldatiaModel>();
            foreach (var side in sides.Where(side => !side.MirrorOf.HasValue))
            {
                // The down side keeps the plain id; other sides add their facing name, so each
                // drawn side gets its own site id.
                var siteId = side.Facing == TaldatiaFacing.Down ? id : id + side.Facing;
                if (side.Site == null)
                {
                    var (model, done) = TaldatiaConstructionSite.Create(siteId, side.Size);
                    undo.Add(done);
                    models[side.Facing] = model;
                }
                else
                    models[side.Facing] = side.Site;
            }
            // Mirrored sides look up their base side's site, so a base side must be among the
            // sides passed in or the lookup throws.
            return sides.Select(side => new TaldatiaSide<TaldatiaModel>(side.Facing, models[side.MirrorOf ?? side.Facing], side.Size, side.MirrorOf)).ToList();
        }

        /// <summary>
        /// Changes a copied handler so it holds a zombie. It gets one inventory slot that takes only zombies, plus buttons to put one in and to take
        /// it out.
        /// </summary>
        /// <param name="def">The copy to change.</param>
        private static void HoldZombie(WGODef def)
        {
            def.interactionType = WGODef.InteractionType.AddItemFromPlayerHands;
            // The held zombie works as an auto crafter in a single slot that takes only the zombie
            // group.
            def.isAutoCrafter = true;
            def.inventorySize = 1;
            def.inventoryWhiteList = new WhiteListItemFilter { groupsIds = new List<string>(1) { "zombie" } };
            def.customInteraction = HoldInteraction(TaldatiaStationRules.HoldPutCondition, TaldatiaStationRules.HoldPut, "hint_put");
            def.customInteraction2 = HoldInteraction(TaldatiaStationRules.HoldTakeCondition, TaldatiaStationRules.HoldTake, "hint_take");
        }

        /// <summary>Builds a custom interaction button that shows the hint's label and runs the expressions in order when it's clicked.</summary>
        /// <param name="condition">When the button shows.</param>
        /// <param name="execution">What it does, in order, when it's clicked.</param>
        /// <param name="hint">The hint whose label the button shows.</param>
        /// <returns>The interaction.</returns>
        private static CustomInteraction HoldInteraction(string condition, IEnumerable<string> execution, string hint) =>
            new CustomInteraction
            {
                condition = TaldatiaExpression.Formula(condition),
                execution = execution.Select(TaldatiaExpression.Formula).ToList(),
                hint = hint
            };

        private static bool HasBuilding(GameBalance balance, string buildingId) => balance.GetDataOrNull<BuildingDef>(buildingId) != null;
        private static void AddTexts(List<IDisposable> undo, Dictionary<string, string> texts) { if (texts.Count > 0) undo.Add(TaldatiaLocale.Add(texts)); }

        /// <summary>
        /// Adds a copied build order under its own id. It sets what the order places and previews, the desk it is built at, and its build area or the
        /// slot it builds into. It also sets its cost and icon, plus its tab, build limit and unlocking tech when these are given.
        /// </summary>
        private static IDisposable AddBuilding(Func<GameBalance, string> templateOf, string id, string placedId, string previewId, string buildDeskId, string areaId, IReadOnlyList<(string Id, int Amount)> cost, string iconId, string techId, string tabId = null, int? limit = null, string slotId = null)
        {
            var build = TaldatiaBalance.AddCopy<BuildingDef>(templateOf, id, (_, building) =>
            {
                if (tabId != null) building.tab = tabId;
                // The area is worked out from the template's desk list and area before both are
                // overwritten below; swapping the order would read the new values.
                var buildAreaId = TaldatiaStationRules.BuildArea(buildDeskId, areaId, building.buildsIn, building.customBuildAreaId ?? "");
                building.wgoId = placedId;
                building.customWgoPlacePreview = previewId;
                building.buildsIn = new List<string> { buildDeskId };
                building.customBuildAreaId = buildAreaId;
                if (slotId != null)
                {
                    building.chooseCustomBuildAreaType = BuildingDef.BuildAreaChoosingType.ForceSlotBuildId;
                    // Building into a slot replaces the build area just set with the slot id.
                    building.customBuildAreaId = slotId;
                }
                building.isNeedsUnlock = techId != null;
                building.needItems = cost.Select(item => new NeedItemData(item.Id, item.Amount)).ToList();
                if (iconId.Length > 0) _buildResultIcon(building) = iconId;
                if (limit.HasValue) AddLimit(building, previewId, limit.Value);
            });
            // With a tech, undoing removes both the order and its tech grant.
            return techId != null ? TaldatiaUndo.All(new IDisposable[] { build, TaldatiaTechGrants.Building(techId, id) }) : build;
        }

        /// <summary>
        /// Adds a copied removal order under its own id. It sets the object the order takes down, the desk it is at and what it gives back.
        /// </summary>
        private static IDisposable AddRemoval(Func<GameBalance, string> templateOf, string id, string worldObjectId, string buildDeskId, IReadOnlyList<(string Id, int Amount)> refund) =>
            TaldatiaBalance.AddCopy<BuildingDef>(templateOf, id, (_, removal) =>
            {
                removal.wgoId = worldObjectId;
                removal.buildsIn = new List<string> { buildDeskId };
                // Only the fixed refund items are given back; the template's chance groups are
                // cleared so nothing random is added on top.
                removal.outputItems.chanceOutputItems = refund.Select(item => new ChanceOutputItem { id = item.Id, count = TaldatiaExpression.Number(item.Amount) }).ToList();
                removal.outputItems.groupChanceOutputItems.Clear();
            });

        /// <summary>
        /// Caps how many of the station and its construction site there are between them at once.
        /// </summary>
        private static void AddLimit(BuildingDef building, string stationId, int max)
        {
            building.limitMax = max;
            // The count covers the station and its site together, so a site still under
            // construction uses up the limit. A limit of 2 with one site and one station blocks a
            // third.
            building.currentLimitExpression = TaldatiaExpression.Formula(TaldatiaStationLimitRules.CurrentExpression(new[] { stationId, TaldatiaStationRules.SiteId(stationId) }));
        }

        /// <summary>
        /// The field is private on BuildingDef, so it is reached by name through Harmony.
        /// </summary>
        private static readonly AccessTools.FieldRef<BuildingDef, string> _buildResultIcon = AccessTools.FieldRefAccess<BuildingDef, string>("buildResultIcon");
    }
}
