using System;
using System.Collections.Generic;
using BepInEx;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.Tests;

/// <summary>A script that adds the perks the test names, read afresh each time it loads, as an edited script would, and raises the soil's price; its per-save and shared notes are handed to the test once a save is ready.</summary>
[BepInPlugin("Taldatia.Tests.Script", "Script Test Mod", "1.0.0")]
public class ScriptPlugin : TaldatiaFrameworkPlugin<ScriptPlugin>
{
    protected override void OnAwake()
    {
        foreach (string id in (string[])AppDomain.CurrentDomain.GetData("Taldatia.Tests.Script.Perks"))
            Balance.Add(new PerkDef { id = id });
        Balance.Edit<ItemDef>("soil", def => def.price += 7, def => def.price -= 7);
        TaldatiaData<List<string>>[] notes = { Saves.Register<List<string>>("note"), Saves.RegisterGlobal<List<string>>("shared") };
        Events.SaveReady(() => AppDomain.CurrentDomain.SetData("Taldatia.Tests.Script.Notes", notes));
    }
}
