using System;
using System.Collections.Generic;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;
namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// The "Mod Settings" button, cloned from the menu's own Settings button so it is the same
    /// thing in the same list.
    ///
    /// A menu that is already on screen is laid out again by hand: nothing else rebuilds it, so
    /// without this a new button draws over whatever sits under it.
    /// </summary>
    internal static class TaldatiaModSettingsButton
    {
        /// <summary>The label token the button's text is looked up by.</summary>
        internal const string LabelToken = "taldatia_mod_settings";

        internal const string LabelText = "Mod Settings";

        private const string _name = "TaldatiaModSettingsButton";
        private const string _spacerName = "TaldatiaModSettingsSpacing";
        private static readonly List<GameObject> _created = new();

        private static readonly AccessTools.FieldRef<UIMainMenuWindow, LazyButton> _settingsButton =
            AccessTools.FieldRefAccess<UIMainMenuWindow, LazyButton>("gameSettingsButton");

        private static readonly AccessTools.FieldRef<UIGamePauseWindow, LazyButton> _pauseSettingsButton =
            AccessTools.FieldRefAccess<UIGamePauseWindow, LazyButton>("settingsBtn");

        // Only instances in a live scene, so copies that are not in any scene are skipped.
        internal static void AddToOpenMenus()
        {
            foreach (var menu in Resources.FindObjectsOfTypeAll<UIMainMenuWindow>())
            {
                // Prefabs and other assets that are not in a scene are skipped, so no button is
                // added to them.
                if (!menu.gameObject.scene.IsValid()) continue;

                Create(menu);
                Relayout(menu);
            }

            foreach (var pause in Resources.FindObjectsOfTypeAll<UIGamePauseWindow>())
            {
                if (pause.gameObject.scene.IsValid()) CreateInPause(pause);
            }
        }

        /// <summary>Puts the spacer and the button back right under the menu's Settings button.</summary>
        internal static void MoveUnderSettings(UIMainMenuWindow menu) => MoveUnder(_settingsButton.Invoke(menu));

        /// <summary>See <see cref="MoveUnderSettings(UIMainMenuWindow)"/>.</summary>
        internal static void MoveUnderSettings(UIGamePauseWindow pause) => MoveUnder(_pauseSettingsButton.Invoke(pause));

        private static void MoveUnder(LazyButton settings)
        {
            if (settings == null) return;

            var parent = settings.transform.parent;
            var spacer = parent.Find(_spacerName);
            var button = parent.Find(_name);

            var anchor = settings.transform.GetSiblingIndex();
            // The spacer goes directly under Settings and the button directly under the spacer.
            // When there is no spacer, the button goes directly under Settings.
            if (spacer != null) spacer.SetSiblingIndex(anchor += 1);
            if (button != null) button.SetSiblingIndex(anchor + 1);
        }

        /// <summary>Removes every copy made, so a plugin disabled on reload leaves no trace.</summary>
        internal static void RemoveAll()
        {
            foreach (var button in _created)
            {
                // A button the scene has already destroyed compares equal to null and is skipped.
                if (button != null) UnityEngine.Object.DestroyImmediate(button);
            }
            _created.Clear();

            // The menus lost a row, so they are laid out again.
            foreach (var menu in Resources.FindObjectsOfTypeAll<UIMainMenuWindow>())
            {
                if (menu.gameObject.scene.IsValid()) Relayout(menu);
            }
        }

        internal static void Create(UIMainMenuWindow menu)
        {
            var settings = _settingsButton.Invoke(menu);
            // An existing button with this name makes the call do nothing, so calling it again
            // never adds a second button.
            if (settings == null || settings.transform.parent.Find(_name) != null) return;

            var clone = UnityEngine.Object.Instantiate(settings.gameObject, settings.transform.parent);
            clone.name = _name;
            Track(clone);
            // Right under Settings.
            clone.transform.SetSiblingIndex(settings.transform.GetSiblingIndex() + 1);

            var button = clone.GetComponent<LazyButton>();
            // The clone arrives with Settings' own click handlers, which are removed here so it
            // does not also open Settings.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(Open);
            // Gamepad navigation is set up again for the clone after its listeners change.
            button.SetCallbacksIntoGamepadNavigationItem();
            Relabel(clone);
        }

        /// <summary>Remembers a copy, dropping the ones already destroyed.</summary>
        private static void Track(GameObject created)
        {
            _created.RemoveAll(old => old == null);
            _created.Add(created);
        }

        /// <summary>Sizes the menu to its children again.</summary>
        internal static void Relayout(UIMainMenuWindow menu)
        {
            ((RectTransform)menu.transform).RefreshContentFitterAndDisable();
        }

        // The Esc menu keeps a spacer above Settings; it is copied too, so the new button is
        // spaced like the rest.
        internal static void CreateInPause(UIGamePauseWindow pause)
        {
            var settings = _pauseSettingsButton.Invoke(pause);
            if (settings == null || settings.transform.parent.Find(_name) != null) return;

            var parent = settings.transform.parent;
            var anchor = settings.transform.GetSiblingIndex();

            var clone = UnityEngine.Object.Instantiate(settings.gameObject, parent);
            clone.name = _name;
            Track(clone);
            // The spacer is inserted at the same index afterwards, which pushes the button down.
            // The order becomes Settings, spacer, button.
            clone.transform.SetSiblingIndex(anchor + 1);

            if (anchor > 0)
            {
                var above = parent.GetChild(anchor - 1);
                // The child above counts as a spacer only if it is not a button, so a button is
                // never copied as one.
                if (above.GetComponent<LazyButton>() == null)
                {
                    var spacer = UnityEngine.Object.Instantiate(above.gameObject, parent);
                    spacer.name = _spacerName;
                    Track(spacer);
                    spacer.transform.SetSiblingIndex(anchor + 1);
                }
            }

            var button = clone.GetComponent<LazyButton>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                pause.Close();

                // Back to the Esc menu when the manager closes.
                if (!TaldatiaModsScreen.Show(() => pause.Open(null))) pause.Open(null);
            });
            button.SetCallbacksIntoGamepadNavigationItem();
            Relabel(clone);
        }

        private static void Relabel(GameObject clone)
        {
            // Inactive labels are relabelled too, so the text stays correct once they are shown.
            foreach (var label in clone.GetComponentsInChildren<LocalizedLabel>(true))
            {
                label.langToken = LabelToken;
                label.Localize();
            }
        }

        /// <summary>Opens the manager and brings the main menu back when it closes.</summary>
        private static void Open()
        {
            // In a run there is no main menu to bring back.
            if (TaldatiaGame.IsInGame)
            {
                TaldatiaModsScreen.Show(null);
                return;
            }

            var menu = LazyUI.GetWindow<UIMainMenuWindow>();
            if (menu == null)
            {
                TaldatiaModsScreen.Show(null);
                return;
            }

            menu.Close();
            // When Show fails, its callback will not run, so the menu is reopened here.
            if (!TaldatiaModsScreen.Show(() => menu.Open(null))) menu.Open(null);
        }
    }
}
