/*
 * Shows an off or on setting as a choice of two, mapping the boolean that the callbacks read and
 * write onto the choice index.
 */
using System;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A toggle: off or on, shown as a choice of two.
    /// </summary>
    public sealed class TaldatiaToggle : TaldatiaControl
    {
        private readonly Func<bool> _get;
        private readonly Action<bool> _set;

        public TaldatiaToggle(Func<bool> get, Action<bool> set)
        {
            _get = get;
            _set = set;
        }

        /// <summary>
        /// Off is index 0 and on is index 1: a get returning true selects the second option, and
        /// picking index 1 sets true while any other index sets false.
        /// </summary>
        internal override TaldatiaWidget BuildWidget(Transform parent) =>
            new TaldatiaChoiceWidget(TaldatiaWidgets.InputRow(parent),
                new[] { LLBase.L("ui_off"), LLBase.L("ui_on") },
                () => _get() ? 1 : 0, Guarded<int>(index => _set(index == 1)));
    }
}
