using System;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// What the footer of a page is built with: actions on the primary, secondary and the two special
    /// face buttons.
    /// </summary>
    public sealed class TaldatiaFooterBuilder
    {
        /// <summary>
        /// Every footer action is added on this one page builder.
        /// </summary>
        private readonly TaldatiaPageBuilder _row;

        internal TaldatiaFooterBuilder(TaldatiaPageBuilder row) => _row = row;

        /// <summary>Adds an action on the primary face button.</summary>
        public void AddPrimary(string label, Action onPress, TaldatiaBinding<bool> disabled = default,
            TaldatiaGamepadPlacement gamepad = TaldatiaGamepadPlacement.Inline)
        {
            // A default disabled binding reads false, so the action starts enabled.
            _row.AddAction(TaldatiaFaceButton.Primary, label, onPress, disabled, gamepad);
        }

        /// <summary>Adds an action on the secondary face button.</summary>
        public void AddSecondary(string label, Action onPress, TaldatiaBinding<bool> disabled = default,
            TaldatiaGamepadPlacement gamepad = TaldatiaGamepadPlacement.Inline)
        {
            // Like the primary action, it is enabled unless a binding says otherwise.
            _row.AddAction(TaldatiaFaceButton.Secondary, label, onPress, disabled, gamepad);
        }

        /// <summary>Adds an action on the primary special face button.</summary>
        public void AddPrimarySpecial(string label, Action onPress, TaldatiaBinding<bool> disabled = default,
            TaldatiaGamepadPlacement gamepad = TaldatiaGamepadPlacement.Inline)
        {
            // Gamepad placement defaults to inline, as for the other face buttons.
            _row.AddAction(TaldatiaFaceButton.PrimarySpecial, label, onPress, disabled, gamepad);
        }

        /// <summary>Adds an action on the secondary special face button.</summary>
        public void AddSecondarySpecial(string label, Action onPress, TaldatiaBinding<bool> disabled = default,
            TaldatiaGamepadPlacement gamepad = TaldatiaGamepadPlacement.Inline)
        {
            // Each action takes its own face button.
            _row.AddAction(TaldatiaFaceButton.SecondarySpecial, label, onPress, disabled, gamepad);
        }
    }
}
