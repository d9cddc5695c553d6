using System;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>An item in its own cell, shown by item id or by icon id.
/// `Pressed` is the action a press on it runs.</summary>
public sealed class TaldatiaItemCell : TaldatiaComponent
{
    /// <summary>The size of the empty square that stands in when the game's
    /// cell can't be made.</summary>
    private const float _emptyCell = 42f;

    private UIItemCell _cell;
    private IDisposable _picker;
    private UnityEngine.GameObject _plus;
    /// <summary>
    /// The id and count are kept even before the cell exists, so the first Build draws whatever
    /// SetItem last gave.
    /// </summary>
    private string _id;
    private int _count;

    public TaldatiaItemCell(string id = null, int count = 1)
    {
        _id = id;
        _count = count;
    }

    /// <summary>What a press on the cell runs.</summary>
    public Action Pressed { get; set; }

    /// <summary>Which item ids the picker offers; null offers all. The
    /// picker opens only while Chosen is set.</summary>
    public Func<string, bool> Filter { get; set; }

    /// <summary>Runs with the id picked for the cell.</summary>
    public Action<string> Chosen { get; set; }

    /// <summary>Puts an item or icon id in the cell with its count, or
    /// empties it with null. Before the cell is built, the id is kept for
    /// its first draw.</summary>
    public void SetItem(string itemOrIconId, int newCount)
    {
        _id = itemOrIconId;
        _count = newCount;
        // Before Build there is no cell to draw into, so only the stored id and count change.
        if (_cell == null)
        {
            return;
        }
        // The game's "+" shows only on an empty cell.
        if (_plus != null)
        {
            _plus.SetActive(itemOrIconId == null);
        }
        if (itemOrIconId == null)
        {
            _cell.DrawEmptyInteractable();
        }
        else if (GameBalance.Me.GetDataOrNull<ItemDef>(itemOrIconId) != null)
        {
            _cell.Draw(new Item(itemOrIconId, newCount));
        }
        else
        {
            // Anything that isn't an item is drawn as a custom icon.
            _cell.DrawCustom(itemOrIconId, newCount);
        }
        // The press handler is set again on every draw, so whatever the draw calls do to the
        // cell's handler, a press still reaches Press.
        _cell.OnItemCellPress = _ => Run(Press, "press");
    }

    // A press runs Pressed, then opens the picker when Chosen is set.
    private void Press()
    {
        // Pressed runs before the picker, and it runs even when no picker opens.
        Pressed?.Invoke();
        if (Chosen == null)
        {
            return;
        }
        // A second press shuts the open one rather than stacking a new one.
        _picker?.Dispose();
        _picker = TaldatiaGameWindows.ItemPicker(
            Filter, Choose, null, Watcher?.Logger ?? TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger,
            () => _picker = null);
    }

    /// <summary>Shuts the choice window if it's open: it lives in the scene,
    /// not in the page, so the page going away leaves it behind.</summary>
    private void ClosePicker()
    {
        _picker?.Dispose();
        _picker = null;
    }

    // A pick for a cell that's gone is ignored.
    private void Choose(string picked)
    {
        // Root is null once the component is gone, so a late pick can't draw into a destroyed cell
        // or reach Chosen.
        if (Root == null)
        {
            return;
        }
        // The cell keeps its count; only the id changes.
        SetItem(picked, _count);
        Chosen?.Invoke(picked);
    }

    protected internal override RectTransform Build(Transform parent)
    {
        var row = TaldatiaUi.Row(
            parent, "ItemCell", 0, anchor: TextAnchor.MiddleCenter,
            stretch: false);
        // TaldatiaTheme.ItemCell may give null; then the empty box takes the cell's place, and
        // SetItem leaves it alone because _cell stays null.
        _cell = TaldatiaTheme.ItemCell(row);
        if (_cell == null)
        {
            // Without the game's cell, an empty box stands in.
            var empty = TaldatiaUi.Box(row, "Empty");
            TaldatiaUi.Fixed(empty, _emptyCell, _emptyCell);
            return row;
        }
        // Keep the cell at the size it was built at.
        var size = ((RectTransform)_cell.transform).rect.size;
        TaldatiaUi.Fixed(_cell, size.x, size.y);
        _plus = TaldatiaTheme.SlotPlus(_cell.transform);
        if (_plus != null)
        {
            // The plus sign sits over the cell instead of being laid out as a child of the row.
            TaldatiaUi.Element(_plus.transform).ignoreLayout = true;
        }
        // The game's own gamepad navigation, and the cell marked selectable.
        _cell.gameObject.AddComponent<GamepadNavigationItem>();
        // Reading the property is done only for its side effect on the component just added; the
        // value is thrown away.
        _ = _cell.GamepadNavigationItem;
        TaldatiaWidget.MarkSelect(_cell);
        // Clicks go to the cell's own OnPress, which runs OnItemCellPress as set in SetItem.
        _cell.LazyButton.onClick.AddListener(_cell.OnPress);
        // Close an open picker when the cell is destroyed.
        _cell.gameObject.AddComponent<PickerCloser>().Cell = this;
        // Draws the id kept from the constructor or from an earlier SetItem.
        SetItem(_id, _count);
        return row;
    }

    /// <summary>Closes the picker when the cell's object is destroyed.</summary>
    private sealed class PickerCloser : MonoBehaviour
    {
        internal TaldatiaItemCell Cell { get; set; }

        /// <summary>
        /// Cell is null-guarded because it is set only after AddComponent returns.
        /// </summary>
        private void OnDestroy() => Cell?.ClosePicker();
    }
}
