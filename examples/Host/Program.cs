// The host's part and no more: puts the built plug-ins in a plugins folder, loads them with the
// stand-in Chainloader, steps frames on the title screen, starts a new game, steps frames, sleeps,
// saves, leaves, and prints what the plug-ins logged along the way (their logs go to the console).
using BepInEx;
using BepInEx.Bootstrap;
using UnityEngine;

Paths.GameRootPath = Path.Combine(Path.GetTempPath(), "taldatia-host");
if (Directory.Exists(Paths.GameRootPath)) Directory.Delete(Paths.GameRootPath, true);
Directory.CreateDirectory(Paths.PluginPath);
Application.persistentDataPath = Paths.GameRootPath;
// Each plug-in goes in its own folder, with its language files beside it, as its release does.
foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "Taldatia.GraveyardKeeperTwo.*.dll"))
{
    string name = Path.GetFileNameWithoutExtension(dll), folder = Path.Combine(Paths.PluginPath, name);
    string lang = Path.Combine(AppContext.BaseDirectory, "lang", name);
    Directory.CreateDirectory(Path.Combine(folder, "lang"));
    File.Copy(dll, Path.Combine(folder, name + ".dll"));
    foreach (string file in Directory.Exists(lang) ? Directory.GetFiles(lang) : [])
        File.Copy(file, Path.Combine(folder, "lang", Path.GetFileName(file)));
}

// The game's own definitions that the plug-ins copy or build on, as the game's balance holds them.
GameBalance.Me = new GameBalance
{
    techDefs = { new TechDef { id = "body_places_2" } },
    itemDefinitions = { new ItemDef { id = "embalm_white:1" } },
    craftDefs = { new CraftDef { id = "fragrance" }, new CraftDef { id = "pocket_extract_item_craft" } },
    wgoDefs = { new WGODef { id = "zombie" }, new WGODef { id = "kitchen_oven" }, new WGODef { id = "resurrection_table_1" },
        new WGODef { id = "woodworking_workbench_1_place" } },
    buildingDefs = { new BuildingDef { id = "woodworking_workbench_1_place_p" }, new BuildingDef { id = "woodworking_workbench_1_r" },
        new BuildingDef { id = "woodworking_workbench_1_place_r" } },
};
GameBalance.LoadGameBalance();

Console.WriteLine("== Loading plug-ins from " + Paths.PluginPath);
Chainloader.Start(Paths.PluginPath);
foreach (PluginInfo info in Chainloader.PluginInfos.Values)
    Console.WriteLine($"   loaded {info.Metadata.GUID} {info.Metadata.Version}");

Console.WriteLine("== Title screen");
for (int i = 0; i < 10; i++) PlayerLoop.Step();

Console.WriteLine("== New game");
new GameObject("MainGame").AddComponent<MainGame>();
PlayerLoop.Step();
MainGame.Instance.CreateGameSaveAndStart();
for (int i = 0; i < 60; i++) PlayerLoop.Step();

Console.WriteLine("== Sleeping");
GlobalEventsSystem.FireTrigger(GlobalEventsSystem.Event.Type.QEventSleep, "");
PlayerLoop.Step();

Console.WriteLine("== Saving");
MainGame.Instance.SaveGame(new SaveSlotData { slotName = "host" });

Console.WriteLine("== Back to the title screen, then quitting");
UnityEngine.Object.Destroy(MainGame.Instance.gameObject);
for (int i = 0; i < 2; i++) PlayerLoop.Step();
Chainloader.Stop();
PlayerLoop.Quit();
Console.WriteLine("== Done");
