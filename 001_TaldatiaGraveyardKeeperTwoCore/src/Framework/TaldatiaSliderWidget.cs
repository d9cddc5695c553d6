/*
 * Binds a float setting to a notched slider whose positions count steps up from the minimum, with
 * minus and plus buttons, a value label and a typed-entry prompt. The constructor builds the
 * controls and hands them by name to the game's native UISlider script. It ends with Refresh so
 * the view starts level with the stored value. Refresh reads through the getter and places the
 * slider silently. Changes from the native script, the pad nudge or the prompt all go back through
 * the setter.
 */
using System;
using System.Globalization;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal sealed class TaldatiaSliderWidget : TaldatiaWidget
{
    /// <summary>
    /// Typed values are rounded to this many places, matching the four places Format shows.
    /// </summary>
    private const int _maxDecimals = 4;
    private const float _numberGap = 2f;

    private readonly Slider _slider;
    private readonly TextMeshProUGUI _amount;
    private readonly Func<float> _get;
    private readonly Action<float> _set;
    private readonly float _min;
    private readonly float _max;
    /// <summary>
    /// One notch's worth of value: notch n stands for _min + n * _stepSize, so min 0, step 0.5,
    /// notch 3 gives 1.5.
    /// </summary>
    private readonly float _stepSize;
    private readonly bool _wholeNumbers;
    /// <summary>
    /// Places derived from the step size, used by Snap to round away float drift in min plus
    /// offset.
    /// </summary>
    private readonly int _decimals;
    private readonly BepInEx.Logging.ManualLogSource _logger;

    public TaldatiaSliderWidget(TaldatiaWidgets.SettingParts parts, float min, float max, bool wholeNumbers, int decimals,
        Func<float> get, Action<float> set, BepInEx.Logging.ManualLogSource logger) : base(parts.Row, parts.Name)
    {
        _logger = logger;
        _get = get;
        _set = set;
        _min = min;
        _max = max;
        _wholeNumbers = wholeNumbers;
        _stepSize = TaldatiaSliderSteps.StepSize(wholeNumbers, decimals, min, max);
        _decimals = TaldatiaSliderSteps.DecimalPlaces(_stepSize);

        // A range that is not finite gets a single notch; otherwise the notch count is capped at 2^30-1.
        int steps = float.IsFinite(max - min) ? Math.Clamp(Mathf.RoundToInt(Math.Min((max - min) / _stepSize, 1073741823)), 1, 1073741823) : 1;

        LazyButton decrease = TaldatiaTheme.Minus(parts.Control);
        _slider = Track(parts.Control, steps);
        LazyButton increase = TaldatiaTheme.Plus(parts.Control);

        RectTransform number = TaldatiaWidgets.NumberSlot(parts.Control);
        _amount = TaldatiaUi.Stretch(TaldatiaUi.Text(number, TaldatiaTheme.Value), -_numberGap, 0, 0, 0);
        _amount.overflowMode = TextOverflowModes.Overflow;
        _amount.raycastTarget = true;

        // The native widget swallows pointer clicks even with mouse-moved pausing off, but never a mouse button, so
        // the typing window is a mouse click on the number while a gamepad confirm still works.
        Button typing = _amount.gameObject.AddComponent<Button>();
        typing.targetGraphic = _amount;
        typing.navigation = Navigation.defaultNavigation with { mode = Navigation.Mode.None };
        typing.onClick.AddListener(TypeValue);

        // Pad input does not reach the slider, so on a pad left/right nudges it and up/down changes focus.
        GamepadNavigationItem pad = GamepadStop(Nudge);
        // The native script's private fields are filled by name with the parts built above.
        UISlider setting = TaldatiaGameScript.Add<UISlider>(parts.Control,
            ("slider", _slider), ("increaseButton", increase), ("decreaseButton", decrease), ("amountLabel", _amount),
            ("gamepadNavigationItem", pad));
        // The callback adds the offset to the minimum and rounds it to the step's places. With min
        // 0.1, an offset of 0.2 can land on 0.3000001; with one decimal place that snaps to 0.3
        // before it is shown and stored.
        setting.Initialize(above =>
        {
            float value = Snap(_min + above);
            _amount.text = Format(value);
            _set(value);
        }, 0, _stepSize);
        // Reapplied after Initialize so the track ends at the notch count computed above.
        _slider.maxValue = steps;
        TaldatiaGameScript.SilenceKeys(setting, true);

        Refresh();
    }

    public override void Refresh()
    {
        float value = _get();
        // Value back to notch, for example value 2.5, min 0, step 0.5 gives notch 5; without
        // notify, so placing it does not call the setter again.
        _slider.SetValueWithoutNotify(Mathf.Round((value - _min) / _stepSize));
        _amount.text = Format(value);
    }

    /// <summary>
    /// One notch per unit of delta, kept on the track; assigning value, unlike Refresh, raises the
    /// slider's change event.
    /// </summary>
    private void Nudge(int delta) => _slider.value = Mathf.Clamp(_slider.value + delta, _slider.minValue, _slider.maxValue);

    private static Slider Track(Transform parent, int steps)
    {
        Slider slider = TaldatiaTheme.SliderTrack(parent);
        TaldatiaUi.Fill((RectTransform)slider.transform, 1f);
        // Listeners the themed track came with are cleared so only those added later react to it.
        slider.onValueChanged.RemoveAllListeners();
        slider.wholeNumbers = true;
        slider.minValue = 0;
        slider.maxValue = steps;
        return slider;
    }

    private void TypeValue()
    {
        if (!Interactable) return;
        TaldatiaPrompts.Prompt(TitleText, Format(_get()), "", text =>
        {
            // Input that does not parse leaves the setting as it was. Invariant culture reads
            // "1.5" the same on every system.
            if (!float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float typed)) return;
            typed = Mathf.Clamp(typed, _min, _max);
            // A typed value is clamped but not snapped to a notch. With step 0.5, typing 1.23
            // stores 1.23, and Refresh puts the slider on notch 2 while the label shows 1.23.
            _set(_wholeNumbers ? Mathf.Round(typed) : (float)Math.Round(typed, _maxDecimals));
            Refresh();
        }, null, _logger, wholeNumbers: _wholeNumbers);
    }

    /// <summary>
    /// Removes float noise beyond the step's places, e.g. 0.30000001 to 0.3 with one place.
    /// </summary>
    private float Snap(float value) => (float)Math.Round(value, _decimals);

    // Invariant culture, up to four decimals, never in exponent form.
    private static string Format(float value) => value.ToString("0.####", CultureInfo.InvariantCulture);
}
