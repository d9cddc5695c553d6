/*
 * Builds a hidden, persistent Unity template object for a custom game part from one or more side
 * descriptions, and serves it through Addressables under a WGO asset key. The constructor adds the
 * collider boxes, build-area slots and dock point, and CreateHandle adds the model visuals and
 * conditional overlays the first time it is called. RegisterBakedData writes collision rects, dock
 * points, zombie GD points and chunk bounds for each rotation state into the game's baked-data
 * collection. The game's private fields and methods are reached through Harmony field refs and
 * delegates. ReleaseFromWorld and Dispose return live instances to the pool and then remove the
 * pool entries, the loaded handle, the baked entry and the template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal sealed partial class TaldatiaPartPrefab : IDisposable
{
    /// <summary>
    /// Key is the prefix, the asset id and the suffix, so an asset id of "Foo" gives
    /// "Assets/AddressableAssets/WGOs/Foo.prefab".
    /// </summary>
    private const string _keyPrefix = "Assets/AddressableAssets/WGOs/";
    private const string _keySuffix = ".prefab";

    private readonly string _assetId;
    private readonly IReadOnlyList<TaldatiaPartPrefabSide> _sides;
    private readonly GameObject _template;
    private readonly DockPoint? _dockPoint;
    private readonly bool _zombieSpot;
    private readonly ConditionalDrawer? _drawer;
    /// <summary>
    /// Set once the visuals have been created, so repeated CreateHandle calls do not add the models
    /// a second time.
    /// </summary>
    private bool _hasVisual;
    /// <summary>
    /// Holds one root per non-mirrored facing. Mirrored sides reuse the root of the facing they
    /// mirror, so only rotatable parts fill this.
    /// </summary>
    private readonly Dictionary<TaldatiaFacing, GameObject> _sideRoots = new();

    internal TaldatiaPartPrefab(string assetId, IReadOnlyList<TaldatiaPartPrefabSide> sides, bool zombieSpot = false)
    {
        _assetId = assetId;
        _sides = sides;
        _zombieSpot = zombieSpot;
        Key = KeyFor(assetId);

        // The template stays inactive and survives scene loads for the lifetime of this object.
        // Dispose destroys it.
        _template = new GameObject(assetId);
        _template.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(_template);

        var part = _template.AddComponent<WgoPart>();
        // These private WgoPart lists are given fresh instances through field refs before the
        // boxes and dock point below are added to them.
        _cachedObjects3D(part) = new List<Object3D>();
        _interactableColliders(part) = new List<Collider>();
        _dockPoints(part) = new List<DockPoint>();

        // A part with more than one side gets a child root per facing. A single side puts its
        // boxes and slots directly under the template. Both paths read sides[0], so an empty list
        // throws.
        if (IsRotatable) AddSides(part);
        else
        {
            AddBoxes(sides[0].Shape, _template.transform, part);
            AddSlots(sides[0], _template.transform);
        }
        // The drawer exists only when some side has overlays, and AddOverlays relies on it through
        // the null-forgiving operator.
        if (sides.Any(side => side.Overlays.Count > 0))
            _drawer = _template.AddComponent<ConditionalDrawer>();

        // Only the first side's dock position creates the dock object. For rotatable parts
        // PlaceDock and RegisterSideData move this one transform to the other sides' positions.
        if (sides[0].Shape.DockPoint is not { } dock)
            return;
        var dockObject = new GameObject("DockPoint") { layer = TaldatiaPartShape.DockPointLayer };
        dockObject.transform.SetParent(_template.transform, false);
        dockObject.transform.localPosition = dock;
        var marker = dockObject.AddComponent<SphereCollider>();
        marker.isTrigger = true;
        marker.radius = sides[0].Shape.DockRadius;
        _dockPoint = dockObject.AddComponent<DockPoint>();
        _dockPoint.direction = Direction.RIGHT;
        _dockPoints(part).Add(_dockPoint);
    }

    internal string Key { get; }
    internal string AssetId => _assetId;
    private bool IsRotatable => _sides.Count > 1;

    internal static string KeyFor(string assetId) => _keyPrefix + assetId + _keySuffix;

    /// <summary>
    /// Visuals are attached lazily on the first call. Every call then wraps the same template in an
    /// already completed operation, so no real asset load takes place.
    /// </summary>
    internal AsyncOperationHandle<GameObject> CreateHandle()
    {
        if (!_hasVisual)
        {
            foreach (var side in _sides.Where(side => side.MirrorOf is null))
            {
                // Mirrored sides are skipped because their variation points at the source facing's
                // root, which already receives this visual.
                var parent = IsRotatable ? _sideRoots[side.Facing].transform : _template.transform;
                var visual = side.Model.Create(parent);
                // Colliders that come with the model are removed immediately, so only the shape's
                // boxes supply collision and interaction.
                foreach (var collider in visual.GetComponentsInChildren<Collider>(true))
                    UnityEngine.Object.DestroyImmediate(collider);
                AddOverlays(side, visual, parent);
            }
            _hasVisual = true;
        }
        return Addressables.ResourceManager.CreateCompletedOperation(_template, null);
    }

    /// <summary>
    /// Each overlay model is created hidden and shifted by the pixel-center offset between the
    /// overlay and the side model. It is then registered as a drawer rule under its condition. An
    /// overlay that replaces the base also adds a second rule for the base visual under the same
    /// condition, with the flag set to true.
    /// </summary>
    private void AddOverlays(TaldatiaPartPrefabSide side, GameObject baseVisual, Transform parent)
    {
        foreach (var overlay in side.Overlays)
        {
            var visual = overlay.Model.Create(parent);
            foreach (var collider in visual.GetComponentsInChildren<Collider>(true))
                UnityEngine.Object.DestroyImmediate(collider);
            visual.transform.localPosition += TaldatiaLookRules.AlignmentOffset(overlay.Model.PixelCenter, side.Model.PixelCenter);
            visual.SetActive(false);
            _drawer!.Rules.Add(TaldatiaConditionalLooks.Rule(overlay.Condition, visual, false));
            if (!overlay.ReplacesBase)
                continue;
            _drawer!.Rules.Add(TaldatiaConditionalLooks.Rule(overlay.Condition, baseVisual, true));
        }
    }

    /// <summary>
    /// Returns without any change when no baked-data collection is available. Otherwise it builds a
    /// fresh entry for this asset id and adds or updates it in the collection.
    /// </summary>
    internal void RegisterBakedData()
    {
        if (!TryGetBakedData(out var collection))
            return;
        var data = new WgoPartBakedData(_assetId);
        if (IsRotatable)
            RegisterSideData(data);
        else
        {
            // A single-sided part without a footprint bakes no collision rect and no dock data,
            // even if its shape has a dock point. The default state hash, built from null and -1,
            // keys these entries.
            if (_sides[0].Shape.FootprintRect is { } footprint)
            {
                var state = WgoPartData.GetStateHash(null, -1);
                data.SetCollisionBoundsRect(footprint, state);
                // The private lookup dictionary is set to null after writing, the same as in
                // RegisterSideData, so no copy built before these Set calls remains.
                _boundsRectCache(data) = null;
                if (_dockPoint != null)
                {
                    data.SetDockPointsData([new DockPointData.Baked(_dockPoint)], state);
                    _dockPointCache(data) = null;
                }
            }
        }
        if (_zombieSpot)
            BakeZombieSpots(data);
        var footprintBounds = ChunkBounds();
        // The same bounds, covering every side, are passed for both arguments.
        data.SetChunkBounds(new(footprintBounds, footprintBounds));
        collection.AddOrUpdate(data);
    }

    /// <summary>
    /// Moves the first dock point of a live rotated instance to the dock position of the side whose
    /// rotation index matches its data. It returns early for parts with no data, for unknown keys
    /// and for single-sided prefabs.
    /// </summary>
    internal static void PlaceDock(WgoPart part)
    {
        if (part.WgoPartData is null || !TaldatiaModels.TryGetPart(part.PooledAddressableKey, out var prefab) || !prefab.IsRotatable)
            return;
        var match = prefab._sides.FirstOrDefault(candidate => candidate.RotationIndex == part.WgoPartData.rotationIndex);
        if (match?.Shape.DockPoint is { } dock && part.DockPoints.Count > 0)
            part.DockPoints[0].transform.localPosition = dock;
    }

    private void AddSides(WgoPart part)
    {
        foreach (var side in _sides.Where(side => side.MirrorOf is null))
        {
            // Only the Down root starts active, which matches the variation flagged as default
            // below.
            var root = new GameObject($"Side{side.RotationIndex}");
            root.transform.SetParent(_template.transform, false);
            root.SetActive(side.Facing == TaldatiaFacing.Down);
            AddBoxes(side.Shape, root.transform, part);
            AddSlots(side, root.transform);
            _sideRoots[side.Facing] = root;
        }
        // Every side gets a variation, mirrored ones included. A mirrored side points at its
        // source facing's root with mirror set. A MirrorOf facing that has no non-mirrored side
        // throws on the dictionary lookup.
        foreach (var side in _sides)
            part.Variations.Add(new()
            {
                variationId = "",
                rotationIndex = side.RotationIndex,
                gameObject = _sideRoots[side.MirrorOf ?? side.Facing],
                mirror = side.MirrorOf is not null,
                isDefault = side.Facing == TaldatiaFacing.Down,
                customEvents = [],
            });
    }

    /// <summary>
    /// Bakes each rotation under the hash built from an empty string and the rotation index. The
    /// collision rect comes from the side's own shape, but the dock comes from the mirrored source
    /// shape when there is one. The shared dock transform is moved to each side's position while
    /// its baked entry is built, and is then put back at the first side's position, where the
    /// constructor placed it.
    /// </summary>
    private void RegisterSideData(WgoPartBakedData data)
    {
        foreach (var side in _sides)
        {
            var hash = WgoPartData.GetStateHash("", side.RotationIndex);
            if (side.Shape.FootprintRect is { } footprint)
                data.SetCollisionBoundsRect(footprint, hash);
            // First throws when no side has the mirrored facing.
            var source = side.MirrorOf is { } mirrorOf ? _sides.First(candidate => candidate.Facing == mirrorOf).Shape : side.Shape;
            if (_dockPoint != null && source.DockPoint is { } dock)
            {
                _dockPoint.transform.localPosition = dock;
                data.SetDockPointsData([new DockPointData.Baked(_dockPoint)], hash);
            }
        }
        if (_dockPoint != null && _sides[0].Shape.DockPoint is { } restingDock)
            _dockPoint.transform.localPosition = restingDock;
        _boundsRectCache(data) = null;
        _dockPointCache(data) = null;
    }

    /// <summary>
    /// Adds one zombie porter GD point for each side that has a dock point, placed at that dock and
    /// given the direction for that facing. For a rotatable part the Down side is also stored under
    /// the default state hash, so a state without a rotation still finds a point.
    /// </summary>
    private void BakeZombieSpots(WgoPartBakedData data)
    {
        foreach (var side in _sides)
        {
            if (side.Shape.DockPoint is not { } local)
                continue;
            var point = new WgoPartBakedData.GDPointBakedData
            {
                id = "zombie_porter_station_gd_point",
                customTag = "",
                direction = TaldatiaZombieSpotRules.DirectionFor(side.Facing),
                localPosition = local,
                transitToGdPointId = "",
                worldIdToTransit = "",
                enabled = true,
            };
            // Example: a rotatable side with RotationIndex 2 uses the hash of ("", 2), and a
            // single-sided part uses the hash of (null, -1).
            var hash = IsRotatable ? WgoPartData.GetStateHash("", side.RotationIndex) : WgoPartData.GetStateHash(null, -1);
            data.SetGDPointsBakedData(new(1) { point }, hash);
            if (IsRotatable && side.Facing == TaldatiaFacing.Down)
                data.SetGDPointsBakedData(new(1) { point }, WgoPartData.GetStateHash(null, -1));
        }
    }

    /// <summary>
    /// Unions the chunk bounds of all sides, so a rotated part with uneven sides still fits inside
    /// one box. A sides list with one entry returns just that entry's bounds.
    /// </summary>
    private Bounds ChunkBounds()
    {
        var bounds = _sides[0].Shape.ChunkBounds(_sides[0].Model.LocalBounds);
        foreach (var side in _sides.Skip(1))
            bounds.Encapsulate(side.Shape.ChunkBounds(side.Model.LocalBounds));
        return bounds;
    }

    /// <summary>
    /// Every box becomes a collider under the given parent, and only boxes on the interact layer
    /// are also recorded as interactable on the part.
    /// </summary>
    private void AddBoxes(TaldatiaPartShape shape, Transform parent, WgoPart part)
    {
        foreach (var box in shape.Boxes)
        {
            var collider = AddBox(box, parent);
            if (box.Layer == TaldatiaPartShape.InteractLayer)
                _interactableColliders(part).Add(collider);
        }
    }

    /// <summary>
    /// Each slot becomes a flat trigger build area on the ground. Y is forced to 0 and the height
    /// to 0.01, so for example a slot of size (1, 5, 2) becomes a 1 by 0.01 by 2 box. A side with
    /// no slots gets no "BuildAreas" object.
    /// </summary>
    private static void AddSlots(TaldatiaPartPrefabSide side, Transform parent)
    {
        if (side.Slots.Count is 0)
            return;
        var root = new GameObject("BuildAreas");
        root.transform.SetParent(parent, false);
        foreach (var slot in side.Slots)
        {
            var slotObject = new GameObject(slot.Id) { layer = TaldatiaPartShape.BuildAreaLayer };
            slotObject.transform.SetParent(root.transform, false);
            slotObject.transform.localPosition = new Vector3(slot.Position.x, 0f, slot.Position.z);
            var collider = slotObject.AddComponent<BoxCollider>();
            collider.size = new Vector3(slot.Size.x, 0.01f, slot.Size.z);
            collider.isTrigger = true;
            var buildArea = slotObject.AddComponent<BuildArea>();
            _buildAreaId(buildArea) = slot.Id;
            _buildAreaCollider(buildArea) = collider;
            buildArea.foprceShowAsBuffAreaForPointerPlacement = true;
        }
    }

    /// <summary>
    /// Calls the game's private RefreshVisuals with false. A null wgo is ignored.
    /// </summary>
    internal static void Redraw(Wgo? wgo)
    {
        if (wgo != null)
            _refreshVisuals(wgo, false);
    }

    /// <summary>
    /// Reads each renderer's current property block into the shared block before setting the tint,
    /// so properties already set on the renderer are kept. Renderers other than MeshRenderer and
    /// SkinnedMeshRenderer are skipped.
    /// </summary>
    internal static void Tint(WgoPart part, Color color, float amount)
    {
        foreach (var renderer in part.GetComponentsInChildren<Renderer>(true))
        {
            if (renderer is not MeshRenderer and not SkinnedMeshRenderer)
                continue;
            renderer.GetPropertyBlock(_tintBlock);
            _tintBlock.SetColor(Object3DMesh.matIdSelectionTintColor, color);
            _tintBlock.SetFloat(Object3DMesh.matIdSelectionTintAmount, amount);
            renderer.SetPropertyBlock(_tintBlock);
        }
    }

    /// <summary>
    /// Searches all Wgo objects, inactive ones included. Each one whose parts are loaded and that
    /// uses this key has its visual bindings torn down and its parts returned to the pool, and is
    /// marked as unloaded. The returned list lets a caller load those objects again. Outside a game
    /// the list is empty.
    /// </summary>
    internal List<Wgo> ReleaseFromWorld()
    {
        var released = new List<Wgo>();
        if (!TaldatiaGame.IsInGame)
            return released;
        foreach (var wgo in UnityEngine.Object.FindObjectsByType<Wgo>(FindObjectsInactive.Include, FindObjectsSortMode.None))
        {
            if (!_partsLoaded(wgo) || !Draws(wgo))
                continue;
            _deInitVisualBindings(wgo);
            _releasePartsToPool(wgo);
            _partsLoaded(wgo) = false;
            released.Add(wgo);
        }
        return released;
    }

    /// <summary>
    /// Drops this asset's baked entry first. In game it then destroys the pooled instances under
    /// Key and releases the stored handle when it is valid. The template is destroyed last in every
    /// case.
    /// </summary>
    public void Dispose()
    {
        if (TryGetBakedData(out var collection))
            _bakedDataCache(collection).Remove(_assetId);
        if (TaldatiaGame.IsInGame)
        {
            var pool = LazySingleton<WgoPartPool>.Instance;
            if (_pooledParts(pool).Remove(Key, out var parts))
                foreach (var part in parts)
                    if (part != null)
                        UnityEngine.Object.Destroy(part.gameObject);
            if (_loadedHandles(pool).Remove(Key, out var handle) && handle.IsValid())
                Addressables.Release(handle);
        }
        UnityEngine.Object.Destroy(_template);
    }

    /// <summary>
    /// Matches when either the main part or any non-null additional part was pooled under this
    /// prefab's key.
    /// </summary>
    private bool Draws(Wgo wgo) =>
        wgo.MainWgoPart?.PooledAddressableKey == Key ||
        wgo.AdditionalWgoParts.Any(part => part != null && part.PooledAddressableKey == Key);

    /// <summary>
    /// Binds a private instance method of Wgo by name as a delegate whose first parameter is the
    /// Wgo instance.
    /// </summary>
    private static TDelegate WgoMethod<TDelegate>(string name) where TDelegate : Delegate =>
        AccessTools.MethodDelegate<TDelegate>(AccessTools.Method(typeof(Wgo), name));

    private static Collider AddBox(TaldatiaPartBox box, Transform parent)
    {
        var boxObject = new GameObject(box.Name) { layer = box.Layer };
        boxObject.transform.SetParent(parent, false);
        var collider = boxObject.AddComponent<BoxCollider>();
        collider.center = box.Center;
        collider.size = box.Size;
        collider.isTrigger = box.IsTrigger;
        return collider;
    }

    /// <summary>
    /// Field refs that read and write private fields of the game's part, baked-data, pool and
    /// build-area types by their field names.
    /// </summary>
    private static readonly AccessTools.FieldRef<WgoPart, List<Collider>> _interactableColliders =
        AccessTools.FieldRefAccess<WgoPart, List<Collider>>("interactableColliders");
    private static readonly AccessTools.FieldRef<WgoPart, List<DockPoint>> _dockPoints =
        AccessTools.FieldRefAccess<WgoPart, List<DockPoint>>("dockPoints");
    private static readonly AccessTools.FieldRef<WgoPart, List<Object3D>> _cachedObjects3D =
        AccessTools.FieldRefAccess<WgoPart, List<Object3D>>("cachedObjects3D");
    private static readonly AccessTools.FieldRef<WgoPartBakedData, Dictionary<int, Rect>> _boundsRectCache =
        AccessTools.FieldRefAccess<WgoPartBakedData, Dictionary<int, Rect>>("variationCollisionBoundsRectDict");
    private static readonly AccessTools.FieldRef<WgoPartBakedData, Dictionary<int, List<DockPointData.Baked>>> _dockPointCache =
        AccessTools.FieldRefAccess<WgoPartBakedData, Dictionary<int, List<DockPointData.Baked>>>("variationDockPointsDict");
    private static readonly AccessTools.FieldRef<WgoPartBakedDataCollection, Dictionary<string, WgoPartBakedData>> _bakedDataCache =
        AccessTools.FieldRefAccess<WgoPartBakedDataCollection, Dictionary<string, WgoPartBakedData>>("cachedData");
    private static readonly AccessTools.FieldRef<WgoPartPool, Dictionary<string, Stack<WgoPart>>> _pooledParts =
        AccessTools.FieldRefAccess<WgoPartPool, Dictionary<string, Stack<WgoPart>>>("pools");
    private static readonly AccessTools.FieldRef<WgoPartPool, Dictionary<string, AsyncOperationHandle<GameObject>>> _loadedHandles =
        AccessTools.FieldRefAccess<WgoPartPool, Dictionary<string, AsyncOperationHandle<GameObject>>>("loadedHandles");
    private static readonly AccessTools.FieldRef<BuildArea, string> _buildAreaId =
        AccessTools.FieldRefAccess<BuildArea, string>("id");
    private static readonly AccessTools.FieldRef<BuildArea, Collider> _buildAreaCollider =
        AccessTools.FieldRefAccess<BuildArea, Collider>("collider");
    /// <summary>
    /// Marks whether a Wgo's parts are in the world. ReleaseFromWorld reads it and clears it.
    /// </summary>
    private static readonly AccessTools.FieldRef<Wgo, bool> _partsLoaded =
        AccessTools.FieldRefAccess<Wgo, bool>("wgoPartsLoaded");
    private static readonly Action<Wgo> _deInitVisualBindings = WgoMethod<Action<Wgo>>("DeInitVisualBindings");
    private static readonly Action<Wgo> _releasePartsToPool = WgoMethod<Action<Wgo>>("ReleaseWgoPartsToPool");
    private static readonly Action<Wgo, bool> _refreshVisuals = WgoMethod<Action<Wgo, bool>>("RefreshVisuals");
    /// <summary>
    /// One block is shared by every Tint call and is overwritten for each renderer before that
    /// renderer's block is set.
    /// </summary>
    private static readonly MaterialPropertyBlock _tintBlock = new();
    /// <summary>
    /// Reflection handle to the "instance" field of the lazy singleton base for the baked-data
    /// collection.
    /// </summary>
    internal static readonly System.Reflection.FieldInfo BakedDataSingleton =
        AccessTools.Field(typeof(LazySingletonSerializedSO<WgoPartBakedDataCollection>), "instance");
}

/// <summary>
/// Describes one facing of a part. A non-null MirrorOf means this side is drawn as a mirror of that
/// facing instead of having its own root and visual.
/// </summary>
internal sealed class TaldatiaPartPrefabSide(
    TaldatiaModel model,
    TaldatiaPartShape shape,
    TaldatiaFacing facing = TaldatiaFacing.Down,
    TaldatiaFacing? mirrorOf = null,
    IReadOnlyList<TaldatiaStationOverlay>? overlays = null,
    IReadOnlyList<TaldatiaStationSlot>? slots = null)
{
    /// <summary>
    /// Null overlays or slots become empty lists, so callers can iterate without checks.
    /// </summary>
    internal IReadOnlyList<TaldatiaStationOverlay> Overlays { get; } = overlays ?? [];
    internal IReadOnlyList<TaldatiaStationSlot> Slots { get; } = slots ?? [];
    internal TaldatiaModel Model { get; } = model;
    internal TaldatiaPartShape Shape { get; } = shape;
    internal TaldatiaFacing Facing { get; } = facing;
    internal TaldatiaFacing? MirrorOf { get; } = mirrorOf;
    /// <summary>
    /// The rotation index is the numeric value of the facing, so variations, hashes and PlaceDock
    /// all depend on the enum's values.
    /// </summary>
    internal int RotationIndex => (int)Facing;
}

/// <summary>
/// Holds a part's collision boxes, an optional footprint size and an optional dock position, and
/// names the layer numbers the boxes use.
/// </summary>
internal sealed class TaldatiaPartShape(Vector3? footprint, List<TaldatiaPartBox> boxes, Vector3? dockPoint)
{
    internal const int InteractLayer = 6;
    internal const int DockPointLayer = 7;
    internal const int ObstacleLayer = 8;
    internal const int BuildAreaLayer = 19;
    internal const int BuffAreaLayer = 28;
    private const float _bodyScale = 0.8f;
    private const float _footprintHeight = 0.2f;
    private const float _interactMargin = 0.3f;
    private const float _dockDistance = 0.45f;
    private const float _dockRadius = 0.15f;
    private const float _chunkPadding = 0.5f;

    internal Vector3? Footprint { get; } = footprint;
    internal IReadOnlyList<TaldatiaPartBox> Boxes { get; } = boxes;
    internal Vector3? DockPoint { get; } = dockPoint;
    internal float DockRadius => _dockRadius;

    /// <summary>
    /// Centred on the origin in x and z. A footprint of (2, 1, 3) gives Rect(-1, -1.5, 2, 3).
    /// </summary>
    internal Rect? FootprintRect
    {
        get
        {
            if (Footprint is not { } size)
                return null;
            return new(-size.x / 2f, -size.z / 2f, size.x, size.z);
        }
    }

    /// <summary>
    /// A station gets the footprint boxes plus an interact trigger grown by 0.3 in x and z. Its
    /// dock sits the given distance beyond the edge for the facing, or 0.45 when none is given.
    /// </summary>
    internal static TaldatiaPartShape Station(Vector3 size, float? dockDistance = null, TaldatiaFacing facing = TaldatiaFacing.Down)
    {
        var boxes = FootprintBoxes(size);
        var interact = new Vector3(0f, size.y / 2f, 0f);
        boxes.Add(new("Interact", InteractLayer, interact, size + new Vector3(_interactMargin, 0f, _interactMargin), true));
        return new(size, boxes, DockOffset(size, dockDistance ?? _dockDistance, facing));
    }

    /// <summary>
    /// The result is never below the default 0.45. Null or 0.3 gives 0.45, and 0.6 gives 0.6.
    /// </summary>
    internal static float SiteDockDistance(float? stationDistance) => Math.Max(stationDistance ?? _dockDistance, _dockDistance);

    /// <summary>
    /// Places the dock just outside the footprint edge for the facing. For a size of (2, 1, 2), a
    /// distance of 0.45 and the Down facing, the result is (0, 0, -1.45). Any facing not listed
    /// falls to the +x arm.
    /// </summary>
    internal static Vector3 DockOffset(Vector3 size, float distance, TaldatiaFacing facing) => facing switch
    {
        TaldatiaFacing.Down => new(0f, 0f, -(size.z / 2f + distance)),
        TaldatiaFacing.Up => new(0f, 0f, size.z / 2f + distance),
        TaldatiaFacing.Left => new(-(size.x / 2f + distance), 0f, 0f),
        _ => new(size.x / 2f + distance, 0f, 0f),
    };

    /// <summary>
    /// Adds a 0.2-tall buff-area trigger centred at y 0.1 that extends reach past each side. A size
    /// of (2, 1, 2) with reach 1 gives a 4 by 4 area. Extensions have no dock point.
    /// </summary>
    internal static TaldatiaPartShape Extension(Vector3 size, float reach)
    {
        var boxes = FootprintBoxes(size);
        var reachOffset = new Vector3(0f, 0.1f, 0f);
        boxes.Add(new("Buff Area", BuffAreaLayer, reachOffset, new(size.x + reach * 2f, _footprintHeight, size.z + reach * 2f), true));
        return new(size, boxes, null);
    }

    /// <summary>
    /// No footprint is set, so ChunkBounds falls back to the model bounds and RegisterBakedData
    /// bakes no collision rect for such a part.
    /// </summary>
    internal static TaldatiaPartShape Part(Bounds? solid)
    {
        var boxes = new List<TaldatiaPartBox>();
        if (solid is { } bounds)
            boxes.Add(new("Obstacle", ObstacleLayer, bounds.center, bounds.size, false));
        return new(null, boxes, null);
    }

    /// <summary>
    /// Example: a footprint of (2, 1, 2) gives a center of (0, 0.5, 0) and a size of (2.5, 1.5,
    /// 2.5). Without a footprint, Expand adds 0.5 to the model bounds' size, which is 0.25 per
    /// face.
    /// </summary>
    internal Bounds ChunkBounds(Bounds modelBounds)
    {
        if (Footprint is { } footprint)
            return new(new(0f, footprint.y / 2f, 0f), footprint + Vector3.one * _chunkPadding);
        var padded = modelBounds;
        padded.Expand(_chunkPadding);
        return padded;
    }

    /// <summary>
    /// The solid obstacle covers 80% of the footprint in x and z at full height. A separate
    /// 0.2-tall trigger covers the whole footprint as the build collider.
    /// </summary>
    private static List<TaldatiaPartBox> FootprintBoxes(Vector3 size)
    {
        var body = new Vector3(0f, size.y / 2f, 0f);
        var footprint = new Vector3(0f, _footprintHeight / 2f, 0f);
        return
        [
            new("Obstacle", ObstacleLayer, body, new(size.x * _bodyScale, size.y, size.z * _bodyScale), false),
            new("Build Collider", BuildAreaLayer, footprint, new(size.x, _footprintHeight, size.z), true),
        ];
    }
}

/// <summary>
/// Plain data for one box collider: its object name, layer, local center, size and trigger flag.
/// </summary>
internal sealed class TaldatiaPartBox(string name, int layer, Vector3 center, Vector3 size, bool isTrigger)
{
    internal string Name { get; } = name;
    internal int Layer { get; } = layer;
    internal Vector3 Center { get; } = center;
    internal Vector3 Size { get; } = size;
    internal bool IsTrigger { get; } = isTrigger;
}

/// <summary>
/// Immutable carrier for image bytes, a key object and the request they belong to.
/// </summary>
internal readonly struct TaldatiaPlacedPicture(byte[] image, object key, TaldatiaFaceRequest request)
{
    internal byte[] Image { get; } = image;
    internal object Key { get; } = key;
    internal TaldatiaFaceRequest Request { get; } = request;
}
