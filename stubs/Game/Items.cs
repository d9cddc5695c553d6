// Stand-in for the game's items and their definitions, the balance that holds them, and fishing's
// bait lookup.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;

public enum ItemType
{
    NONE,
    BAIT,
    BAG,
}

public class ItemDef
{
    public string id;
    public ItemType type;
}

public class Item
{
    public Item(string id, int count)
    {
        this.id = id;
        Count = count;
    }

    public string id;
    public int Count { get; set; }
    public List<Item> Inventory { get; } = new List<Item>();

    public ItemDef Definition => GameBalance.Me.itemDefinitions.FirstOrDefault(d => d.id == id);
    public bool IsBag => Definition?.type == ItemType.BAG;
    public bool IsEmpty => string.IsNullOrEmpty(id) || Count <= 0;
}

public class FightDefinition
{
    public string id;
    public List<Item> rewards = new List<Item>();
}

public class GameBalance
{
    public static GameBalance Me { get; set; } = new GameBalance();

    public List<ItemDef> itemDefinitions = new List<ItemDef>();
    public List<FightDefinition> fightDefinitions = new List<FightDefinition>();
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
