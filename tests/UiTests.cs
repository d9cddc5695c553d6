/*
 * Drives the core plug-in's windows and Mods screen through a TestGame, as a player would. Each
 * test builds a fresh game, calls LazyUI.Init so the game's windows exist, then acts by invoking
 * buttons' onClick, pressing game keys for one frame or setting Unity key state, and steps frames
 * so the UI can react. The helpers find windows by searching every Transform in the scene, hidden
 * ones included, so they all share one scene and the static input state. The tests therefore
 * depend on the assembly running them one at a time.
 */
using BepInEx.Configuration;
using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Taldatia.Tests;

/// <summary>
/// Each test owns its game, so nothing carries over between tests except the static input flags
/// that a test resets itself.
/// </summary>
public class UiTests
{
    /// <summary>
    /// Returns every Transform in the loaded scenes, inactive ones included, in no set order, so
    /// the helpers below can reach hidden windows and Find-style lookups pick any match when names
    /// repeat.
    /// </summary>
    private static IEnumerable<Transform> All() =>
        UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsInactive.Include, FindObjectsSortMode.None);

    /// <summary>
    /// Matches the exact GameObject name whether shown or hidden; gives null when no object has
    /// that name.
    /// </summary>
    private static GameObject Window(string name) => All().Select(t => t.gameObject).FirstOrDefault(o => o.name == name);

    /// <summary>The topmost shown page window.</summary>
    private static GameObject Page() =>
        All().Select(t => t.gameObject).Where(o => o.name.StartsWith("TaldatiaPageWindow") && o.activeSelf).MaxBy(o => o.name);

    /// <summary>The shown settings row with this name, or null.</summary>
    private static GameObject Row(GameObject screen, string name) =>
        screen.GetComponentsInChildren<TMP_Text>().FirstOrDefault(t => t.text == name && t.transform.parent.parent.name == "Field")?.transform.parent.parent.gameObject;

    /// <summary>
    /// Matches the button's own GameObject name, not its label, and sees only active buttons; First
    /// throws when the row has no such button.
    /// </summary>
    private static void ClickNamed(GameObject root, string name) =>
        root.GetComponentsInChildren<Button>().First(b => b.name == name).onClick.Invoke();

    private static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    /// <summary>
    /// Includes inactive texts, so a DoesNotContain check on its result also fails on labels that
    /// exist but are hidden.
    /// </summary>
    private static IEnumerable<string> Texts(GameObject root) =>
        root.GetComponentsInChildren<TMP_Text>(true).Select(t => t.text);

    /// <summary>Clicks the button of a shown window that carries this label.</summary>
    private static void Click(GameObject root, string label) =>
        root.GetComponentsInChildren<Button>(true)
            .First(b => b.GetComponentsInChildren<TMP_Text>(true).Any(t => t.text == label)).onClick.Invoke();

    /// <summary>Clicks the shown entry or button that shows this text.</summary>
    private static void Pick(GameObject root, string text)
    {
        // Only shown texts count, and the first exact match wins when several carry the same
        // words.
        Transform at = root.GetComponentsInChildren<TMP_Text>().First(t => t.text == text).transform;
        while (at.GetComponent<Button>() == null) at = at.parent;
        // Climbs from the label to the nearest ancestor holding a Button, so clicking an entry's
        // caption fires the entry itself.
        at.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// Holds the key for exactly one stepped frame; the release comes without a step, so the next
    /// frame already sees the key up.
    /// </summary>
    private static void Press(TestGame game, GameKey key)
    {
        LazyInput.PressKey(key);
        // The key is read by the UI only during this frame.
        game.Step();
        LazyInput.ReleaseKey(key);
    }

    /// <summary>
    /// Runs every facade window in turn, then ends the save and checks each one closed and gave
    /// back what it held.
    /// </summary>
    [Fact]
    public void TheUiFacadeOpensEachWindowAndTheSaveEndClosesThem()
    {
        // Disposing at the end stops the plug-ins and deletes the temporary game folder.
        using var game = new TestGame();
        LazyUI.Init();
        // Gives the count, storage and picker windows a known item to work with.
        GameBalance.Me.itemDefinitions.Add(new ItemDef { id = "bone" });
        game.StartNewGame();
        TaldatiaPluginUI ui = TaldatiaCorePlugin.Instance.UI;
        var heard = new List<string>();

        ui.ShowPrompt("Label", "old", text => heard.Add("saved " + text));
        // The prompt needs a frame before its input field takes over.
        game.Step();
        // While the prompt is open the game's own input is expected to be off.
        Assert.False(LazyInput.IsInputActive());
        Page().GetComponentInChildren<TMP_InputField>().text = "Crypt";
        // Page is looked up again on each call because the topmost page changes as windows open
        // and close.
        Click(Page(), "btn_ok");
        ui.ShowConfirm("Sure?", "Really?", () => heard.Add("yes"));
        Click(Page(), "btn_yes");
        ui.ShowMenu([new TaldatiaMenuItem("Pick", () => heard.Add("picked"))]);
        Press(game, GameKey.Down);
        Press(game, GameKey.Select);
        // The callbacks must fire in the order the windows were answered.
        Assert.Equal(["saved Crypt", "yes", "picked"], heard);

        var clock = EnvironmentEngine.Instance;
        ui.ShowMessage("Note", "Something happened");
        Assert.Contains("Something happened", Texts(Page()));
        // Unpausing while the message is shown is expected to be undone at once, so the message
        // keeps the clock stopped.
        clock.IsPaused = false;
        Assert.True(clock.IsPaused);
        ui.ShowPage("Own page", (page, close) => page.Add(new TaldatiaText("Hello")));
        Assert.Contains("Hello", Texts(Page()));
        ui.ShowItemCount("bone", 1, 5, count => { });
        var bones = new Dictionary<string, int> { ["bone"] = 3 };
        // The chest is backed by this dictionary, which starts at three bones.
        ui.OpenStorage(bones, "chest", 4);
        // Reads the window's private data field to reach the chest's world object and its
        // inventory.
        var chest = HarmonyLib.Traverse.Create(LazyUI.GetWindow<UIChestWindow>()).Field<UIBaseChestWindowData>("data").Value;
        // Taking one bone here should later show in the dictionary as 3 - 1 = 2.
        Assert.Equal(1, chest.Wgo.inventory.RemoveItems("bone", 1));
        ui.ShowItemPicker(id => true, id => { });
        Assert.True(LazyUI.GetWindow<UIItemCountWindow>().IsShown);
        Assert.True(LazyUI.GetWindow<UIChestWindow>().IsShown);
        // All three item windows are expected to stay open together.
        Assert.True(LazyUI.GetWindow<UIMultiInventoryWindow>().IsShown);

        UnityEngine.Object.Destroy(MainGame.Instance.gameObject);
        // Destroying MainGame ends the save; two frames let the destroy land and the teardown run.
        game.Step(2);
        Assert.Null(Page());
        Assert.False(LazyUI.GetWindow<UIItemCountWindow>().IsShown);
        Assert.False(LazyUI.GetWindow<UIChestWindow>().IsShown);
        Assert.False(LazyUI.GetWindow<UIMultiInventoryWindow>().IsShown);
        Assert.False(clock.IsPaused);
        // The storage wrote the inventory back when it closed: three bones minus the one taken is
        // two.
        Assert.Equal(2, bones["bone"]);
    }

    /// <summary>
    /// Checks the main menu's info panel line, its hiding under the pause menu, and a popup that
    /// exists only while its handle lives.
    /// </summary>
    [Fact]
    public void TheInfoPanelShowsTheCoreLineAndAPopupUntilItIsDisposed()
    {
        using var game = new TestGame();
        LazyUI.Init();
        var panel = LazyUI.Get<UIMainMenuInfoPanel>();
        LazyUI.GetWindow<UIMainMenuWindow>().Open(null);
        Assert.Equal("Taldatia Core 2.2.0", panel.transform.Find("MenuOnlyLabels/TaldatiaCoreLine").GetComponent<TMP_Text>().text);
        LazyUI.GetWindow<UIGamePauseWindow>().Open(null);
        // The pause menu hides the menu-only labels, the core line among them.
        Assert.False(panel.transform.Find("MenuOnlyLabels").gameObject.activeSelf);

        IDisposable popup = TaldatiaCorePlugin.Instance.MainMenu.AddPopup("News", "A new version is out");
        Assert.Equal(["News", "A new version is out"], Texts(panel.transform.Find("TaldatiaPopups").gameObject));
        popup.Dispose();
        // Disposing removes the popup holder itself, not just its texts.
        Assert.Null(panel.transform.Find("TaldatiaPopups"));
    }

    /// <summary>
    /// Checks the debug window, fade, notification, hint, bubble and key-hint bar, then that
    /// disposing the game removes what the plug-in put in the world.
    /// </summary>
    [Fact]
    public void TheWorldUiFadeAndDebugWindowWorkAndEndWithThePlugin()
    {
        // No using here, because the game is disposed by hand before the last checks.
        var game = new TestGame();
        LazyUI.Init();
        game.StartNewGame();
        // Sets up an English localisation base with no entries before texts are built.
        new LLBase("en", new Dictionary<string, string>()).InitHashDictionary();
        TaldatiaCorePlugin core = TaldatiaCorePlugin.Instance;
        // Ctrl+F8 opens the debug window.
        var key = core.Config.Bind("Test", "DebugWindow", new KeyboardShortcut(KeyCode.F8, KeyCode.LeftControl), "");
        int drawn = 0;
        TaldatiaGuiWindow window = core.UI.CreateDebugWindow("Debug", () => drawn++, key);
        game.Step();
        // The window starts closed, so its draw callback has not run.
        Assert.Equal(0, drawn);
        Input.SetKey(KeyCode.LeftControl, true);
        Input.SetKey(KeyCode.F8, true);
        // Two frames let the shortcut be seen and the window draw at least once.
        game.Step(2);
        Assert.True(window.IsOpen);
        Assert.True(drawn > 0);

        bool ranWhileBlack = false;
        core.UI.FadeThrough(() => ranWhileBlack = true);
        game.Step();
        // The action waits for the screen to turn black, so it has not run one frame in.
        Assert.False(ranWhileBlack);
        game.Step(60);
        // By sixty-one frames the fade has reached black and run it.
        Assert.True(ranWhileBlack);
        TaldatiaUI.Notify("taldatia_living_town_errand_lapsed");
        // The notificator's private shown list must hold the English text for the key, read from
        // the core's installed language files.
        Assert.Contains("The parcel was never delivered. You paid its price.", HarmonyLib.Traverse.Create(LazySingleton<UINotificator>.Instance).Field<List<string>>("shown").Value);

        TaldatiaInteractionHint hint = core.UI.CreateHint();
        hint.Show(Vector3.zero, "Read", GameKey.Interaction);
        TaldatiaBubble bubble = core.UI.CreateBubble();
        bubble.Show(Vector3.one, "skull");
        core.UI.ShowKeyHints(new TaldatiaKeyHint(GameKey.Back, new TaldatiaBinding<string>("Leave")));
        game.Step();
        var bubbles = UIObjectBubbleManager.Instance;
        // A frame after Show, both the hint and the bubble are registered with the game's bubble
        // manager.
        Assert.True(bubbles.TryGetDisplayedBubble(((IBubbleDrawable)hint).BubbleDrawableUniqueId, out _));
        Assert.True(bubbles.TryGetDisplayedBubble(((IBubbleDrawable)bubble).BubbleDrawableUniqueId, out _));
        Assert.Contains("Leave", Texts(Window("TaldatiaKeyHints")));
        LazyInput.IsGamepadActive = true;
        game.Step();
        LazyInput.IsGamepadActive = false;
        // The bar was redrawn during the gamepad frame, and no frame has passed since switching
        // back, so it still shows the pad tip.
        Assert.Equal("[pad_Back] Leave", Window("TaldatiaKeyHints").GetComponentInChildren<LazyButtonTipsStr>().GetComponent<TMP_Text>().text);
        // A bar whose panel is gone is built again and drawn.
        UnityEngine.Object.Destroy(Window("TaldatiaKeyHints"));
        // One frame for the destroy, one for the bar to build its panel again.
        game.Step(2);
        Assert.Contains("Leave", Texts(Window("TaldatiaKeyHints")));

        game.Dispose();
        Assert.False(bubbles.TryGetDisplayedBubble(((IBubbleDrawable)hint).BubbleDrawableUniqueId, out _));
        // Stopping the plug-ins takes the hint and bubble off the bubble manager.
        Assert.False(bubbles.TryGetDisplayedBubble(((IBubbleDrawable)bubble).BubbleDrawableUniqueId, out _));
    }

    /// <summary>
    /// Checks where the Mods button sits in the main menu, what it opens, that a setting removes
    /// and restores it, and that it works from the pause menu too.
    /// </summary>
    [Fact]
    public void TheMenusModSettingsButtonOpensTheModsScreenAndFollowsItsSetting()
    {
        using var game = new TestGame();
        new LLBase("en", new Dictionary<string, string>()).InitHashDictionary();
        LazyUI.Init();
        var menu = LazyUI.GetWindow<UIMainMenuWindow>();
        menu.Open(null);
        Transform buttons = menu.transform.Find("Buttons");
        // The button is placed right after the game's Settings button.
        Assert.Equal(buttons.Find("Settings").GetSiblingIndex() + 1, buttons.Find("TaldatiaModSettingsButton").GetSiblingIndex());
        Assert.Equal(["Mod Settings"], Texts(buttons.Find("TaldatiaModSettingsButton").gameObject));

        buttons.Find("TaldatiaModSettingsButton").GetComponent<Button>().onClick.Invoke();
        Assert.False(menu.IsShown);
        Assert.Contains("Taldatia Core", Texts(Page()));
        Press(game, GameKey.Back);
        Assert.Null(Page());
        // Back closes the Mods page and shows the menu it came from again.
        Assert.True(menu.IsShown);

        // Binding the same section and key returns the core's existing entry, so changing it
        // drives the button.
        var show = TaldatiaCorePlugin.Instance.Config.Bind("Mods Window", "ShowModSettings", true, "");
        show.Value = false;
        // The change applies at once, with no frame stepped.
        Assert.Null(buttons.Find("TaldatiaModSettingsButton"));
        show.Value = true;
        Assert.NotNull(buttons.Find("TaldatiaModSettingsButton"));

        game.StartNewGame();
        var pause = LazyUI.GetWindow<UIGamePauseWindow>();
        pause.Open(null);
        pause.transform.Find("Buttons/TaldatiaModSettingsButton").GetComponent<Button>().onClick.Invoke();
        Page().transform.Find("GenericWIndowLayout/Frame/CloseButton").GetComponent<Button>().onClick.Invoke();
        Assert.Null(Page());
        // Closing through the page's own close button returns to the pause menu just as Back does.
        Assert.True(pause.IsShown);
    }

    /// <summary>The names in the Mods screen's list, top to bottom.</summary>
    private static List<string> Entries(GameObject screen) =>
        screen.GetComponentsInChildren<TMP_Text>()
            .Where(t => t.transform.parent.name == "Entry" && t.transform.parent.parent.name == t.text).Select(t => t.text).ToList();

    /// <summary>
    /// Two frames let the page build its list before Page picks the topmost shown page.
    /// </summary>
    private static GameObject OpenModsScreen(TestGame game)
    {
        LazyUI.Init();
        var menu = LazyUI.GetWindow<UIMainMenuWindow>();
        menu.Open(null);
        menu.transform.Find("Buttons/TaldatiaModSettingsButton").GetComponent<Button>().onClick.Invoke();
        game.Step(2);
        return Page();
    }

    /// <summary>Opens the Mods screen on Pack One's page, inside the folded Test Pack.</summary>
    private static GameObject OpenPackOne(TestGame game)
    {
        // Each pick changes the list, so two frames follow each before the next lookup.
        GameObject screen = OpenModsScreen(game);
        Pick(screen, "Test Pack");
        game.Step(2);
        Pick(screen, "Pack One");
        game.Step(2);
        return screen;
    }

    /// <summary>
    /// Checks the Mods list's order, layout and folding, a plug-in's page, the group page, and the
    /// width setting.
    /// </summary>
    [Fact]
    public void TheModsScreenListsThePluginsWithCoreFirstAndTheGroupFolded()
    {
        // Adds the test pack's plug-ins to the folder beside the core.
        using var game = new TestGame(typeof(PackOnePlugin).Assembly);
        GameObject screen = OpenModsScreen(game);
        List<string> entries = Entries(screen);
        Assert.Equal("Taldatia Core", entries[0]);
        // each entry stands below the one before it, not all on one spot
        List<float> tops = screen.GetComponentsInChildren<GamepadNavigationItem>().Where(i => i.transform.parent.name == "List").Select(i => ((RectTransform)i.transform).anchoredPosition.y).ToList();
        Assert.Equal(entries.Count, tops.Count);
        // Ordering top-down and dropping duplicates must give the same list, so every entry sits
        // strictly below the one before it.
        Assert.Equal(tops.OrderByDescending(y => y).Distinct(), tops);
        Assert.Contains("Test Pack", entries);
        // Pack One stays hidden while its group is folded.
        Assert.DoesNotContain("Pack One", entries);

        Pick(screen, "Test Pack");
        game.Step(2);
        Assert.Equal(["Pack One", "Pack Two"], Entries(screen).Where(e => e.StartsWith("Pack")));
        Pick(screen, "Pack One");
        game.Step(2);
        Assert.Subset(Texts(screen).ToHashSet(), new HashSet<string> { "Lights the graveyard.", "1.2.0", "by Tester", "Nexus", "Lanterns", "Back to Group" });
        // No Website button is expected on this page.
        Assert.DoesNotContain("Website", Texts(screen));
        Pick(screen, "Back to Group");
        game.Step(2);
        // The group page's count is expected among its first eight texts.
        Assert.Contains("2 mods", Texts(screen.transform.Find("GenericWIndowLayout/Content/Page").gameObject).Take(8));

        // the window is the set share of the screen's width: 70% is 15% of the screen narrower than 85%
        var page = (RectTransform)screen.transform.Find("GenericWIndowLayout/Content/Page");
        float wide = page.rect.width;
        TaldatiaCorePlugin.Instance.Config.Bind("Mods Window", "WidthPercent", 85, "").Value = 70;
        game.Step(2);
        // With a 1920-wide screen, 85% gives 1632 and 70% gives 1344, a difference of 288 = 1920 ×
        // 0.15; precision 0 compares whole units.
        Assert.Equal(Screen.width * 0.15f, wide - page.rect.width, 0);
    }

    /// <summary>
    /// Checks that page edits stay pending until Save, that search filters rows, and that leaving
    /// with unsaved edits asks first.
    /// </summary>
    [Fact]
    public void APluginsSettingIsChangedOnItsPageAndSaved()
    {
        using var game = new TestGame(typeof(PackOnePlugin).Assembly);
        GameObject screen = OpenPackOne(game);
        ClickNamed(Row(screen, "Lanterns"), "ToRight");
        // Once Lanterns is flipped, the Fireflies row is expected to show this notice and stop
        // taking input.
        Assert.Contains("Off since a game update changed", string.Join(" ", Texts(Row(screen, "Fireflies"))));
        Assert.False(Row(screen, "Fireflies").GetComponent<CanvasGroup>().interactable);
        ClickNamed(Row(screen, "Enabled"), "ToRight");
        var motto = Row(screen, "Motto").GetComponentInChildren<TMP_InputField>();
        motto.ActivateInputField();
        motto.text = "Sleep tight";
        // Deactivating the field ends the edit the way leaving the field would.
        motto.DeactivateInputField();
        // Edits are pending, so the live value is still the old one.
        Assert.True(PackOnePlugin.Lanterns.Value);

        screen.GetComponentsInChildren<TMP_InputField>().First(f => Texts(f.gameObject).Contains("Search settings")).text = "carved";
        // Thirty frames let the search filter the rows.
        game.Step(30);
        Assert.Null(Row(screen, "Lanterns"));
        Assert.NotNull(Row(screen, "Motto"));

        Pick(screen, "Save");
        Pick(Page(), "btn_yes");
        Assert.False(PackOnePlugin.Lanterns.Value);
        Assert.Equal("Sleep tight", PackOnePlugin.Motto.Value);
        // Saving writes the new value to the plug-in's config file.
        Assert.Contains("Lanterns = false", File.ReadAllText(PackOnePlugin.Instance.Config.ConfigFilePath));
        Assert.Contains("Restart needed", Texts(Page()));
        Pick(Page(), "btn_ok");

        // A further edit to Motto is made but not saved.
        ClickNamed(Row(screen, "Motto"), "RedButtonWithTextStretch");
        Pick(screen, "Taldatia Core");
        Assert.Contains("Unsaved changes", Texts(Page()));
        Pick(Page(), "Discard");
        // Discard drops that pending edit, so the saved motto stays.
        Assert.Equal("Sleep tight", PackOnePlugin.Motto.Value);
    }

    /// <summary>
    /// Checks capturing Shift+L as one binding, that Esc keeps the old binding, that Backspace
    /// clears it, and that binding back to the saved keys leaves nothing pending.
    /// </summary>
    [Fact]
    public void AKeyIsReboundWithItsModifiersAndEscCancelsAndBackspaceClears()
    {
        using var game = new TestGame(typeof(PackOnePlugin).Assembly);
        GameObject screen = OpenPackOne(game);
        GameObject row = Row(screen, "LightKey");
        // Holds both keys for two frames so the capture sees the modifier with the key, then
        // releases them and steps once more.
        void BindShiftL()
        {
            ClickNamed(row, "Art");
            Input.SetKey(KeyCode.LeftShift, true);
            Input.SetKey(KeyCode.L, true);
            game.Step(2);
            Input.SetKey(KeyCode.LeftShift, false);
            Input.SetKey(KeyCode.L, false);
            game.Step();
        }
        BindShiftL();
        Assert.Contains("LeftShift + L", Texts(row));
        ClickNamed(row, "Art");
        Input.SetKey(KeyCode.Escape, true);
        game.Step(2);
        Input.SetKey(KeyCode.Escape, false);
        // Escape ends the capture without changing the shown binding.
        Assert.Contains("LeftShift + L", Texts(row));
        Pick(screen, "Save");
        Pick(Page(), "btn_yes");
        // Shortcuts are compared by their serialized text.
        Assert.Equal(new KeyboardShortcut(KeyCode.L, KeyCode.LeftShift).Serialize(), PackOnePlugin.LightKey.Value.Serialize());
        ClickNamed(row, "Art");
        Input.SetKey(KeyCode.Backspace, true);
        game.Step(2);
        Input.SetKey(KeyCode.Backspace, false);
        // The cleared binding is only pending; the saved value is still Shift+L.
        Assert.Contains("None", Texts(row));
        // Bound back to the saved keys, nothing is left unsaved.
        BindShiftL();
        Pick(screen, "Taldatia Core");
        Assert.DoesNotContain("Unsaved changes", Texts(Page()));
    }

    /// <summary>
    /// Checks focus, tabs, range steps, toggles, the save dialog, links and key capture using only
    /// the gamepad.
    /// </summary>
    [Fact]
    public void TheModsScreenWorksWithAGamepad()
    {
        using var game = new TestGame(typeof(PackOnePlugin).Assembly);
        // The flag is static, so the finally below resets it for later tests.
        LazyInput.IsGamepadActive = true;
        try
        {
            PackOnePlugin.Instance.UI.AddSettingsPage("Extra", page => page.Add(new TaldatiaText("The extra tab")));
            // A range of 1 to 9 starting at 5 gives the Graves row Plus and Minus buttons.
            PackOnePlugin.Instance.Config.BindRange("Lights", "Graves", 5, "", 1, 9);
            GameObject screen = OpenPackOne(game);
            var nav = screen.GetComponent<GamepadNavigationController>();
            Assert.NotNull(nav.FocusedItem);
            Assert.Contains("Save", screen.GetComponentInChildren<LazyButtonTipsStr>().GetComponent<TMP_Text>().text);

            Press(game, GameKey.NextTab);
            game.Step();
            Assert.Contains("The extra tab", screen.GetComponentsInChildren<TMP_Text>().Select(t => t.text));
            Press(game, GameKey.PrevTab);
            game.Step();
            Assert.DoesNotContain("The extra tab", Texts(screen));

            ClickNamed(Row(screen, "Graves"), "Plus");
            ClickNamed(Row(screen, "Graves"), "Plus");
            screen.GetComponent<GamepadNavigationController>().SetFocusedItem(Row(screen, "Graves").GetComponentInChildren<GamepadNavigationItem>());
            Press(game, GameKey.DpadRight);
            // Two Plus clicks take 5 to 7, and D-pad right on the focused row adds one more, to 8.
            Assert.Contains("8", Texts(Row(screen, "Graves")));

            var lanterns = Row(screen, "Lanterns").GetComponentInChildren<GamepadNavigationItem>();
            screen.GetComponent<GamepadNavigationController>().SetFocusedItem(lanterns);
            Press(game, GameKey.DpadRight);
            Press(game, GameKey.Action);
            Assert.Contains("Save changes", Texts(Page()));
            Press(game, GameKey.Select);
            // D-pad right flipped Lanterns, Action opened the save dialog and Select confirmed it.
            Assert.False(PackOnePlugin.Lanterns.Value);

            Transform nexus = screen.GetComponentsInChildren<TMP_Text>().First(t => t.text == "Nexus").transform;
            while (nexus.GetComponent<GamepadNavigationItem>() == null) nexus = nexus.parent;
            nav.SetFocusedItem(nexus.GetComponent<GamepadNavigationItem>());
            var printed = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(printed);
            // Console output is swapped for a StringWriter only around this press, so the OpenURL
            // line can be read.
            Press(game, GameKey.Select);
            Console.SetOut(console);
            Assert.Contains("OpenURL https://www.nexusmods.com/mods/1", printed.ToString());
            nav.SetFocusedItem(Row(screen, "LightKey").GetComponentInChildren<GamepadNavigationItem>());
            Press(game, GameKey.Select);
            // Select on a key row starts capture and asks for a keyboard key even in gamepad mode.
            Assert.Contains("Press a keyboard key", Texts(Row(screen, "LightKey")));
        }
        finally
        {
            LazyInput.IsGamepadActive = false;
        }
    }
}
