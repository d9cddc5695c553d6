/*
 * Lets the user pick one of several named options, with the current pick read and written as an
 * index into the option list through the given callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A choice of one out of two or more named values.
    /// </summary>
    public sealed class TaldatiaChoice : TaldatiaControl
    {
        private readonly IReadOnlyList<string> _options;
        private readonly Func<int> _get;
        private readonly Action<int> _set;

        public TaldatiaChoice(IReadOnlyList<string> options, Func<int> get, Action<int> set)
        {
            _options = options;
            _get = get;
            _set = set;
        }

        /// <summary>
        /// The setter is wrapped by Guarded, so each change runs through the component's runner and
        /// is guarded and logged when the page has a logger.
        /// </summary>
        internal override TaldatiaWidget BuildWidget(Transform parent) =>
            new TaldatiaChoiceWidget(TaldatiaWidgets.InputRow(parent), _options, _get, Guarded(_set));
    }
}
