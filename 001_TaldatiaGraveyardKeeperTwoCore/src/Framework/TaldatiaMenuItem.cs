/*
 * One entry for TaldatiaPluginUI.ShowMenu: the label, the action for a press, and whether it can
 * be pressed, true by default.
 */
using System;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    public sealed class TaldatiaMenuItem
    {
        public TaldatiaMenuItem(string label, Action onPressed, bool enabled = true)
        {
            Label = label;
            OnPressed = onPressed;
            Enabled = enabled;
        }

        public string Label { get; }
        public Action OnPressed { get; }
        public bool Enabled { get; }
    }
}
