using System;
using System.Linq;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A slider between a minimum and a maximum.</summary>
public sealed class TaldatiaSlider : TaldatiaControl
{
    private readonly float _min;
    private readonly float _max;
    private readonly Func<float> _get;
    private readonly Action<float> _set;
    /// <summary>
    /// When set, the slider takes whole numbers only, and the default decimals are worked out with
    /// that in mind.
    /// </summary>
    private readonly bool _wholeNumbers;

    public TaldatiaSlider(
        float min, float max, Func<float> get, Action<float> set,
        bool wholeNumbers = false)
    {
        _min = min;
        _max = max;
        _get = get;
        _set = set;
        _wholeNumbers = wholeNumbers;
    }

    /// <summary>How many decimals the value shows; null works it out from
    /// the range.</summary>
    public int? Decimals { get; set; }

    internal override TaldatiaWidget BuildWidget(Transform parent)
    {
        // Decimals set by the caller win; only when it is null does TaldatiaSliderSteps work out a
        // count from the range and the whole-number setting.
        return new TaldatiaSliderWidget(
            TaldatiaWidgets.InputRow(parent), _min, _max, _wholeNumbers,
            Decimals ?? TaldatiaSliderSteps.Decimals(_wholeNumbers, _min, _max),
            _get, Guarded(_set), Watcher.Logger);
    }
}
