// Stand-in for the game's items and their definitions, the fight rewards, and fishing's bait lookup.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

public enum ItemType
{
    NONE,
    Item,
    BAIT,
    BAG,
}

public class ItemDef : BalanceBaseObject
{
    public enum QualityType
    {
        None,
    }

    public ItemType type;
    public int whiteSkulls;
    public int redSkulls;
    public int quality;
    public QualityType qualityType;

    /// <summary>What a trader pays for one; 0 when it does not sell.</summary>
    public int price;
    /// <summary>The sprite the item is shown with when it is not its own id.</summary>
    public string customIconId;

    /// <summary>The groups the item belongs to, by id.</summary>
    public List<string> groupsIds = new List<string>();

    /// <summary>What using the item changes, by resource.</summary>
    public List<ItemUseEffect> gameResOnUse = new List<ItemUseEffect>();
}

/// <summary>One resource an item changes when it is used.</summary>
public class ItemUseEffect
{
    public string name;
    public float value;
}

/// <summary>An amount of one item, by id.</summary>
public class ItemCount
{
    public string itemId;
    public int count;
}

public class Item
{
    /// <summary>The item that stands for "nothing here".</summary>
    public static Item Empty => new Item("empty", 0);

    public Item(string id, int count)
    {
        this.id = id;
        Count = count;
    }

    public string id;
    public int Count { get; set; }

    /// <summary>The items inside this one (a bag's or a storage's contents).</summary>
    public List<Item> Inventory { get; } = new List<Item>();

    /// <summary>How many stacks fit inside; 0 for an item that holds nothing.</summary>
    public int InventorySize { get; set; }

    /// <summary>How many slots the contents take up, worked out by CalculateInventoryFillSize.</summary>
    public int InventoryFillSize { get; private set; }

    public SGuid UniqueId { get; set; }

    public ItemDef Definition => GameBalance.Me?.itemDefinitions.FirstOrDefault(d => d.id == id);
    public bool IsBag => Definition?.type == ItemType.BAG;
    public bool IsEmpty => string.IsNullOrEmpty(id) || id == "empty" || Count <= 0;

    /// <summary>
    /// How many of <paramref name="item"/> (up to <paramref name="count"/>) this item's inventory can
    /// take: all of them when a stack of the same id is there to add to (with
    /// <paramref name="addToStacks"/>) or a slot is free, none otherwise or when a filter that lists
    /// item ids leaves this one out.
    /// </summary>
    public int CanAddItemCountToInventory(Item item, int count, bool addToStacks, WhiteListItemFilter filter)
    {
        bool filtered = filter != null && filter.itemsIds.Count > 0 && !filter.itemsIds.Contains(item?.id);
        if (item == null || item.IsEmpty || count <= 0 || filtered)
        {
            return 0;
        }

        bool stacks = addToStacks && Inventory.Any(held => held != null && held.id == item.id);
        return stacks || Inventory.Count < InventorySize ? count : 0;
    }

    /// <summary>Counts the slots the contents take: one per stack held.</summary>
    private void CalculateInventoryFillSize()
    {
        InventoryFillSize = Inventory.Count(held => held != null && !held.IsEmpty);
    }
}

public class FightDefinition : BalanceBaseObject
{
    public List<Item> rewards = new List<Item>();
}

public class FishingDef
{
    /// <summary>Fills <paramref name="baits"/> with the bait the player carries.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetAvailableBaits(List<Item> baits)
    {
        foreach (Item item in MainGame.PlayerData?.Inventory?.Data?.Inventory ?? new List<Item>())
        {
            if (item.Definition?.type == ItemType.BAIT) baits.Add(item);
        }
    }
}
