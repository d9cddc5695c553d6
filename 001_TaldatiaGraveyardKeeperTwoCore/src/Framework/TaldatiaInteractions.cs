using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

// The points a plugin registered in the world, and the prompt that tells the player one is in reach.
internal static class TaldatiaInteractionSpots
{
    /// <summary>
    /// How far the collider may be from the point and still notice it: a little above and below, so
    /// a floor does not have to be exact.
    /// </summary>
    const float _floorGap = 2f;

    /// <summary>
    /// Created on the first frame a spot is reachable, so it stays null until then and is hidden
    /// with a null check.
    /// </summary>
    static TaldatiaInteractionHint _hint;

    /// <summary>
    /// The spot itself is the handle; disposing it takes it out of the list. Adding the same spot
    /// twice lists it twice, and one Dispose removes only one entry.
    /// </summary>
    internal static IDisposable Add(TaldatiaInteractionSpot spot)
    {
        _spots.Add(spot);

        return spot;
    }

    internal static void Remove(TaldatiaInteractionSpot spot)
    {
        _spots.Remove(spot);
    }

    /// <summary>
    /// Runs once per frame. It finds the spot in reach, places the hint above it and answers at
    /// most one key press.
    /// </summary>
    internal static void Tick()
    {
        (var spot, var primary, var secondary) = _spots.Count != 0 ? Reachable() : default;

        if (spot is null)
        {
            // Also marks frames where the player had no control, the game held an interaction or
            // the screen faded, because Reachable returns nothing in those cases.
            _unavailableFrame = Time.frameCount;

            _hint?.Hide();

            return;
        }

        if (_hint is null)
        {
            _hint = new();
        }

        var position = spot.Position + (Vector3.up * spot.HintHeight);

        // Reachable never returns a spot whose labels are both null, so the last branch always has
        // a secondary label.
        if (primary is not null && secondary is not null)
        {
            _hint.Show(position, primary, GameKey.Interaction, secondary, GameKey.Action);
        }
        else if (primary is not null)
        {
            _hint.Show(position, primary, GameKey.Interaction);
        }
        else
        {
            _hint.Show(position, secondary, GameKey.Action);
        }

        // The key that opened this pause must do nothing the moment it closes.
        if (Time.frameCount - _unavailableFrame <= 1)
        {
            return;
        }

        // The primary key is checked first and returns, so a frame with both keys down runs only
        // the primary callback.
        if (primary is not null && TaldatiaInput.IsDownInGame(GameKey.Interaction))
        {
            // A non-null primary label came from spot.Primary, so Primary is set here.
            TaldatiaSafe.Run(
                spot.Primary.Run,
                spot.Logger,
                nameof(TaldatiaPluginInteractions) + "|" + TaldatiaSafe.Describe(spot.Primary.Run));

            return;
        }

        if (secondary is not null && TaldatiaInput.IsDownInGame(GameKey.Action))
        {
            TaldatiaSafe.Run(
                spot.Secondary.Run,
                spot.Logger,
                nameof(TaldatiaPluginInteractions) + "|" + TaldatiaSafe.Describe(spot.Secondary.Run));
        }
    }

    // The spot the player's collider comes within reach of, nearest taken. Decided from where the
    // collider actually is.
    static (TaldatiaInteractionSpot Spot, string Primary, string Secondary) Reachable()
    {
        // Any of these makes the whole list unreachable for this frame.
        if (!TaldatiaGame.IsInGame || MainGame.PlayerController is not {} player
            || !TaldatiaInput.PlayerHasControl || TaldatiaInput.GameHasInteraction || TaldatiaUI.IsScreenFading)
        {
            return default;
        }

        var component = player.PlayerInteractionComponent;

        if (component == null)
        {
            return default;
        }

        // The field accessor or the collider may be missing; then the player's position and fixed
        // extents stand in for the box.
        var box = _box?.Invoke(component);
        var center = box != null ? box.bounds.center : component.transform.position;
        var extents = box != null ? box.bounds.extents : _fallbackExtents;

        (TaldatiaInteractionSpot Spot, string Primary, string Secondary) reached = default;

        // The squared distance of the best spot so far.
        var nearest = float.MaxValue;

        foreach (var spot in _spots)
        {
            var delta = spot.Position - center;

            // Vertical test on its own. With extents.y 0.5, a spot up to 2.5 above or below the
            // collider's centre passes.
            if (Mathf.Abs(delta.y) > extents.y + _floorGap)
            {
                continue;
            }

            // The ground-plane gap from the spot to the edge of the collider's box, zero inside
            // it. With delta.x 0.5 and extents.x 0.2, dx is 0.3.
            var dx = Mathf.Max(Mathf.Abs(delta.x) - extents.x, 0);
            var dz = Mathf.Max(Mathf.Abs(delta.z) - extents.z, 0);
            var distance = (dx * dx) + (dz * dz);

            // Squared values are compared. A gap of 0.3 against the default radius 0.3 gives 0.09
            // against 0.09, which still counts. On a tie the spot listed first is kept.
            if (distance > spot.Radius * spot.Radius || distance >= nearest)
            {
                continue;
            }

            // Labels are only read for spots inside the radius, so a label function is not called
            // for far ones.
            var primary = spot.Primary?.LabelNow(spot.Logger);
            var secondary = spot.Secondary?.LabelNow(spot.Logger);

            // A spot whose labels are both null is passed over, so a farther spot with a label can
            // still win.
            if (primary is null && secondary is null)
            {
                continue;
            }

            reached = (spot, primary, secondary);
            nearest = distance;
        }

        return reached;
    }

    // The extents used when the player's collider cannot be read.
    static readonly Vector3 _fallbackExtents = new(0.2f, 0.5f, 0.25f);

    /// <summary>
    /// Shared by every plugin; the order of registration breaks ties.
    /// </summary>
    static readonly List<TaldatiaInteractionSpot> _spots = [];

    /// <summary>
    /// May be null, and Reachable checks for that.
    /// </summary>
    static readonly HarmonyLib.AccessTools.FieldRef<PlayerInteractionComponent, BoxCollider> _box =
        TaldatiaReflection.TryField<PlayerInteractionComponent, BoxCollider>("interactionCollider");

    /// <summary>
    /// Starts at -1 so the first frames are not held back.
    /// </summary>
    static int _unavailableFrame = -1;
}

/// <summary>
/// A point in the world with an interaction on it, for anywhere a <see cref="TaldatiaInteractionTarget"/>
/// is no use: an item on the ground, or a place that has no Wgo of its own.
/// <para>
/// The mod shows the prompt and runs the callback itself each frame.
/// </para>
/// <para>
/// Only a player close to the point gets anything: their collider has to come within the radius of
/// the spot, so standing across the field from it shows nothing.
/// </para>
/// </summary>
public sealed class TaldatiaInteractionSpot : IDisposable
{
    /// <summary>
    /// What someone's collider has to be within of the point, on the ground.
    /// </summary>
    public const float DefaultRadius = 0.3f;

    /// <summary>
    /// How far above the point the prompt is drawn.
    /// </summary>
    public float HintHeight { get; set; } = 1.2f;

    /// <summary>
    /// Built only through TaldatiaPluginInteractions.Register, which also puts it in the list.
    /// </summary>
    internal TaldatiaInteractionSpot(Vector3 position, float radius, ManualLogSource logger)
    {
        Position = position;
        Radius = radius;
        Logger = logger;
    }

    public Vector3 Position { get; }

    /// <summary>
    /// Read on every frame, so a change applies from the next tick.
    /// </summary>
    public float Radius { get; set; }

    internal ManualLogSource Logger { get; }

    internal TaldatiaInteractionAction<System.Action> Primary { get; private set; }

    internal TaldatiaInteractionAction<System.Action> Secondary { get; private set; }

    /// <summary>
    /// Registers the interaction-Action for this point, or replaces it. While the point is reachable,
    /// the hint appears above it and the player's interaction key runs
    /// <paramref name="onInteract"/>.
    /// </summary>
    public TaldatiaInteractionSpot AddPrimary(TaldatiaBinding<string> label, System.Action onInteract)
    {
        // A spot holds one primary action; calling this again drops the earlier one.
        Primary = new(label, onInteract);

        return this;
    }

    /// <summary>
    /// Registers the interaction-Action for this point, or replaces it. A shortcut for a label read
    /// from a function, so one does not have to be wrapped in a <see cref="TaldatiaBinding{T}"/>.
    /// </summary>
    public TaldatiaInteractionSpot AddPrimary(System.Func<string> label, System.Action onInteract)
    {
        return AddPrimary(new TaldatiaBinding<string>(label), onInteract);
    }

    /// <summary>
    /// Registers the action-Action for this point, or replaces it: the second one, bound to
    /// <see cref="GameKey.Action"/>.
    /// </summary>
    public TaldatiaInteractionSpot AddSecondary(TaldatiaBinding<string> label, System.Action onInteract)
    {
        Secondary = new(label, onInteract);

        return this;
    }

    /// <summary>
    /// Registers the action-Action for this point, or replaces it. A shortcut for a label read from
    /// a function, so one does not have to be wrapped in a <see cref="TaldatiaBinding{T}"/>.
    /// </summary>
    public TaldatiaInteractionSpot AddSecondary(System.Func<string> label, System.Action onInteract)
    {
        return AddSecondary(new TaldatiaBinding<string>(label), onInteract);
    }

    public void Dispose()
    {
        // Removing a spot that is no longer listed does nothing, so a second Dispose is harmless.
        TaldatiaInteractionSpots.Remove(this);
    }
}

// Interactions a plugin gives to Wgos, matched by the plugin's own rule.
internal static class TaldatiaInteractions
{
    /// <summary>
    /// Searched in registration order, and the first target that offers a label wins.
    /// </summary>
    static readonly List<TaldatiaInteractionTarget> _targets = [];

    /// <summary>
    /// Answers are per handler type and key rather than per Wgo: every Wgo of a type shares them.
    /// </summary>
    static readonly Dictionary<(System.Type, bool Primary), bool> _owns = [];

    internal static IDisposable Add(TaldatiaInteractionTarget target)
    {
        _targets.Add(target);

        return target;
    }

    internal static void Remove(TaldatiaInteractionTarget target)
    {
        _targets.Remove(target);
    }

    internal static bool Has(Wgo wgo, bool primary)
    {
        return Find(wgo, primary, out _) is not null;
    }

    /// <summary>
    /// Puts the mod's interaction prompt in front of what the game offers, and its second one after.
    /// </summary>
    internal static void AddHints(Wgo wgo, InteractionInfos infos)
    {
        // Inserted at index 0 so the mod's prompt comes before the game's. The second prompt is
        // appended after the game's.
        if (Find(wgo, true, out var label) is not null)
        {
            infos.list.Insert(0, new(ControllerIconLibrary.GetIconId(GameKey.Interaction) + label));
        }

        if (Find(wgo, false, out var second) is not null)
        {
            infos.Add(new(ControllerIconLibrary.GetIconId(GameKey.Action) + second));
        }
    }

    /// <summary>
    /// True means the key press was used here.
    /// </summary>
    internal static bool Interact(Wgo wgo, bool primary)
    {
        if (wgo == null || Find(wgo, primary, out _) is not {} target)
        {
            return false;
        }

        // Find only returns targets whose action for this key is set.
        var action = primary ? target.Primary : target.Secondary;

        // Consumed whether or not the callback throws, so the game's own Action can never follow it,
        // and so this is not asked a second time for the same key-down.
        TaldatiaSafe.Run(
            () => action.Run(wgo),
            target.Logger,
            $"{nameof(TaldatiaPluginInteractions)}|{TaldatiaSafe.Describe(action.Run)}");

        return true;
    }

    static TaldatiaInteractionTarget Find(Wgo wgo, bool primary, out string label)
    {
        // Left empty whenever no target is found.
        label = string.Empty;

        if (wgo == null || _targets.Count == 0)
        {
            return null;
        }

        foreach (var target in _targets)
        {
            var action = primary ? target.Primary : target.Secondary;

            if (action is null || !Applies(target, wgo))
            {
                continue;
            }

            // Where the game's handler has its own action for this key, the game's is kept and the
            // mod offers none.
            if (OwnsKey(wgo, target, primary))
            {
                // Returns instead of continuing, so once the game's handler owns the key, no later
                // target is asked about this Wgo either.
                return null;
            }

            // A null label declines the Wgo, so a plugin can look at what the player is on without
            // giving an Action to it.
            if (action.LabelNow(target.Logger) is {} text)
            {
                label = text;

                return target;
            }
        }

        return null;
    }

    static bool Applies(TaldatiaInteractionTarget target, Wgo wgo)
    {
        // A rule that threw once is never called again, and it is logged only once.
        if (target.Broken)
        {
            return false;
        }

        try
        {
            return target.AppliesTo(wgo);
        }
        catch (System.Exception error)
        {
            target.Broken = true;

            target.Logger.LogError(string.Format(
                "{0}|{1} threw, so its actions are off until the mod reloads: {2}",
                nameof(TaldatiaPluginInteractions),
                TaldatiaSafe.Describe(target.AppliesTo),
                error));

            return false;
        }
    }

    /// <summary>
    /// Checked against the type of the handler the game actually built, and remembered per type and
    /// key.
    /// </summary>
    static bool OwnsKey(Wgo wgo, TaldatiaInteractionTarget target, bool primary)
    {
        // A Wgo with no handler leaves both keys open to the mod.
        var type = wgo.InteractionHandler?.GetType();

        if (type is null)
        {
            return false;
        }

        // The cache is never cleared, so the reflection below runs once per handler type and key.
        if (_owns.TryGetValue((type, primary), out var known))
        {
            return known;
        }

        known = primary
            ? Overrides(type, nameof(WGOInteractionHandlerBase.HasInteraction))
                || Overrides(type, nameof(WGOInteractionHandlerBase.Interact))
            : Overrides(type, nameof(WGOInteractionHandlerBase.HasInteraction2))
                || Overrides(type, nameof(WGOInteractionHandlerBase.Interact2));

        _owns[(type, primary)] = known;

        // Because later calls return from the cache, this warning is written only once per type
        // and key. It names the first Wgo and the logger of the first target that asked.
        if (known)
        {
            target.Logger.LogWarning(string.Format(
                "{0}|{1} uses {2}, which has a {3} action of its own, so the mod's was not added.",
                nameof(TaldatiaPluginInteractions),
                wgo.Id,
                type.Name,
                primary ? "primary" : "second"));
        }

        return known;
    }

    /// <summary>
    /// Whether the method taking a player, as found on the handler type, is declared anywhere but on
    /// the base handler.
    /// </summary>
    static bool Overrides(System.Type type, string method)
    {
        // A handler type where no such method is found counts as owning the key too, since the
        // null declaring type is not the base.
        return type.GetMethod(method, [typeof(PlayerController)])?.DeclaringType != typeof(WGOInteractionHandlerBase);
    }
}

/// <summary>
/// The handle for one registered interaction. Disposing it unregisters the interaction.
/// </summary>
public sealed class TaldatiaInteractionTarget : IDisposable
{
    internal TaldatiaInteractionTarget(System.Func<Wgo, bool> appliesTo, ManualLogSource logger)
    {
        AppliesTo = appliesTo;
        Logger = logger;
    }

    internal System.Func<Wgo, bool> AppliesTo { get; }

    internal ManualLogSource Logger { get; }

    /// <summary>
    /// Set by TaldatiaInteractions when AppliesTo throws. It is never reset here.
    /// </summary>
    internal bool Broken { get; set; }

    internal TaldatiaInteractionAction<System.Action<Wgo>> Primary { get; private set; }

    internal TaldatiaInteractionAction<System.Action<Wgo>> Secondary { get; private set; }

    /// <summary>
    /// Registers the interaction-Action for every Wgo <see cref="AppliesTo"/> matches, or replaces
    /// it.
    /// </summary>
    public TaldatiaInteractionTarget AddPrimary(TaldatiaBinding<string> label, System.Action<Wgo> onInteract)
    {
        Primary = new(label, onInteract);

        return this;
    }

    /// <summary>
    /// Registers the interaction-Action for every Wgo <see cref="AppliesTo"/> matches, or replaces
    /// it. A shortcut for a label read from a function, so one does not have to be wrapped in a
    /// <see cref="TaldatiaBinding{T}"/>.
    /// </summary>
    public TaldatiaInteractionTarget AddPrimary(System.Func<string> label, System.Action<Wgo> onInteract)
    {
        return AddPrimary(new TaldatiaBinding<string>(label), onInteract);
    }

    /// <summary>
    /// Registers the action-Action for every Wgo <see cref="AppliesTo"/> matches, or replaces it:
    /// the second one, bound to <see cref="GameKey.Action"/>.
    /// </summary>
    public TaldatiaInteractionTarget AddSecondary(TaldatiaBinding<string> label, System.Action<Wgo> onInteract)
    {
        Secondary = new(label, onInteract);

        return this;
    }

    /// <summary>
    /// Registers the action-Action for every Wgo <see cref="AppliesTo"/> matches, or replaces it. A
    /// shortcut for a label read from a function, so one does not have to be wrapped in a
    /// <see cref="TaldatiaBinding{T}"/>.
    /// </summary>
    public TaldatiaInteractionTarget AddSecondary(System.Func<string> label, System.Action<Wgo> onInteract)
    {
        return AddSecondary(new TaldatiaBinding<string>(label), onInteract);
    }

    public void Dispose()
    {
        TaldatiaInteractions.Remove(this);
    }
}

/// <summary>
/// A plugin's door onto what happens when a player interacts: either with every Wgo a rule matches,
/// or at a point in the world.
/// </summary>
public sealed class TaldatiaPluginInteractions
{
    readonly TaldatiaFrameworkPlugin _owner;

    internal TaldatiaPluginInteractions(TaldatiaFrameworkPlugin owner)
    {
        _owner = owner;
    }

    /// <summary>
    /// Puts one down at a point in the world. Unlike <see cref="Register(System.Func{Wgo,bool})"/>
    /// this is for things the game has no Wgo for: an item lying on the ground, or a spot a plugin
    /// has picked.
    /// <para>
    /// Only shows while the player can actually reach the point, and does nothing while they cannot:
    /// they have no control, the game holds an interaction of its own, or the screen is fading. The
    /// hint is drawn above the point.
    /// </para>
    /// </summary>
    public TaldatiaInteractionSpot Register(Vector3 position, float radius = TaldatiaInteractionSpot.DefaultRadius)
    {
        var spot = new TaldatiaInteractionSpot(position, radius, _owner.PluginLogger);

        // The returned spot and the subscription entry are the same object.
        _owner.Subscriptions.Add(TaldatiaInteractionSpots.Add(spot));

        return spot;
    }

    /// <summary>
    /// Gives this plugin's interactions to every Wgo <paramref name="appliesTo"/> answers
    /// <c>true</c> for.
    /// <para>
    /// Where the game's handler already has one for the same key, the game's is kept and the mod's is
    /// left out for it.
    /// </para>
    /// </summary>
    public TaldatiaInteractionTarget Register(System.Func<Wgo, bool> appliesTo)
    {
        var target = new TaldatiaInteractionTarget(appliesTo, _owner.PluginLogger);

        _owner.Subscriptions.Add(TaldatiaInteractions.Add(target));

        return target;
    }
}
