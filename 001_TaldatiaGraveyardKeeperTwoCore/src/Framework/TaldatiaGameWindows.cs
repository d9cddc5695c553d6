using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using UnityEngine;
using LazyBearTechnology;

#pragma warning disable CS0414, CS0067, CS0169, CS0108, CS1591, CS0618, CS0649, CS0168, CS8625

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>The game's own menus: a context menu and a picker for items.</summary>
internal static class TaldatiaGameWindows
{
    /// <summary>Opens the game's context menu. A disabled line is shown but can't be chosen.
    ///     The menu closes when a line is chosen.</summary>
    internal static IDisposable Menu(
        IReadOnlyList<TaldatiaMenuItem> items,
        Vector2? position,
        ManualLogSource logger,
        Action closed)
    {
        UIContextMenuWindow? window = LazyUI.IsInitialized
            ? LazyUI.GetWindow<UIContextMenuWindow>()
            : null;
        if (!TaldatiaGame.IsInGame
            || window == null
            || window.IsShown
            || items.Count == 0)
            return TaldatiaUndo.None;

        List<UIContextMenuWindowWidgetData> options = items
            .Select(item => new UIContextMenuWindowWidgetData(
                item.Label,
                () =>
                {
                    window.Close();
                    TaldatiaSafe.Run(item.OnPressed, logger, "TaldatiaPluginUI.ShowMenu|The menu line '" + item.Label + "'");
                },
                item.Enabled))
            .ToList();

        // The window opens where the cursor is, but only when the cursor is on the screen and
        // the mouse is what's being used. Otherwise it goes in the middle of the screen.
        Rect screen = new Rect(0f, 0f, Screen.width, Screen.height);
        Vector2 cursor = Input.mousePosition;
        Vector2 place = position
                        ?? (!LazyInput.IsGamepadActive && screen.Contains(cursor) ? cursor : screen.center);

        window.Open(new UIContextMenuWindowData { Options = options, Position = place },
            _ => closed?.Invoke());

        return new TaldatiaUndo(() =>
        {
            if (window != null && window.IsShown)
                window.Close();
        });
    }

    /// <summary>Opens a picker for items. The chosen item is passed on by its base id. A filter
    ///     that throws turns that item down, and only its first throw is logged.</summary>
    internal static IDisposable ItemPicker(
        Func<string, bool>? filter,
        Action<string> onChosen,
        string headerKey,
        ManualLogSource logger,
        Action closed)
    {
        UIMultiInventoryWindow? window = LazyUI.IsInitialized
            ? LazyUI.GetWindow<UIMultiInventoryWindow>()
            : null;
        if (!TaldatiaGame.IsInGame || window == null || window.IsShown)
            return TaldatiaUndo.None;

        bool failed = false;
        var data = new UIMultiInventoryWindowData(
            MainGame.PlayerData,
            cell =>
            {
                Item? chosen = cell.DisplayingItem;
                if (chosen == null || chosen.IsEmpty)
                    return;
                window.Close();
                TaldatiaSafe.Run(() => onChosen(BaseId(chosen)), logger, "TaldatiaPluginUI.ShowItemPicker|The chosen handler");
            },
            item => item != null && !item.IsEmpty && (filter == null || Allows(filter, BaseId(item), logger, ref failed)),
            true,
            headerKey);

        window.Open(data, _ => closed?.Invoke());
        return new TaldatiaUndo(() =>
        {
            if (window != null && window.IsShown)
                window.Close();
        });
    }

    private static string BaseId(Item item) =>
        item.Definition?.id ?? item.id;

    private static bool Allows(
        Func<string, bool> filter,
        string itemId,
        ManualLogSource logger,
        ref bool failed)
    {
        try
        {
            return filter(itemId);
        }
        catch (Exception error)
        {
            if (!failed)
                logger.LogError(nameof(TaldatiaPluginUI) + "." + nameof(TaldatiaPluginUI.ShowItemPicker) +
                                "|The filter threw, so the items it threw on are turned down. " + error);
            failed = true;
            return false;
        }
    }

    /// <summary>Opens the game's own "how many of this item" window. The price is always zero.</summary>
    internal static IDisposable ItemCount(
        string itemId,
        int min,
        int max,
        Action<int> onConfirm,
        ManualLogSource logger,
        Action closed)
    {
        UIItemCountWindow? window = LazyUI.IsInitialized
            ? LazyUI.GetWindow<UIItemCountWindow>()
            : null;
        if (!TaldatiaGame.IsInGame
            || window == null
            || window.IsShown
            || GameBalance.Me.GetDataOrNull<ItemDef>(itemId) == null)
            return TaldatiaUndo.None;

        var data = new UIItemCountWindowData
        {
            Item = new Item(itemId, max),
            Min = min,
            Max = max,
            OnConfirm = count =>
                TaldatiaSafe.Run(
                    () => onConfirm(count),
                    logger,
                    "TaldatiaPluginUI.ShowItemCount|The confirm handler"),
            PriceCalculateDel = _ => 0,
            IsForVendor = false,
            OkBtnData = new UIDialogWindowData.ButtonData(null, LLBase.L("btn_ok"), null,
                true, GameKey.Select),
            BackBtnData = new UIDialogWindowData.ButtonData(null, LLBase.L("btn_cancel"), null,
                true, GameKey.Back)
        };

        window.Open(data, _ => closed?.Invoke());
        return new TaldatiaUndo(() =>
        {
            if (window != null && window.IsShown)
                window.Close();
        });
    }
}
