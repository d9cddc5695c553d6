using System;
using BepInEx;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.Tests;

/// <summary>A script that adds the perks the test names, read afresh each time it loads, as an edited script would, and raises the soil's price.</summary>
[BepInPlugin("Taldatia.Tests.Script", "Script Test Mod", "1.0.0")]
public class ScriptPlugin : TaldatiaFrameworkPlugin<ScriptPlugin>
{
    protected override void OnAwake()
    {
        foreach (string id in (string[])AppDomain.CurrentDomain.GetData("Taldatia.Tests.Script.Perks"))
            Balance.Add(new PerkDef { id = id });
        Balance.Edit<ItemDef>("soil", def => def.price += 7, def => def.price -= 7);
    }
}
