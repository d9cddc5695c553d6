using System.Globalization;
using System.Linq;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>Safe accessors for the game's own day clock.</summary>
public static class TaldatiaClock
{
    /// <summary>
    /// Weekday numbers come from game constants, not array position, so this order does not set the
    /// mapping.
    /// </summary>
    private static readonly (
        TaldatiaWeekday Weekday,
        string ConstId
    )[] _weekdayIds =
    [
        (TaldatiaWeekday.Gluttony, "day_gluttony"),
        (TaldatiaWeekday.Sloth, "day_sloth"),
        (TaldatiaWeekday.Lust, "day_lust"),
        (TaldatiaWeekday.Envy, "day_envy"),
        (TaldatiaWeekday.Pride, "day_pride"),
        (TaldatiaWeekday.Wrath, "day_wrath"),
    ];

    /// <summary>
    /// Null outside a game or before a save is loaded; the readers below then fall back to 0 or
    /// null.
    /// </summary>
    private static EnvironmentData? Data =>
        TaldatiaGame.IsInGame ? MainGame.Instance.GameSave?.environmentData : null;

    public static int Day => Data?.Day ?? 0;

    public static int WeekdayNumber => Data?.CurrentDayNumber ?? 0;

    public static TaldatiaWeekday? Weekday
    {
        get
        {
            EnvironmentData? data = Data;
            if (data is null)
            {
                return null;
            }

            foreach ((TaldatiaWeekday weekday, string constId) in _weekdayIds)
            {
                // A missing constant yields null, which never matches, so that weekday is skipped.
                int? number = ConstDef.Get(constId)?.IntValue;
                if (number == data.CurrentDayNumber)
                {
                    return weekday;
                }
            }

            return null;
        }
    }

    public static float TimeOfDay => Data?.TimeOfDay ?? 0f;

    /// <summary>The game's own day-relative clock, never wall time.</summary>
    public static double Minutes => TaldatiaDayPlan.Minutes(Day, TimeOfDay);

    public static string TimeText
    {
        get
        {
            // Modulo folds a rounded end of day back: 0.9999 gives 1440 minutes, shown as 00:00,
            // not 24:00.
            int minutes = Mathf.RoundToInt(TimeOfDay * 24f * 60f) % (24 * 60);
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0:00}:{1:00}",
                minutes / 60,
                minutes % 60
            );
        }
    }

    public static bool IsPaused =>
        TaldatiaGame.IsInGame
        && EnvironmentEngine.Instance != null
        && EnvironmentEngine.Instance.IsPaused;

    /// <summary>Day-wrapped distance between two day fractions, from zero up to a full day.</summary>
    public static float DayFractionBetween(float from, float to) =>
        Mathf.Repeat(to - from, 1f);

    /// <summary>
    /// Move the game's own clock through its supported setter. Progression code must never write
    /// <see cref="EnvironmentData.TimeOfDay"/> directly.
    /// </summary>
    public static bool SetTime(float timeOfDay)
    {
        if (!TaldatiaGame.IsInGame || EnvironmentEngine.Instance == null)
        {
            return false;
        }

        // Wrap into [0, 1): 1.25 becomes 0.25, -0.25 becomes 0.75.
        EnvironmentEngine.Instance.SetTimeOfDay(Mathf.Repeat(timeOfDay, 1f));
        return true;
    }

    /// <summary>
    /// The game's number of the weekday, read from its constant. First throws if the weekday is
    /// missing from the table.
    /// </summary>
    internal static int WeekdayId(TaldatiaWeekday day) =>
        ConstDef.Get(_weekdayIds.First(pair => pair.Weekday == day).ConstId).IntValue;
}
