using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The page that reads the BepInEx configs of every installed mod and shows them with the game
/// version on top: a list of mods and groups on the left, the chosen mod or group on the right with
/// its tabs, and a footer where the changes wait until Save.
///
/// Changes are collected in a <see cref="TaldatiaModsDraft"/> and written all at once on Save.
/// </summary>
internal sealed class TaldatiaModsScreen : TaldatiaPage
{
    /// <summary>
    /// The height of the header and summary cards.
    /// </summary>
    private const float CardHeight = 24f;

    internal const string TitleToken = "taldatia_mods_window";
    internal const string TitleText = "Mod Settings";

    private static TaldatiaModsScreen open;

    /// <summary>
    /// The most of the window (at its configured size) the list of mods or groups on the left keeps
    /// to itself, however long the names are.
    /// </summary>
    private const float ListMaxShare = 0.4f;

    /// <summary>
    /// The gap before the text of a header card, and between the two parts of the version line.
    /// </summary>
    private const float ListInset = 8f;

    /// <summary>
    /// The height of the lines the name and details of a header card share.
    /// </summary>
    private const float LinesHeight = 14f;

    /// <summary>
    /// Half a point of air above the columns and below a title line.
    /// </summary>
    private const float Breathing = 0.5f;

    private const float NameGap = 2f;

    /// <summary>
    /// The air above a title line.
    /// </summary>
    private const float NameDrop = 1.5f;

    /// <summary>
    /// Eight points of air between a title and each of the details beside it.
    /// </summary>
    private const float GroupGap = 8f;

    /// <summary>
    /// The width of the question asked before unsaved changes are left.
    /// </summary>
    private const float QuestionWidth = 260f;

    /// <summary>
    /// The page's name, from the game's text.
    /// </summary>
    public override string Title => TaldatiaCorePlugin.Instance.Text.Get(TitleToken);

    private readonly List<PageTab> tabs = new List<PageTab>();
    private readonly TaldatiaModsOverview overview = new TaldatiaModsOverview();
    private readonly Action onClosed;

    private TaldatiaModsScreen(Action onClosed)
    {
        this.onClosed = onClosed;
        StepWithTriggers = false;
        EdgeToEdge = true;
        PauseGame = TaldatiaGame.IsInGame;
        Reapply();
    }

    private TaldatiaModsList modsList;
    private TaldatiaModsView view;
    private TaldatiaPageBuilder page;
    private TaldatiaList list;
    private TaldatiaList groupList;

    /// <summary>
    /// The member of the opened group the page opened last, so the group's list can land on it.
    /// Null once the page moves to another row.
    /// </summary>
    private int? lastGroupMod;

    private int selectedTab;
    private TaldatiaModsDraft draft = new TaldatiaModsDraft(null);

    private TaldatiaRegion body;
    private TaldatiaRegion header;
    private TaldatiaRegion tabBar;
    private TaldatiaRegion footer;

    private bool built;

    /// <summary>
    /// Opens the page and returns whether the window came up.
    /// </summary>
    internal static bool Show(Action onClosed = null)
    {
        // Only one page is open at a time; a second Show while one is up counts as a success and
        // changes nothing.
        if (open != null) return true;
        var screen = new TaldatiaModsScreen(onClosed);
        TaldatiaCorePlugin.Instance.UI.ShowPage(screen, false);
        // Build sets built, so this is false when ShowPage did not build the page before
        // returning.
        return screen.built;
    }

    /// <summary>
    /// Closes the Settings page only, so a mod Restart is not answered by the page it was asked on.
    /// </summary>
    internal static void CloseForReload() => open?.Close();

    /// <summary>
    /// True until the body is first built on a tick after the page opens, so opening the page does
    /// not wait for every row of every mod.
    /// </summary>
    private bool bodyPending;

    private IReadOnlyList<TaldatiaModsMod> Mods => modsList.Mods;

    /// <summary>
    /// The list row the page shows.
    /// </summary>
    private TaldatiaModsListEntry Entry => modsList.Entries[view.Entry];

    private TaldatiaModsMod Mod => Mods[modsList.ModIndex(view)];

    /// <summary>
    /// False on a group page.
    /// </summary>
    private bool HasMod => !modsList.IsGroupPage(view);

    /// <summary>
    /// True when the mod page was entered from the opened group's list, so a back button can show.
    /// </summary>
    private bool InOpenedGroupMod => view.Member.HasValue;

    private bool IsDirty => draft.IsDirty;

    /// <summary>
    /// True when every setting on the shown mod's page has its default value.
    /// </summary>
    private bool AllDefaultsHere =>
        HasMod && !TaldatiaModsPage.Resettable(Mod, TaldatiaModsWindowHost.ShowAdvanced.Value)
            .Any(row => !draft.IsDefault(row.Entry));

    /// <summary>
    /// True when the shown mod's settings tab, which Default All and Save act on, is shown.
    /// </summary>
    private bool OnSettingsTab => HasMod && selectedTab == 0 && !TaldatiaSettingsPages.ReplacesDefault(Mod.Guid);

    protected override void Build(TaldatiaPageBuilder page)
    {
        built = true;
        open = this;
        this.page = page;
        modsList = TaldatiaModsList.Build(TaldatiaModsCatalog.FromChainloader(), TaldatiaModInfos.GroupOf, MyPluginInfo.PLUGIN_GUID);
        view = new TaldatiaModsView(0, null);
        selectedTab = 0;
        BeginDraft();
        ComputeTabs();
        bodyPending = true;

        var entries = modsList.Entries.Select(
            entry => new TaldatiaListEntry(entry.Title, entry.Subtitle, string.Empty)).ToList();

        TaldatiaPageShorthands.Split(page,
            ListWidth(page, entries),
            string.Format(TaldatiaModsText.ModsPlate, Mods.Count),
            left =>
            {
                left.Add(new TaldatiaSpace(0f, Breathing));
                list = new TaldatiaList(entries, () => view.Entry, SelectEntry)
                {
                    ShowsHint = false,
                    SelectsOnFocus = true,
                    FocusWhenShown = true,
                    Picked = _ => body?.FocusFirst(),
                };
                TaldatiaPageShorthands.Scroll(left, scroll => scroll.Add(list), 0f);
            },
            right =>
            {
                right.Add(new TaldatiaSpace(0f, Breathing));
                // The body swaps its content from its own region when a tab is chosen, so a tab
                // switch does not rebuild the header and the tabs with it.
                body = TaldatiaPageShorthands.Region(right, content =>
                {
                    if (!bodyPending) DrawBody(content);
                }, 1f);
                footer = TaldatiaPageShorthands.Region(right, DrawFooter, null, null, null, null, 0f);
            },
            top => header = TaldatiaPageShorthands.Region(top, DrawHeader),
            DrawSummary,
            null,
            bar => tabBar = TaldatiaPageShorthands.Region(bar, DrawTabs),
            GameKey.PrevSubTab, GameKey.NextSubTab,
            new TaldatiaBinding<bool>(() => list != null && list.HasFocus),
            null);
        page.AddKeyAction(TaldatiaFaceButton.SecondarySpecial, TaldatiaModsText.ResetSetting,
            overview.ResetFocused,
            new TaldatiaBinding<bool>(() => !OnSettingsTab || AllDefaultsHere),
            AskDefaults, TaldatiaModsText.HoldToResetAll);
    }

    /// <summary>
    /// The list takes the width its rows read as, up to <see cref="ListMaxShare"/> of the window, so
    /// the page always has a column left at however large the Settings size is pushed and whatever
    /// names the page is given.
    /// </summary>
    private float ListWidth(TaldatiaPageBuilder page, IReadOnlyList<TaldatiaListEntry> entries)
    {
        // The list is at least as wide as the game version line of the summary card.
        var detail = TaldatiaText.WidthOf(page, TaldatiaModsText.GameVersion, TaldatiaTextKind.Name)
            + ListInset + TaldatiaText.WidthOf(page, Application.version, TaldatiaTextKind.Detail);
        // The outermost canvas gives the screen width. The window is WidthPercent of it, and the
        // list keeps at most ListMaxShare of that.
        var canvas = page.Root.GetComponentsInParent<Canvas>(true).Last();
        // For example, a 1920 wide canvas at 80 percent with a share of 0.4 gives Floor(614.4),
        // which is 614.
        var most = Mathf.Floor(((RectTransform)canvas.transform).rect.width * TaldatiaModsWindowHost.WidthPercent.Value / 100f * ListMaxShare);
        // The width the rows ask for is capped at that share. The floor of inset plus the version
        // line still wins over the cap.
        return Mathf.Max(Mathf.Min(TaldatiaList.WidthFor(page, entries), most), ListInset + detail);
    }

    /// <summary>
    /// Builds the page once off screen, body included, so its first real opening is quicker.
    /// </summary>
    internal static void WarmUp()
    {
        if (open != null) return;
        var screen = new TaldatiaModsScreen(onClosed: null);
        // The page is disposed as soon as the body is built, so it never stays on screen. The
        // check above keeps it from replacing an open page.
        using (TaldatiaCorePlugin.Instance.UI.ShowPage(screen, false))
        {
            screen.BuildBodyNow();
        }
    }

    /// <summary>
    /// Builds the held body, if it is still held, and refreshes the page.
    /// </summary>
    private void BuildBodyNow()
    {
        // Runs once: OnTick calls this on every tick, and GoTo and SelectTab clear the flag
        // themselves, so a held body is never built twice.
        if (!bodyPending) return;
        bodyPending = false;
        body?.Rebuild();
        page?.Refresh();
    }

    protected override void OnTick()
    {
        BuildBodyNow();
        overview.Tick();
        // The window size settings can change while the page is open. Comparing them with the last
        // applied size resizes it on the next tick.
        if (appliedSize != new Vector2Int(TaldatiaModsWindowHost.WidthPercent.Value, TaldatiaModsWindowHost.HeightPercent.Value)) Reapply();
    }

    /// <summary>
    /// On a gamepad, Back away from the list first returns to the list. Leaving with changes made
    /// asks before throwing them away.
    /// </summary>
    protected override void OnDismissRequested(Action dismiss)
    {
        // The list check also covers a list that is not built yet. In that case Back dismisses the
        // page as usual.
        if (TaldatiaInput.IsGamepadActive && list is { HasFocus: false })
        {
            Leave(list.FocusChosen);
            return;
        }
        Leave(dismiss);
    }

    protected override void OnClosed()
    {
        // Only clear the shared field when it still points at this page, so a newer page's field
        // is kept.
        if (open == this) open = null;
        // A fresh draft with no config drops the unsaved changes, so nothing is written after
        // closing.
        draft = new TaldatiaModsDraft(null);
        onClosed?.Invoke();
    }

    /// <summary>
    /// The size the window was last laid out at, so a change in the settings resizes it.
    /// </summary>
    private Vector2Int appliedSize;

    private void Reapply()
    {
        appliedSize = new Vector2Int(TaldatiaModsWindowHost.WidthPercent.Value, TaldatiaModsWindowHost.HeightPercent.Value);
        Width = TaldatiaLength.Percent(appliedSize.x);
        Height = TaldatiaLength.Percent(appliedSize.y);
    }

    /// <summary>
    /// The tabs that apply to the shown mod, with the mod's own tabs last so the framework's
    /// overview stays where the page lands.
    /// </summary>
    private void ComputeTabs()
    {
        tabs.Clear();
        // A group page has no mod behind it, so Mod must not be read here.
        if (!HasMod)
        {
            // A group page shows its members, then the pages registered for the group.
            var group = Entry;
            tabs.Add(new PageTab(group.Title, content => TaldatiaPageShorthands.Scroll(content,
                scroll => groupList = TaldatiaModsOverview.Group(
                    scroll, group, Mods, draft, () => lastGroupMod,
                    OpenMod, () => body?.FocusFirst()), 0f)));
            foreach (var added in TaldatiaGroupPages.For(group.Group))
            {
                tabs.Add(new PageTab(added.Title, content => added.Build(content.Root)));
            }
            return;
        }
        // The mod is captured once, so each tab's fill keeps the mod the tabs were computed for.
        var mod = Mod;
        tabs.Add(new PageTab(TaldatiaModsText.Overview, content => TaldatiaPageShorthands.Scroll(content,
            scroll => overview.Mod(scroll, mod, draft), 0f)));
        foreach (var added in TaldatiaSettingsPages.For(mod.Guid))
        {
            tabs.Add(new PageTab(added.Title, content => added.Build(content.Root)));
        }
    }

    private sealed class PageTab
    {
        public PageTab(string title, Action<TaldatiaPageBuilder> fill) { Title = title; Fill = fill; }
        public string Title { get; }
        public Action<TaldatiaPageBuilder> Fill { get; }
    }

    /// <summary>
    /// The card above the tabs with the game's version.
    /// </summary>
    private void DrawSummary(TaldatiaPageBuilder summary) =>
        HeaderCard(summary, row => HeaderLines(row, top => TaldatiaPageShorthands.Column(top,
            lines => TitleLine(lines, TaldatiaModsText.GameVersion, Application.version), 0f)));

    /// <summary>
    /// The back button of a group's member, and Default All and Save on a mod's settings tab.
    /// </summary>
    private void DrawFooter(TaldatiaPageBuilder footer)
    {
        var back = HasMod && InOpenedGroupMod;
        var edits = OnSettingsTab;
        if (!back && !edits) return;
        TaldatiaPageShorthands.Card(footer, card => TaldatiaPageShorthands.Row(card, row =>
        {
            if (back)
            {
                var backButton = new TaldatiaButton(TaldatiaModsText.BackToGroup, () => Leave(BackToGroup));
                row.Add(backButton);
                footer.BindSecondary(backButton, TaldatiaGamepadPlacement.Bottom);
            }
            row.Add(new TaldatiaSpring());
            if (!edits) return;
            var defaults = new TaldatiaButton(TaldatiaModsText.Defaults, AskDefaults)
            {
                Visible = new TaldatiaBinding<bool>(() => !TaldatiaInput.IsGamepadActive),
                Disabled = new TaldatiaBinding<bool>(() => AllDefaultsHere),
            };
            var save = new TaldatiaButton(TaldatiaModsText.Save, AskSave)
            {
                Disabled = new TaldatiaBinding<bool>(() => !IsDirty),
            };
            row.Add(defaults);
            row.Add(save);
            footer.BindPrimarySpecial(save, TaldatiaGamepadPlacement.Bottom);
        }, TaldatiaPageBuilder.RowGap, null, null, null, null, null, false, TaldatiaAlign.Center));
    }

    /// <summary>
    /// The shown mod's name, version, author and count of settings, or the shown group's name, its
    /// members' authors and its subtitle.
    /// </summary>
    private void DrawHeader(TaldatiaPageBuilder header)
    {
        if (!HasMod)
        {
            var group = Entry;
            var authors = group.Members
                .Select(index => TaldatiaModInfos.For(Mods[index].Guid)?.Author)
                .Where(author => !string.IsNullOrWhiteSpace(author))
                .Distinct();
            HeaderCard(header, row => HeaderLines(row, top =>
                HeaderText(top, group.Title, string.Empty, string.Join(", ", authors), group.Subtitle)));
            return;
        }
        var mod = Mod;
        var info = TaldatiaModInfos.For(mod.Guid);
        HeaderCard(header, row => HeaderLines(row, top =>
            HeaderText(top, mod.Name, mod.Version, info?.Author,
                TaldatiaModsText.SettingCount(mod.Sections.Sum(section => section.Rows.Count)))));
    }

    private static void HeaderText(TaldatiaPageBuilder top, string name, string version, string author, string count) =>
        TaldatiaPageShorthands.Column(top, lines => TitleLine(lines, name,
            version,
            string.IsNullOrWhiteSpace(author) ? string.Empty : string.Format(TaldatiaModsText.ByAuthor, author),
            count), 0f);

    /// <summary>
    /// A title with the non-empty details beside it.
    /// </summary>
    private static void TitleLine(TaldatiaPageBuilder page, string title, params string[] details)
    {
        page.Add(new TaldatiaSpace(0f, NameDrop));
        TaldatiaPageShorthands.Row(page, row =>
        {
            row.Add(new TaldatiaText(title, TaldatiaTextKind.Name));
            foreach (var detail in details.Where(text => text.Length > 0))
            {
                row.Add(new TaldatiaText(detail, TaldatiaTextKind.Detail));
            }
        }, GroupGap, null, null, null, null, null, false, TaldatiaAlign.End);
        page.Add(new TaldatiaSpace(0f, Breathing));
    }

    private static void HeaderLines(TaldatiaPageBuilder row, Action<TaldatiaPageBuilder> build) =>
        TaldatiaPageShorthands.Row(row, build, 0f, 1f, null, LinesHeight, null, null, false, TaldatiaAlign.Start);

    private static void HeaderCard(TaldatiaPageBuilder page, Action<TaldatiaPageBuilder> fill) =>
        TaldatiaPageShorthands.Column(page, column => TaldatiaPageShorthands.Row(column, row =>
        {
            row.Add(new TaldatiaSpace(ListInset, 0f));
            fill(row);
        }, TaldatiaPageBuilder.RowGap, null, null, null, null, null, false, TaldatiaAlign.Center), 0f, null, null, CardHeight);

    private void DrawTabs(TaldatiaPageBuilder bar)
    {
        bar.Add(new TaldatiaTabs(tabs.Select(tab => tab.Title).ToList(), () => selectedTab, SelectTab)
        {
            ShowsBumpers = true,
        });
    }

    private void DrawBody(TaldatiaPageBuilder body)
    {
        // The clamp keeps a stale index inside the current list when it holds fewer tabs. This
        // assumes the list always holds at least one tab, which ComputeTabs always adds.
        var tab = tabs[Mathf.Clamp(selectedTab, 0, tabs.Count - 1)];
        // A throwing tab is logged under the tab's title instead of breaking the whole page.
        TaldatiaSafe.Run(() => tab.Fill(body), TaldatiaModsWindowHost.Log, "TaldatiaModsScreen|" + tab.Title);
    }

    /// <summary>
    /// Selects another row on the left. Leaving a changed mod asks first.
    /// </summary>
    private void SelectEntry(int index)
    {
        // Picking a different row may throw away changes, so the move goes through Leave.
        if (index != view.Entry)
        {
            Leave(() => GoTo(new TaldatiaModsView(index, null)));
            return;
        }
        // Picking the row already shown while one of its group's members is open goes back to the
        // group's page.
        if (InOpenedGroupMod) Leave(BackToGroup);
    }

    /// <summary>
    /// Opens a member of the shown group, remembering it so the group's list can land on it.
    /// </summary>
    private void OpenMod(int index)
    {
        lastGroupMod = index;
        GoTo(view.WithMember(index));
    }

    /// <summary>
    /// Goes back from a mod page to the opened group's list.
    /// </summary>
    private void BackToGroup()
    {
        GoTo(view.WithMember(null));
        groupList?.FocusChosen();
    }

    private void GoTo(TaldatiaModsView next)
    {
        // The remembered member only belongs to the group it came from. Moving to another row
        // forgets it.
        if (next.Entry != view.Entry) lastGroupMod = null;
        // The body is rebuilt below, so the held first build is no longer needed.
        bodyPending = false;
        view = next;
        selectedTab = 0;
        // The draft must be rebuilt before ComputeTabs, because the tab fills capture it.
        BeginDraft();
        ComputeTabs();
        header.Rebuild();
        tabBar.Rebuild();
        body.Rebuild();
        footer.Rebuild();
        page.Refresh();
    }

    /// <summary>
    /// Chooses the tab at the index.
    /// </summary>
    private void SelectTab(int index)
    {
        // The body is rebuilt here, so OnTick must not build it again.
        bodyPending = false;
        selectedTab = index;
        // The tabs are not rebuilt for this.
        body.Rebuild();
        footer.Rebuild();
        page.Refresh();
        body.FocusFirst();
    }

    /// <summary>
    /// Every page starts from what the mod's settings store: nothing from the last page, and a save on
    /// another mod's page never leaks into this one.
    /// </summary>
    private void BeginDraft() =>
        draft = new TaldatiaModsDraft(HasMod ? Mod.Config : null);

    /// <summary>
    /// Moves to another page once the pending changes are written or thrown away, asking first
    /// when there are any.
    /// </summary>
    private void Leave(Action next)
    {
        // With nothing pending there is nothing to ask, so the page moves right away.
        if (!IsDirty)
        {
            next();
            return;
        }
        var question = new TaldatiaPage(TaldatiaModsText.UnsavedTitle, (page, close) =>
        {
            // Centred, with Save and Discard in the one row.
            page.Add(new TaldatiaText(string.Format(TaldatiaModsText.UnsavedMessage, Mod.Name), TaldatiaTextKind.Label)
            {
                Wrap = true,
                Align = TaldatiaAlign.Center,
            });
            page.ButtonFooter(buttons =>
            {
                buttons.AddPrimarySpecial(TaldatiaModsText.Save, () =>
                {
                    // The Restart prompt is built before saving, because it needs draft.Changes.
                    // It is shown only after the move, so it lands above the new page.
                    close();
                    var restart = SaveDraft();
                    // This moves the page only after the draft is written; GoTo then replaces the
                    // draft.
                    next();
                    restart?.Invoke();
                }, default, TaldatiaGamepadPlacement.Inline);
                buttons.AddSecondarySpecial(TaldatiaModsText.Discard, () =>
                {
                    close();
                    Discard();
                    next();
                }, default, TaldatiaGamepadPlacement.Inline);
            });
        }, () => list?.FocusChosen())
        {
            Width = TaldatiaLength.Pixels(QuestionWidth),
        };
        TaldatiaCorePlugin.Instance.UI.ShowPage(question, true);
    }

    /// <summary>
    /// Asks before writing the shown mod's changes.
    /// </summary>
    private void AskSave()
    {
        // A group page has no config to save. A clean draft has nothing to write.
        if (!HasMod || !IsDirty)
        {
            return;
        }
        TaldatiaCorePlugin.Instance.UI.ShowConfirm(
            TaldatiaModsText.SaveTitle,
            string.Format(TaldatiaModsText.SaveMessage, Mod.Name),
            () => SaveDraft()?.Invoke());
    }

    /// <summary>
    /// Puts the whole page back in the draft, which also lets a mod that changed its default be
    /// reset to it. Nothing is written until Save.
    /// </summary>
    private void AskDefaults()
    {
        if (!HasMod)
        {
            return;
        }
        TaldatiaCorePlugin.Instance.UI.ShowConfirm(
            TaldatiaModsText.DefaultsTitle,
            string.Format(TaldatiaModsText.DefaultsMessage, Mod.Name),
            ResetToDefaults);
    }

    private void ResetToDefaults()
    {
        if (!HasMod) return;

        // The reset only touches rows that Resettable returns, so hidden advanced settings stay as
        // they are unless they are shown.
        foreach (var row in TaldatiaModsPage.Resettable(Mod, TaldatiaModsWindowHost.ShowAdvanced.Value))
        {
            // This only changes the draft, so the change can still be dropped before Save.
            draft.Set(row.Entry, row.Entry.DefaultValue);
        }
        page.Refresh();
    }

    /// <summary>
    /// Writes the draft and refreshes what the pages say, so the header and the footer match the
    /// files that were just written.
    /// </summary>
    private Action SaveDraft()
    {
        // This must run before Save: after saving, the draft may no longer report the Enabled
        // change.
        var restart = RestartNotice();
        draft.Save();
        page.Refresh();
        return restart;
    }

    /// <summary>
    /// The Restart prompt for a mod that was switched this visit, for once the page has closed.
    /// </summary>
    private Action RestartNotice()
    {
        ConfigEntry<bool> enabled;
        // There is no prompt on a group page, for a mod with no Enabled entry, or when Enabled was
        // not changed.
        if (!HasMod || (enabled = Mod.Enabled) == null || !draft.Changes(enabled))
        {
            return null;
        }
        // The draft value is read, not the stored one, so the message names the state just saved.
        var state = (bool)draft.Get(enabled) ? TaldatiaModsText.On : TaldatiaModsText.Off;
        var message = string.Format(TaldatiaModsText.RestartMessage, Mod.Name, state);
        return () => TaldatiaCorePlugin.Instance.UI.ShowMessage(TaldatiaModsText.RestartTitle, message, null);
    }

    private void Discard()
    {
        draft.Discard();
        page.Refresh();
    }

}
