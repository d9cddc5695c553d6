namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Builds a page with every kind of control once at the title screen, before one is asked for, so the first real page opens without the cost of a first build.
/// </summary>
internal static class TaldatiaControlWarmUp
{
    private enum Choice
    {
        First,
        Second
    }

    private static bool _done;

    /// <summary>
    /// Runs once, on the first frame the game is at its title and the catalogue read has finished; once in game it gives up.
    /// </summary>
    internal static void Tick()
    {
        if (_done)
        {
            return;
        }

        // Once a game is loaded the title-screen window has passed, so the warm-up is given up for
        // good.
        if (TaldatiaGame.IsInGame)
        {
            _done = true;
            return;
        }

        // Called every tick until the catalogue read is done, so the page is only built after it.
        TaldatiaModsCatalog.Warm();

        var plugin = TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Instance.UI;

        // Waits while a page is open, as warming up would open and close one under it.
        if (!TaldatiaModsCatalog.IsWarm || !plugin.CanShowPage || TaldatiaPageWindow.AnyOpen)
        {
            return;
        }

        // Set before the build, so a failure inside it does not cause it to run again every frame.
        _done = true;

        TaldatiaSafe.Run(() =>
        {
            TaldatiaModsScreen.WarmUp();
            ControlsPage(plugin);
        }, "TaldatiaControlWarmUp|Getting the pages ready");
    }

    /// <summary>
    /// A page holding one of each control, opened and disposed at once.
    /// </summary>
    /// <param name="plugin">The plugin.</param>
    private static void ControlsPage(TaldatiaPluginUI plugin)
    {
        // Locals stand in for settings, so each control has a value to read and write without
        // touching real data.
        var text = string.Empty;
        string color = null;
        var choice = Choice.First;
        var on = false;
        var amount = 0f;

        // disposed at once, so the page is built and closed within this call
        using var _ = plugin.ShowPage(
            string.Empty,
            (page, close) =>
            {
                page.Add(new TaldatiaTextBox(() => text, value => text = value));
                page.Add(new TaldatiaColorPicker(new[] { "#FFFFFF" }, () => color, value => color = value));
                page.Add(new TaldatiaChoice<Choice>(() => choice, value => choice = value));
                page.Add(new TaldatiaToggle(() => on, value => on = value));
                page.Add(new TaldatiaSlider(0, 10, () => amount, value => amount = value));
                page.ButtonFooter(footer => footer.AddPrimarySpecial(string.Empty, close));
            },
            TaldatiaLength.Pixels(180));
    }
}
