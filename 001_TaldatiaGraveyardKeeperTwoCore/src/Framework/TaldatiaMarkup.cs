namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    public static class TaldatiaMarkup
    {
        /// <summary>
        /// For example, Icon("coin") gives (*coin*), which TaldatiaLocaleMarkup turns into a sprite
        /// tag.
        /// </summary>
        public static string Icon(string name)
        {
            return "(*" + name + "*)";
        }

        public static string Weekday(TaldatiaWeekday day)
        {
            // The enum name is lowercased, so a member named Monday gives (*day_monday*).
            return Icon("day_" + day.ToString().ToLowerInvariant());
        }

        public static string Localized(string key)
        {
            return "#(" + key + ")";
        }
    }
}
