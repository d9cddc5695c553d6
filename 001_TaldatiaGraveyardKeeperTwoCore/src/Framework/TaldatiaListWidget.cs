/*
 * Presents entries as a column of selectable cards, with the chosen card marked by a visible
 * frame. The chosen index lives outside the widget: it is read through the getter and written
 * through the setter. Choose writes it, Refresh shows only the matching frame, and Picked is
 * raised only for direct clicks. Cycle and FollowFocus change the choice for gamepad use without
 * raising Picked. _focusWhenChosen lets Refresh move gamepad focus to the card once a cycled
 * choice is in place. Callbacks and entry content run through TaldatiaSafe.Run with the logger, so
 * a failure is logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal sealed class TaldatiaListWidget : TaldatiaWidget
    {
        private readonly List<GameObject> _frames = [];
        private readonly List<RectTransform> _cards = [];
        private readonly Func<Int32> _get;
        private readonly Action<Int32> _set;
        private readonly ManualLogSource _logger;

        /// <summary>
        /// The index Cycle asked to focus, or -1 when nothing is pending. Refresh calls FocusChosen
        /// once the getter reports this index, and that call clears it.
        /// </summary>
        private Int32 _focusWhenChosen = -1;

        public Boolean ShowsHint { get; set; } = true;

        public TaldatiaListWidget(Transform parent, IReadOnlyList<TaldatiaListEntry> entries, Func<Int32> get, Action<Int32> set, ManualLogSource logger) : base(TaldatiaUi.Column(parent, "List"))
        {
            _get = get;
            _set = set;
            _logger = logger;

            for (var index = 0; index < entries.Count; index++)
            {
                // Copies the loop index so each card's handlers keep their own number rather than
                // the loop variable.
                var card = index;
                RectTransform body = TaldatiaUi.Card(Root, entries[index].Title);
                Action<TaldatiaPageBuilder> content = entries[index].Content;
                // Entries with a content builder get a nested page column. Others get a plain
                // title, subtitle and detail entry.
                if (content != null)
                {
                    BuildContent(body, content);
                }
                else
                {
                    TaldatiaUi.Entry(body, entries[index].Title, entries[index].Subtitle, false, "", entries[index].Detail);
                }
                GameObject frame = TaldatiaUi.MakeButton(body, () => Choose(card));
                MarkSelect(body);
                _frames.Add(frame);
                _cards.Add(body);
                // When the pointer leaves a card, its frame is set to match whether that card is
                // the chosen one.
                body.GetComponent<LazyButton>().onExit.AddListener(() => frame.SetActive(card == _get()));
            }

            Refresh();
        }

        public Int32 Count => _frames.Count;

        public Action<Int32> Picked { get; set; }

        public Boolean FocusWhenShown { get; set; }

        public GamepadNavigationItem ChosenItem
        {
            get
            {
                var chosen = _get();
                // Candidates are cards whose navigation item exists, is active and enabled, and
                // reports Active. The chosen card is returned if it is a candidate, otherwise the
                // first candidate, or null when none qualify.
                List<GamepadNavigationItem> items = _cards.Select(card => card.GetComponent<GamepadNavigationItem>()).Where(item => item && item.isActiveAndEnabled && item.Active).ToList();
                GamepadNavigationItem current = chosen >= 0 && chosen < _cards.Count ? _cards[chosen].GetComponent<GamepadNavigationItem>() : null;
                return current && items.Contains(current) ? current : items.FirstOrDefault();
            }
        }

        public Int32 FocusedIndex
        {
            get
            {
                // Returns -1 without an active gamepad, without a focused item, or when focus lies
                // outside every card. Otherwise it returns the index of the card containing the
                // focused item.
                if (!LazyInput.IsGamepadActive)
                {
                    return -1;
                }
                GamepadNavigationItem now = Root.GetComponentInParent<GamepadNavigationController>()?.FocusedItem;
                return now is null ? -1 : _cards.FindIndex(card => now.transform.IsChildOf(card));
            }
        }

        public void FollowFocus(Int32 index)
        {
            // Negative indexes and the already chosen card are ignored.
            if (index < 0 || index == _get())
            {
                return;
            }
            var controller = Root.GetComponentInParent<GamepadNavigationController>();
            GamepadNavigationItem current = controller?.FocusedItem;
            Choose(index, picked: false);
            // The item focused before choosing is set again afterwards, so following focus never
            // moves it.
            if (controller != null && current != null)
            {
                controller.SetFocusedItem(current);
            }
        }

        public void FocusChosen()
        {
            // Clearing the request first stops Refresh from focusing again on later calls.
            _focusWhenChosen = -1;
            TaldatiaPageWindow.FocusOrResume(ChosenItem);
        }

        public override void Refresh()
        {
            var chosen = _get();
            for (var index = 0; index < _frames.Count; index++)
            {
                _frames[index].SetActive(index == chosen);
            }
            if (_focusWhenChosen >= 0 && _focusWhenChosen == chosen)
            {
                FocusChosen();
            }
        }

        private void BuildContent(RectTransform card, Action<TaldatiaPageBuilder> content)
        {
            RectTransform column = TaldatiaUi.Column(card, "Content", 6f);
            var builder = TaldatiaPageBuilder.Create(column, _logger);
            // A failure while building one entry's content is logged and does not stop the
            // remaining cards being built.
            TaldatiaSafe.Run(() => content(builder), _logger, "TaldatiaList|The entry content");
        }

        private void Choose(Int32 index, Boolean picked = true)
        {
            // A non-interactable widget ignores clicks, FollowFocus and Cycle alike.
            if (!Interactable)
            {
                return;
            }
            // A failing setter is logged, and Refresh still shows whatever the getter then
            // returns.
            TaldatiaSafe.Run(() => _set(index), _logger, "TaldatiaList|The choose handler");
            Refresh();
            if (picked && Picked != null)
            {
                TaldatiaSafe.Run(() => Picked(index), _logger, "TaldatiaList|The picked handler");
            }
        }

        internal void Cycle(Int32 delta)
        {
            // With zero or one card there is nothing to cycle to.
            if (_frames.Count <= 1)
            {
                return;
            }
            // Wraps around the ends. With 4 cards, chosen 3 and delta 1 give (3+1+4)%4 = 0, and
            // chosen 0 with delta -1 gives 3. Adding the count keeps the sum non-negative.
            _focusWhenChosen = (_get() + delta + _frames.Count) % _frames.Count;
            Choose(_focusWhenChosen, picked: false);
        }

    }
}
