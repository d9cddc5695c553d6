/*
 * Declares the shared enums for alignment, length units, gamepad placement, face buttons, icons,
 * sprite sources, text size, text role and image fit, plus a few fixed UI strings.
 */
namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    public enum TaldatiaAlign { Start, Center, End }

    internal enum TaldatiaLengthKind { Auto, Pixels, Percent }

    public enum TaldatiaGamepadPlacement { Inline, Bottom }

    public enum TaldatiaFaceButton { Primary, Secondary, PrimarySpecial, SecondarySpecial }

    public enum TaldatiaIcon { Reset, Left, Right, Minus, Plus }

    public enum TaldatiaSpriteKind { Image, Item, Blueprint, Perk, Buff }

    /// <summary>
    /// Each member has an explicit value rising by 4 from 8 to 28, so casting to int gives that
    /// number; for example, Large gives 20.
    /// </summary>
    public enum TaldatiaTextSize
    {
        ExtraSmall = 8,
        Small = 12,
        Normal = 16,
        Large = 20,
        ExtraLarge = 24,
        ExtraExtraLarge = 28,
    }

    public enum TaldatiaTextKind { Label, Name, Detail, Value, Title }

    public enum TaldatiaImageFit { Inside, Stretch, Width }

    internal static class TaldatiaUiText
    {
        internal const string NoKey = "None";
        internal const string PressKey = "...";
        internal const string PromptFallbackTitle = "Edit";
        internal const string PressKeyboardKey = "Press a keyboard key";
    }
}
