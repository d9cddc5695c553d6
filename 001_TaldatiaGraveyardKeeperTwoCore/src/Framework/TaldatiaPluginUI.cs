/*
 * Gives a plugin its UI entry points: fades, key hints, hint and speech bubbles, popups, settings
 * and group pages, IMGUI drawing and debug windows. Nearly every method registers its result with
 * one of the owner's subscription lists, Subscriptions or SessionSubscriptions, and returns the
 * registration handle so the caller can remove it early. Popups all pass through OwnPopup, which
 * removes a popup's registration when the popup closes itself. Tick forwards to every debug window
 * made here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    using BepInEx.Configuration;
    using UnityEngine;

    public sealed class TaldatiaPluginUI
    {
        /// <summary>
        /// Supplies the logger, metadata, events, running state and both subscription lists used
        /// below.
        /// </summary>
        private readonly TaldatiaFrameworkPlugin _owner;
        /// <summary>
        /// Debug windows made by CreateDebugWindow; each removes itself when the owner's
        /// Subscriptions is undone, and Tick walks this list.
        /// </summary>
        private readonly List<TaldatiaGuiWindow> _windows = new List<TaldatiaGuiWindow>();
        internal TaldatiaPluginUI(TaldatiaFrameworkPlugin owner) { _owner = owner; }

        public IDisposable FadeThrough(Action whileBlack)
        {
            // Set when the registration below is disposed, whether by the caller or by the session
            // list.
            bool calledOff = false;
            IDisposable owned = _owner.SessionSubscriptions.Add(() => calledOff = true);
            TaldatiaUI.FadeThrough(() =>
            {
                // A fade cancelled before the screen went black skips the callback.
                if (calledOff) return;
                // The registration is dropped before the callback runs; the callback then runs
                // through TaldatiaSafe.Run with the plugin logger and a label naming it.
                owned.Dispose();
                TaldatiaSafe.Run(whileBlack, _owner.PluginLogger, "TaldatiaPluginUI.FadeThrough|" + TaldatiaSafe.Describe(whileBlack));
            });
            // The same handle cancels the pending callback.
            return owned;
        }

        public IDisposable ShowKeyHints(params TaldatiaKeyHint[] hints)
        {
            // Key hints are registered with the session list, not the mod list.
            return _owner.SessionSubscriptions.Add(
                TaldatiaKeyHints.Show(hints, _owner.PluginLogger));
        }

        public TaldatiaInteractionHint CreateHint()
        {
            // The constructor is internal, so hints come from here; Owned joins a save-closed
            // subscription and a mod subscription, both calling Hide, and disposing the hint
            // releases both.
            TaldatiaInteractionHint hint = new TaldatiaInteractionHint();
            hint.Owned = TaldatiaUndo.All(
                _owner.Events.SaveClosed(hint.Hide),
                _owner.Subscriptions.Add(hint.Hide));
            return hint;
        }

        public TaldatiaBubble CreateBubble()
        {
            // Same wiring as CreateHint: the bubble hides when a save closes or the mod's
            // subscriptions are undone.
            TaldatiaBubble bubble = new TaldatiaBubble();
            bubble.Owned = TaldatiaUndo.All(
                _owner.Events.SaveClosed(bubble.Hide),
                _owner.Subscriptions.Add(bubble.Hide));
            return bubble;
        }

        public IDisposable OpenStorage(IDictionary<string, int> contents, string titleKey, int slots, params string[] itemIds)
        {
            // Every popup below passes OwnPopup an opener that takes the closed callback, so the
            // popup can report its own closing.
            return OwnPopup(closed => TaldatiaStorageWindow.Open(contents, titleKey, slots, itemIds,
                _owner.PluginLogger, closed));
        }

        public IDisposable ShowPrompt(string title, string current, Action<string> onSave,
            string placeholder = "", Action onCancel = null)
        {
            // Null leaves whole numbers, character limit, width and pause to TaldatiaPrompts.
            return ShowPrompt(title, current, onSave, placeholder, onCancel, null, null, null);
        }

        public IDisposable ShowPrompt(string title, string current, Action<string> onSave,
            string placeholder, Action onCancel, bool? wholeNumbers, int? characterLimit,
            TaldatiaLength? width = null, bool? pauseGame = null)
        {
            return OwnPopup(closed => TaldatiaPrompts.Prompt(title, current, placeholder, onSave,
                onCancel, _owner.PluginLogger, closed, wholeNumbers, characterLimit, width, pauseGame));
        }

        public IDisposable ShowConfirm(string title, string message, Action onYes, Action onNo = null)
        {
            // Null width and pause leave both to TaldatiaPrompts, as in the short ShowPrompt.
            return ShowConfirm(title, message, onYes, onNo, null, null);
        }

        public IDisposable ShowConfirm(string title, string message, Action onYes, Action onNo,
            TaldatiaLength? width, bool? pauseGame = null)
        {
            return OwnPopup(closed => TaldatiaPrompts.Confirm(title, message, onYes, onNo,
                _owner.PluginLogger, closed, width, pauseGame));
        }

        public IDisposable ShowMessage(string title, string message, Action onOk = null)
        {
            return ShowMessage(title, message, onOk, null, null);
        }

        public IDisposable ShowMessage(string title, string message, Action onOk,
            TaldatiaLength? width, bool? pauseGame = null)
        {
            return OwnPopup(closed => TaldatiaPrompts.Message(title, message, onOk,
                _owner.PluginLogger, closed, width, pauseGame));
        }

        public IDisposable ShowMenu(IReadOnlyList<TaldatiaMenuItem> items, Vector2? position = null)
        {
            return OwnPopup(closed => TaldatiaGameWindows.Menu(items, position, _owner.PluginLogger,
                closed));
        }

        public IDisposable ShowItemPicker(Func<string, bool> filter, Action<string> onChosen,
            string headerKey = null)
        {
            return OwnPopup(closed => TaldatiaGameWindows.ItemPicker(filter, onChosen, headerKey,
                _owner.PluginLogger, closed));
        }

        public IDisposable ShowItemCount(string itemId, int min, int max, Action<int> onConfirm)
        {
            return OwnPopup(closed => TaldatiaGameWindows.ItemCount(itemId, min, max, onConfirm,
                _owner.PluginLogger, closed));
        }

        [Obsolete("Use Interactions.Register with a position, then Player.WalkTo and TaldatiaPlayer.Face. This does nothing and goes away in the next major version.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IDisposable AddObjectAction(TaldatiaObjectAction action)
        {
            return TaldatiaUndo.None;
        }

        //IMGUI drawing. The callback only runs while the mod is on.
        public IDisposable DrawGui(Action draw)
        {
            return _owner.Subscriptions.Add(TaldatiaGui.Add(draw,
                () => _owner.IsRunning, _owner.PluginLogger));
        }

        public IDisposable AddSettingsPage(string title, Action<TaldatiaPageBuilder> build,
            bool replaceDefault = false)
        {
            // Pages are keyed by the mod's GUID.
            return _owner.Subscriptions.Add(TaldatiaSettingsPages.Add(_owner.Metadata.GUID, title,
                build, replaceDefault, _owner.PluginLogger));
        }

        public IDisposable AddSettingsPage(TaldatiaPage page, bool replaceDefault = false)
        {
            // Adapts a prebuilt page to the builder form by mounting it on the builder's root.
            return _owner.Subscriptions.Add(TaldatiaSettingsPages.Add(_owner.Metadata.GUID,
                page.Title, builder => page.Mount(builder.Root, null, _owner.PluginLogger), replaceDefault, _owner.PluginLogger));
        }

        //A tab on the mod's own group. Skipped and said so when the mod
        //has no group, since there is nowhere to put the tab.
        public IDisposable AddGroupPage(string title, Action<TaldatiaPageBuilder> build)
        {
            // The group is found through the mod's GUID.
            TaldatiaModGroup group = TaldatiaModInfos.GroupOf(_owner.Metadata.GUID);
            if (group == null)
            {
                _owner.PluginLogger.LogWarning("AddGroupPage|Skipped the group tab '"
                    + title + "', since the mod is in no group. Give it a ModGroupName "
                    + "in its ModInfo first.");
                // Nothing is registered; TaldatiaUndo.None still lets the caller dispose the
                // result as usual.
                return TaldatiaUndo.None;
            }

            return _owner.Subscriptions.Add(TaldatiaGroupPages.Add(_owner.Metadata.GUID,
                group.Key, title, build, _owner.PluginLogger));
        }

        //A page in its own window, optionally over other windows.
        public IDisposable ShowPage(TaldatiaPage page, bool overOthers = false)
        {
            return OwnPopup(closed => TaldatiaPageWindow.Show(page, _owner.PluginLogger, closed, overOthers));
        }

        public bool CanShowPage
        {
            // Read straight from TaldatiaPageWindow at each access.
            get { return TaldatiaPageWindow.CanShow; }
        }

        public IDisposable ShowPage(string title, Action<TaldatiaPageBuilder, Action> build,
            TaldatiaLength? width = null, TaldatiaLength? height = null, Action dismissed = null,
            bool overOthers = false)
        {
            TaldatiaPage page = new TaldatiaPage(title, build, dismissed);
            // A missing size becomes Auto, so ShowPage("Title", build) gives an Auto by Auto page.
            page.Width = width ?? TaldatiaLength.Auto;
            page.Height = height ?? TaldatiaLength.Auto;
            return ShowPage(page, overOthers);
        }

        //An IMGUI window drawn while the mod is on, with an optional toggle.
        public TaldatiaGuiWindow CreateDebugWindow(string title, Action draw,
            ConfigEntry<KeyboardShortcut> toggle = null)
        {
            TaldatiaGuiWindow window = new TaldatiaGuiWindow(title, draw, toggle);
            // Tracked for Tick; the removal registered next stops ticking once the mod's
            // subscriptions are undone.
            _windows.Add(window);
            _owner.Subscriptions.Add(() => _windows.Remove(window));
            // DrawGui registers the drawing with Subscriptions itself, so its returned handle is
            // not needed here.
            DrawGui(window.Draw);
            return window;
        }

        private IDisposable OwnPopup(Func<Action, IDisposable> open)
        {
            //The popup may close while it is still being opened, so the
            //dispose is held back until open returns. A popup that declined
            //to open is not owned.
            IDisposable owned = null;
            bool closedAlready = false;
            // Example: an opener that calls closed before returning finds owned null, so
            // closedAlready is set and the registration is disposed right after Add, and the
            // handle returned is already disposed.
            IDisposable openSubscription = open(() =>
            {
                if (owned == null) { closedAlready = true; return; }
                owned.Dispose();
            });
            // A reference check: an opener that declined returns TaldatiaUndo.None, which goes
            // back unregistered; a later closed call then only sets the flag.
            if (openSubscription == TaldatiaUndo.None) return openSubscription;
            // A close arriving after this point disposes the registration handle directly.
            owned = _owner.SessionSubscriptions.Add(openSubscription);
            if (closedAlready) owned.Dispose();
            return owned;
        }

        internal void Tick()
        {
            // Each tracked debug window gets its per-frame Tick.
            foreach (TaldatiaGuiWindow window in _windows) window.Tick();
        }
    }
}
