using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // What one overlay shows while it stands in for the model: where, what, and under what condition.
    internal sealed class TaldatiaStationOverlay
    {
        internal TaldatiaStationOverlay(TaldatiaFacing facing, TaldatiaModel model, TaldatiaLookCondition condition, bool replacesBase)
        {
            Facing = facing;
            Model = model;
            Condition = condition;
            ReplacesBase = replacesBase;
        }

        // The facing the overlay is drawn for.
        internal TaldatiaFacing Facing { get; }

        // The model shown.
        internal TaldatiaModel Model { get; }

        // What makes the overlay show.
        internal TaldatiaLookCondition Condition { get; }

        // Whether it replaces the base model of its facing.
        internal bool ReplacesBase { get; }
    }

    // The rules behind the look conditions, kept apart from the game so they can be tested on their own.
    internal static class TaldatiaLookRules
    {
        internal static void CheckId(string id, string what)
        {
            // Whitespace-only ids are refused too, not just null and empty ones.
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException($"A look condition needs a {what}.", nameof(id));
            }
        }

        internal static void CheckAtLeast(int atLeast)
        {
            // Zero is refused because a count of zero held items would make the condition
            // meaningless.
            if (atLeast < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(atLeast), $"A look condition that holds items needs at least 1. Got {atLeast}.");
            }
        }

        // What kind of event the library checks for each look condition.
        internal static ConditionalEventType EventFor(TaldatiaLookKind kind)
        {
            // HoldsItem and HoldsGroup are both checked as held items. Every kind not listed here,
            // including any added later, is checked as a parameter.
            switch (kind)
            {
                case TaldatiaLookKind.HoldsItem:
                case TaldatiaLookKind.HoldsGroup:
                    return ConditionalEventType.HOLDED_ITEMS;
                case TaldatiaLookKind.Resource:
                    return ConditionalEventType.RESOURCE;
                case TaldatiaLookKind.Crafting:
                    return ConditionalEventType.CRAFT_WP;
                default:
                    return ConditionalEventType.PARAM;
            }
        }

        // How the game reads each comparison.
        internal static ComparisonOperator OperatorFor(TaldatiaComparison comparison)
        {
            // Greater and any value not listed here map to GREATER.
            switch (comparison)
            {
                case TaldatiaComparison.Less:
                    return ComparisonOperator.LESS;
                case TaldatiaComparison.LessOrEqual:
                    return ComparisonOperator.LESS_OR_EQUAL;
                case TaldatiaComparison.Equal:
                    return ComparisonOperator.EQUAL;
                case TaldatiaComparison.GreaterOrEqual:
                    return ComparisonOperator.GREATER_OR_EQUAL;
                default:
                    return ComparisonOperator.GREATER;
            }
        }

        // Whether something shows while the condition is false; the base model reads it the other way round.
        internal static bool ShowsWhenFalse(TaldatiaLookCondition condition, bool forBase)
        {
            // Works as an exclusive-or. If the condition is not inverted, an overlay shows when it
            // is true and the base when it is false. If it is inverted, both flip.
            return condition.IsInverted != forBase;
        }

        // The offset that lines the overlay's centre up with the base model's, turning pixels into units.
        // Without both centres there is nothing to line up.
        internal static Vector3 AlignmentOffset(Vector2? overlayCenter, Vector2? baseCenter)
        {
            if (overlayCenter == null || baseCenter == null)
            {
                return Vector3.zero;
            }

            var overlay = overlayCenter.Value;
            var baseValue = baseCenter.Value;
            // Pixels become units at 50 across and 40 deep, and the overlay's y becomes depth z
            // with height left at zero. An overlay centred at (110, 60) over a base at (60, 20)
            // moves by (1, 0, 1).
            return new Vector3((overlay.x - baseValue.x) / TaldatiaBuiltModel.PixelsAcross, 0f, (overlay.y - baseValue.y) / TaldatiaBuiltModel.PixelsDeep);
        }

        internal static string FindProblem(
            IReadOnlyCollection<(TaldatiaFacing Facing, bool ReplacesBase)> overlays,
            IReadOnlyCollection<TaldatiaFacing> drawn,
            IReadOnlyDictionary<TaldatiaFacing, TaldatiaFacing> mirrored)
        {
            foreach (var overlay in overlays)
            {
                var facing = overlay.Facing;
                // The flipped-copy check comes before the drawn check, so a facing that is both
                // gets the more specific message. Only the first problem found is returned. An
                // empty list gives null.
                if (mirrored.TryGetValue(facing, out var source))
                {
                    return $"A model shown for {facing} has no place, since {facing} is a flipped copy of {source}. Give it to {source} and it shows on both.";
                }

                if (!drawn.Contains(facing))
                {
                    // The Model facing is named "Model" in the hint because that is the call that
                    // draws it.
                    return $"A model shown for {facing} has no place, since the station has no {facing} facing. Call {(facing == TaldatiaFacing.Down ? "Model" : facing.ToString())} first.";
                }
            }

            // Only overlays that replace the base can clash. Any number that don't replace it may
            // share a facing.
            var group = overlays
                .Where(overlay => overlay.ReplacesBase)
                .GroupBy(overlay => overlay.Facing)
                .FirstOrDefault(group => group.Count() > 1);
            if (group != null)
            {
                return $"More than one model replaces the base model of {group.Key}, and they would fight over it.";
            }

            return null;
        }
    }

    // One place on a station where a piece of its own can be put, measured against the station's footprint.
    internal sealed class TaldatiaStationSlot
    {
        internal TaldatiaStationSlot(TaldatiaFacing facing, string id, Vector3 position, Vector3 size)
        {
            Facing = facing;
            Id = id;
            Position = position;
            Size = size;
        }

        // The facing the slot belongs to.
        internal TaldatiaFacing Facing { get; }

        // The slot's id.
        internal string Id { get; }

        // Where its centre stands, measured from the middle of the station's footprint.
        internal Vector3 Position { get; }

        // How big it is.
        internal Vector3 Size { get; }
    }

    // The rules a slot lands by, kept apart from the game so they can be tested on their own.
    internal static class TaldatiaSlotRules
    {
        // The size of a build cell across and deep; a slot has to come out to a whole number of them.
        internal const float CellAcross = 0.32f;
        internal const float CellDeep = 0.3f;

        // The height an area is laid at.
        internal const float AreaHeight = 0.01f;

        // How close, as a fraction of a cell, a slot has to come out to a whole number of cells.
        private const float _tolerance = 0.01f;

        internal static void CheckId(string slotId)
        {
            if (string.IsNullOrWhiteSpace(slotId))
            {
                throw new ArgumentException("A slot needs an id.", nameof(slotId));
            }
        }

        internal static void CheckSize(Vector3 size)
        {
            // Height is not checked, because areas are laid flat at AreaHeight.
            if (size.x <= 0 || size.z <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(size), $"A slot needs a width and depth above zero. Got {size}.");
            }
        }

        // Whether each slot has a facing to stand on and lands on the build grid, with its corner a whole
        // number of cells from the corner of the station's footprint and its width and depth whole cells too.
        internal static string FindProblem<TModel>(
            IReadOnlyCollection<TaldatiaStationSlot> slots,
            IReadOnlyList<TaldatiaSide<TModel>> sides) where TModel : class
        {
            foreach (var slot in slots)
            {
                var side = sides.FirstOrDefault(candidate => candidate.Facing == slot.Facing);
                if (side == null)
                {
                    return $"Slot {slot.Id} has no place, since the station has no {slot.Facing} facing. Call {(slot.Facing == TaldatiaFacing.Down ? "Model" : slot.Facing.ToString())} first.";
                }

                // This is checked before size and position, so a slot on a flipped facing always
                // gets this message, whatever its measurements.
                if (side.MirrorOf is TaldatiaFacing source)
                {
                    return $"Slot {slot.Id} for {slot.Facing} has no place, since {slot.Facing} is a flipped copy of {source}. Give it to {source} and it shows on both.";
                }

                // Size is checked before the corner because a corner can only be snapped sensibly
                // once the size is whole.
                if (!IsWhole(slot.Size.x, CellAcross) || !IsWhole(slot.Size.z, CellDeep))
                {
                    return $"Slot {slot.Id} is {slot.Size.x:0.###} by {slot.Size.z:0.###}, which isn't whole build cells. Make it a multiple of {CellAcross} across and {CellDeep} deep, the same as the station that goes in it.";
                }

                // Position is measured from the footprint's middle, but the grid starts at its
                // corner. So both are turned into a corner offset before checking against whole
                // cells.
                var across = Corner(slot.Position.x, slot.Size.x, side.Size.x);
                var along = Corner(slot.Position.z, slot.Size.z, side.Size.z);
                if (!IsWhole(across, CellAcross) || !IsWhole(along, CellDeep))
                {
                    var snapped = Snap(slot.Position, slot.Size, side.Size);
                    return $"Slot {slot.Id} at ({slot.Position.x:0.###}, {slot.Position.z:0.###}) is off the build grid, since its corner has to sit a multiple of {CellAcross} across and {CellDeep} deep from the corner of the station's footprint. The nearest spot is ({snapped.x:0.###}, {snapped.z:0.###}).";
                }

                var mirrored = sides.FirstOrDefault(candidate => candidate.MirrorOf == slot.Facing);
                // A flipped facing measures the slot's corner from the other edge, which is width
                // - corner - size. That stays on the grid only if the width is a whole number of
                // cells too, even when the corner and size already are.
                if (mirrored != null && !IsWhole(side.Size.x, CellAcross))
                {
                    return $"Slot {slot.Id} lands off the build grid on the flipped {mirrored.Facing} facing, since {slot.Facing} is {side.Size.x:0.###} wide. Make its width a multiple of {CellAcross}.";
                }
            }

            return null;
        }

        internal static bool IsWhole(float length, float cell)
        {
            var cells = length / cell;
            // The tolerance is in cells, not units, so it scales with the cell size. 0.643 across
            // is 2.009 cells and passes. 0.65 is about 2.03 cells and fails.
            return Math.Abs(cells - Math.Round(cells)) < _tolerance;
        }

        // Where a slot would have to centre for its corner to land a whole number of build cells from the
        // corner of the footprint, keeping its height.
        internal static Vector3 Snap(Vector3 position, Vector3 size, Vector3 footprint)
        {
            return new Vector3(SnapAxis(position.x, size.x, footprint.x, CellAcross), position.y, SnapAxis(position.z, size.z, footprint.z, CellDeep));
        }

        // Where a span's corner sits, measured from the corner of the footprint it is centred on.
        private static float Corner(float center, float size, float footprint)
        {
            // A slot centred at 0, 0.64 wide, on a 1.28-wide footprint, has its corner at 0 - 0.32
            // + 0.64 = 0.32. That is one cell across.
            return center - size / 2f + footprint / 2f;
        }

        private static float SnapAxis(float center, float size, float footprint, float cell)
        {
            // Rounds the corner to the nearest whole cell, then turns it back into a centre. For a
            // slot 0.32 wide at 0.1 on a 0.96 footprint, the corner 0.42 is 1.3125 cells. That
            // rounds to 1, so the centre becomes 0.
            var cells = (float)Math.Round(Corner(center, size, footprint) / cell);
            return cells * cell - footprint / 2f + size / 2f;
        }
    }

    // The rules a build limit is read by, kept apart from the game so they can be tested on their own.
    internal static class TaldatiaStationLimitRules
    {
        // The name the counting function is called by.
        internal const string CountFunction = "TaldatiaCount";

        internal static void Validate(int max)
        {
            // A limit of zero would forbid the build altogether, so the lowest allowed is one.
            if (max < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(max), $"A build limit has to be at least 1. Got {max}.");
            }
        }

        // An expression that counts the listed objects through the counting function.
        internal static string CurrentExpression(params string[] objectIds)
        {
            // Each id is wrapped in double quotes and the ids are joined with ", ". So ("a", "b")
            // gives TaldatiaCount("a", "b"), and no ids gives TaldatiaCount().
            return CountFunction + "(" + string.Join(", ", objectIds.Select(id => "\"" + id + "\"")) + ")";
        }
    }

    // The rules a station build is laid by, kept apart from the game so they can be tested on their own.
    internal static class TaldatiaStationRules
    {
        // The stock building desk.
        internal const string DefaultBuildDesk = "builder_yard";

        // The base game's template a new station is made of when none of its own fits.
        internal const string DefaultStationTemplate = "woodworking_workbench_1";

        // The base game's template a new extension is made of when none of its own fits.
        internal const string DefaultExtensionTemplate = "tool_rack";

        // The reach a station is given when none is named.
        internal const float DefaultReach = 0.64f;

        // When an item held overhead can be put in, and when one can be taken back out.
        internal const string HoldPutCondition = "PlayerHasOvrhdAndCanInsert() && IsNotCraftingNow()";
        /// <summary>
        /// Taking an item out only looks for the "zombie" group. An overhead item from any other
        /// group can be put in but not taken back by this condition.
        /// </summary>
        internal const string HoldTakeCondition = "NoOvhdItem() && HasItemInInvByGroup(\"zombie\") && IsNotCraftingNow()";

        // Putting the overhead item in, which locks the building against removal.
        internal static readonly string[] HoldPut = new[] { "InsertOvrhdItem()", "SetWGOPar(\"lock_building_removal\", 1)" };

        // Taking the item back out, which unlocks removal again.
        internal static readonly string[] HoldTake = new[] { "TakeOvrhdItemByGroup(\"zombie\")", "SetWGOPar(\"lock_building_removal\", 0)" };

        // The id of a station's place.
        internal static string SiteId(string stationId)
        {
            return stationId + "_place";
        }

        // The id of the building made from a placed object.
        internal static string BuildingId(string placedId)
        {
            return placedId + "_p";
        }

        // The id of the removal of a world object.
        internal static string RemovalId(string worldObjectId)
        {
            return worldObjectId + "_r";
        }

        // The key a description is read under.
        internal static string DescriptionKey(string key)
        {
            return key + "_d";
        }

        // The template a station is made of: the given one when the game has its building and both
        // removals, otherwise the default.
        internal static string BuildFamily(string behaviorTemplateId, Func<string, bool> hasBuilding)
        {
            // For a template "x", the game must have "x_place_p", "x_r" and "x_place_r". If any
            // one is missing, the default template is used, and All stops at the first missing id.
            var placeId = BuildingId(SiteId(behaviorTemplateId));
            var familyId = new[] { placeId, RemovalId(behaviorTemplateId), RemovalId(SiteId(behaviorTemplateId)) };
            return familyId.All(hasBuilding) ? behaviorTemplateId : DefaultStationTemplate;
        }

        // The template an extension is made of: the given one when the game has its building, otherwise
        // the default.
        internal static string ExtensionFamily(string templateId, Func<string, bool> hasBuilding)
        {
            return hasBuilding(BuildingId(templateId)) ? templateId : DefaultExtensionTemplate;
        }

        // Half of each amount of a cost, rounded down, leaving out what comes to nothing.
        internal static List<(string, int)> HalfRefund(IEnumerable<(string Name, int Amount)> cost)
        {
            // Integer division rounds toward zero. An amount of 5 refunds 2, and an amount of 1
            // refunds 0, which Refund then drops. A negative amount stays negative or becomes 0,
            // and is dropped either way.
            return Refund(cost.Select(item => (item.Name, item.Amount / 2)));
        }

        internal static List<(string, int)> Refund(IEnumerable<(string Name, int Amount)> refund)
        {
            // Only amounts above zero are kept, and their order stays as given.
            return refund.Where(item => item.Amount > 0).ToList();
        }

        // The area a build shows under: the one given, else the template's own when the template is sold
        // at the same desk, else none.
        internal static string BuildArea(string buildDeskId, string areaId, IReadOnlyList<string> templateBuildDesks, string templateArea)
        {
            // Only a null area falls back to the template. An area given as an empty string is
            // kept as it is. The template's area is used only when its desk list holds this exact
            // desk id.
            return areaId ?? (templateBuildDesks.Contains(buildDeskId) ? templateArea : "");
        }

        // The texts of a station, under the ids of the station, its place and its building, with the
        // description under the building's description key.
        internal static Dictionary<string, string> StationTexts(string id, string name, string description)
        {
            var buildingId = BuildingId(SiteId(id));
            // The station's own id, its place id and the place's building id all get the same
            // name. Only the building gets the description, under "<id>_place_p_d".
            return Texts((id, name), (SiteId(id), name), (buildingId, name), (DescriptionKey(buildingId), description));
        }

        internal static Dictionary<string, string> ExtensionTexts(string id, string name, string description)
        {
            var buildingId = BuildingId(id);
            // An extension has no place, so only its own id and its building id "<id>_p" are
            // named.
            return Texts((id, name), (buildingId, name), (DescriptionKey(buildingId), description));
        }

        // Collects the texts under the ids they are read by, leaving out any that are empty.
        internal static Dictionary<string, string> Texts(params (string Id, string Text)[] texts)
        {
            var result = new Dictionary<string, string>();
            foreach (var (id, text) in texts)
            {
                // A null or empty text leaves its id out of the result altogether. If the same id
                // comes twice, the later text wins.
                if (!string.IsNullOrEmpty(text))
                {
                    result[id] = text;
                }
            }

            return result;
        }
    }
}
