using BepInEx.Logging;
using LazyBearTechnology;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A live patch of the page. When its game state changes, only its own children are rebuilt;
    /// the rest of the page and its cursor are untouched.
    /// </summary>
    public sealed class TaldatiaRegion(Action<TaldatiaPageBuilder> build) : TaldatiaBox
    {
        /// <summary>How far apart the items are.</summary>
        public float? Gap { get; set; }

        /// <summary>
        /// Rebuilds the contents. The region asks for it itself when one of its watchers fires.
        /// <para>
        /// Can be asked from outside too - from a pager that changes what it shows, or a deferred
        /// action that runs once the page is quiet. Does nothing unless the region is built, and
        /// no rebuild runs inside another: its pass reapplies layout, which could trigger rebuilds
        /// of its own, and each of those another, and so on down the nesting.
        /// </para></summary>
        public void Rebuild()
        {
            // Returns before it is built (no box or logger yet) and while a rebuild is already
            // running, so a rebuild set off from inside this one is dropped.
            if (_box == null || _logger == null || _building) return;
            _building = true;
            try { BuildContent(_box, _logger); }
            finally { _building = false; }
            // Runs after the flag is lowered, so a rebuild asked for from here is not blocked by
            // the guard.
            _box.GetComponentInParent<TaldatiaPageWindow>()?.ContentChanged();
        }

        private void BuildContent(RectTransform box, ManualLogSource logger)
        {
            // Any key capture is cancelled before the old children are cleared, since it may
            // belong to one of them.
            TaldatiaKeyCapture.CancelAny();
            TaldatiaUi.Clear(box);
            // The box's watcher, if it has one, starts over with the new children.
            box.GetComponent<TaldatiaPageWatcher>()?.Reset();
            // Kept so that Refresh reaches the builder of the latest pass.
            TaldatiaPageBuilder builder = _builder = TaldatiaPageBuilder.Create(box, logger);
            TaldatiaSafe.Run(() => build(builder), logger, "TaldatiaRegion|Building the region");
            LayoutRebuilder.MarkLayoutForRebuild(box);
            // Rebuilding the buttons while one is focused cancels the focus. The navigation survives,
            // but Select was not called for the new item, so it draws no cursor even though it is the
            // one that receives the Confirm. Reassign the items of the navigation.
            box.GetComponentInParent<GamepadNavigationController>()?.ReinitItems();
        }

        private RectTransform _box;

        private ManualLogSource _logger;

        private bool _building;

        private TaldatiaPageBuilder _builder;

        /// <summary>Puts the cursor at the first button. For when the watched state makes the buttons the only choice left.</summary>
        public void FocusFirst()
        {
            // Picks the first item that is both enabled and Active; when there is none, null is
            // passed on as it is.
            if (_box != null) TaldatiaPageWindow.FocusOrResume(_box.GetComponentsInChildren<GamepadNavigationItem>().FirstOrDefault(item => item.isActiveAndEnabled && item.Active));
        }

        /// <summary>
        /// Does nothing until the region has been built once.
        /// </summary>
        public void Refresh() => _builder?.Refresh();

        protected internal override RectTransform Build(Transform parent)
        {
            _box = TaldatiaUi.Column(parent, "Region", TaldatiaPageBuilder.ColumnGap(Gap));
            Place(_box);
            // Must be set before the first Rebuild, which returns early without a logger.
            _logger = Watcher.Logger;
            Rebuild();
            // Registered only after the first build, so that build never comes from a watcher.
            Watcher.Widgets.Add(new TaldatiaRegionWidget(_box, this));
            return _box;
        }
    }
}
