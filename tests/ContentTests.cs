using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using Xunit;

namespace Taldatia.Tests;

public class ContentTests
{
    private static GameBalance LoadBalance(params BalanceBaseObject[] defs)
    {
        GameBalance.Me = new GameBalance();
        foreach (BalanceBaseObject def in defs)
        {
            if (def is ItemDef item) GameBalance.Me.itemDefinitions.Add(item);
            if (def is WGODef wgo) GameBalance.Me.wgoDefs.Add(wgo);
        }
        GameBalance.LoadGameBalance();
        return GameBalance.Me;
    }

    private static void LoadLanguage(string language = "en", Dictionary<string, string> texts = null) =>
        new LLBase(language, texts ?? new Dictionary<string, string>()).InitHashDictionary();

    [Fact]
    public void BalanceEntriesAreInEveryLoadedBalanceAndGoWithThePlugin()
    {
        var game = new TestGame(typeof(ContentPlugin).Assembly);
        ContentPlugin plugin = ContentPlugin.Instance;
        plugin.Balance.AddItem("embalm_white:1", "spirit", "Spirit", "A solution.", "spirit_icon", item => item.whiteSkulls = 0);
        plugin.Balance.AddCopy<WGODef>("tool_rack", "rack_copy", def => def.inventorySize = 8);
        plugin.Balance.Add(new PerkDef { id = "calm" });
        plugin.Balance.Edit<WGODef>("tool_rack", def => def.inventorySize += 2, def => def.inventorySize -= 2);
        LoadLanguage();

        for (int load = 0; load < 2; load++)
        {
            GameBalance balance = LoadBalance(new ItemDef { id = "embalm_white:1", whiteSkulls = 3, redSkulls = 1 },
                new WGODef { id = "tool_rack", inventorySize = 4 });
            ItemDef spirit = balance.GetDataOrNull<ItemDef>("spirit");
            Assert.Equal((0, 1, "spirit_icon"), (spirit.whiteSkulls, spirit.redSkulls, spirit.customIconId));
            Assert.Equal(3, balance.GetDataOrNull<ItemDef>("embalm_white:1").whiteSkulls);
            Assert.Equal(8, balance.GetDataOrNull<WGODef>("rack_copy").inventorySize);
            Assert.Equal(6, balance.GetDataOrNull<WGODef>("tool_rack").inventorySize);
            Assert.NotNull(balance.GetDataOrNull<PerkDef>("calm"));
        }
        GameBalance.LoadGameBalance();
        Assert.Equal(6, GameBalance.Me.GetDataOrNull<WGODef>("tool_rack").inventorySize);
        Assert.Equal(("Spirit", "A solution."), (LLBase.L("spirit"), LLBase.L("spirit_d")));

        game.Dispose();
        Assert.Null(GameBalance.Me.GetDataOrNull<ItemDef>("spirit"));
        Assert.Null(GameBalance.Me.GetDataOrNull<WGODef>("rack_copy"));
        Assert.Null(GameBalance.Me.GetDataOrNull<PerkDef>("calm"));
        Assert.Equal(4, GameBalance.Me.GetDataOrNull<WGODef>("tool_rack").inventorySize);
        Assert.False(LLBase.HasL("spirit"));
    }
}
