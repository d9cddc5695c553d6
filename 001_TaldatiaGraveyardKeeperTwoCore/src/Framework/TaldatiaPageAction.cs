/*
 * Describes one gamepad face action for a page. It is built in one of two ways. It can wrap an
 * existing button and read that button's label, enabled state and shown state live. Or it can be
 * built from a label, callbacks and a disabled binding, and is then placed at the bottom.
 */
using System;
using LazyBearTechnology;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal sealed class TaldatiaPageAction
{
    private readonly TaldatiaBinding<bool> _disabled;
    private readonly string _label;

    public string HoldLabel { get; } = string.Empty;

    public TaldatiaPageAction(TaldatiaFaceButton face, TaldatiaButton button, TaldatiaGamepadPlacement placement)
    {
        Face = face;
        Button = button;
        Placement = placement;
        _label = string.Empty;
        // Running the action presses the wrapped button, and HoldRun stays null.
        Run = button.Press;
    }

    public TaldatiaPageAction(TaldatiaFaceButton face, string label, Action run, TaldatiaBinding<bool> disabled,
        Action holdRun, string holdLabel)
    {
        Face = face;
        _label = label;
        Run = run;
        _disabled = disabled;
        HoldRun = holdRun;
        HoldLabel = holdLabel;
        Placement = TaldatiaGamepadPlacement.Bottom;
    }

    public TaldatiaFaceButton Face { get; }
    public TaldatiaButton Button { get; }
    public TaldatiaGamepadPlacement Placement { get; }
    public Action Run { get; }
    public Action HoldRun { get; }
    public string Label => Button == null ? _label : Button.Label;
    /// <summary>
    /// Without a button, _disabled must be set or reading Enabled throws. A disabled action of this
    /// kind is also hidden.
    /// </summary>
    public bool Enabled => Button == null ? !_disabled.Current : Button.Pressable;
    public bool Shown => Button == null ? Enabled : Button.Reachable;

    /// <summary>
    /// Every face not listed maps to SaveImport.
    /// </summary>
    public GameKey Key => Face switch
    {
        TaldatiaFaceButton.Primary => GameKey.Select,
        TaldatiaFaceButton.Secondary => GameKey.Back,
        TaldatiaFaceButton.PrimarySpecial => GameKey.Action,
        _ => GameKey.SaveImport
    };
}
