using System;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown {
    /// <summary>
    /// The astrologer's day, once the player has met him. He sits at his stand. Every 20 to 40 game minutes there is
    /// a 75% chance that he picks something to do.
    ///
    /// Each of three things is picked a third of the time. He may visit the necronomicon or the pieces, standing there
    /// for 15 to 30 game minutes before he walks back. Otherwise he plays his custom animation at the stand.
    /// </summary>
    internal sealed class AstrologerDay {
        private const string _home = "port_astrologer_spawn";
        private const string _book = "astrologer_necronomicon_03";
        private const string _pieces = "astrologer_pieces_astrologer_spot";
        private const string _meet = "27_port_astrologer_meet";
        private const float _goChance = 0.75f;

        /// <summary>
        /// A single block starting at 0 covers the whole day, and nothing runs until the meeting
        /// quest is completed.
        /// </summary>
        public TaldatiaNpcDay Build() {
            return new TaldatiaNpcDay()
                .Block("day", 0f, block => block
                    .Origin(_home)
                    .LateIntro(steps => steps.FireEvent("tp_to_tower"))
                    .Loop(steps => steps
                        .WaitGameMinutes(20f, 40f)
                        .Decide(Pick)))
                .OnlyWhile(() => TaldatiaQuests.StatusOf(_meet) == QuestStatus.Completed)
                .StartWhenAt(_home)
                .ResumeWhenAt(_home)
                .LogSteps(() => PluginConfig.WriteDebugLog.Value);
        }

        private static TaldatiaNpcSteps Pick(TaldatiaNpc npc) {
            // A null random means the 75% roll failed and he stays put; otherwise the same random
            // picks the activity, so each of the three comes up in about 25% of all checks.
            System.Random random = npc.RollChance(_goChance, out double roll, "something");
            if (random == null) {
                return null;
            }
            // Next(3) yields 0, 1 or 2; the default branch takes 2.
            switch (random.Next(3)) {
                case 0:
                    Log($"Rolled {roll:0.00}, the necronomicon.");
                    return Visit(_book);
                case 1:
                    Log($"Rolled {roll:0.00}, the pieces.");
                    return Visit(_pieces);
                default:
                    Log($"Rolled {roll:0.00}, custom_02.");
                    return new TaldatiaNpcSteps().Animate("custom_02");
            }
        }

        private static TaldatiaNpcSteps Visit(string spot) {
            // Faces down at the spot and up back at the stand, so the walk back ends turned
            // towards his stand.
            return new TaldatiaNpcSteps()
                .Walk(spot)
                .Face(Direction.South)
                .WaitGameMinutes(15f, 30f)
                .Walk(_home)
                .Face(Direction.North);
        }

        private static void Log(string line) {
            if (PluginConfig.WriteDebugLog.Value) {
                TaldatiaFrameworkPlugin<Plugin>.Logger.LogDebug(
                    $"day {TaldatiaClock.Day} {TaldatiaClock.TimeText} Astrologer: {line}");
            }
        }
    }
}
