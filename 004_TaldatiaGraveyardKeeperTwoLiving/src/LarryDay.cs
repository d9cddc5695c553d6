using System;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.LivingTown {
    /// <summary>
    /// Larry's day. He keeps his day spot at his stand the whole time, except that 75% of the time he picks something
    /// to do. Half of those find him playing his custom animation at his stall. The other half he walks over to the
    /// fairy, waits there a while, and returns to his spot.
    /// </summary>
    internal sealed class LarryDay {
        private const string _home = "RT_larry_spawn";
        private const string _fairy = "base_fairy_larry_05";
        private const float _goChance = 0.75f;

        public TaldatiaNpcDay Build() {
            // A single block starting at 0 covers the whole day; the loop starts and resumes only
            // once he stands at his stand.
            return new TaldatiaNpcDay()
                .Block("day", 0f, block => block
                    .Origin(_home)
                    .LateIntro(steps => steps.FireEvent("tp_to_spawn_without_puff"))
                    .Loop(steps => steps
                        .WaitGameMinutes(20f, 40f)
                        .Decide(Pick)))
                .StartWhenAt(_home)
                .ResumeWhenAt(_home)
                .LogSteps(() => PluginConfig.WriteDebugLog.Value);
        }

        private static TaldatiaNpcSteps Pick(TaldatiaNpc npc) {
            System.Random random = npc.RollChance(_goChance, out double roll, "something");
            if (random == null) {
                return null;
            }
            // Each outcome takes half of the 75% that act, so about 37.5% of all checks apiece.
            if (random.Next(2) == 0) {
                Log($"Rolled {roll:0.00}, custom_01.");
                return new TaldatiaNpcSteps().Animate("custom_01");
            }
            Log($"Rolled {roll:0.00}, the fairy trip.");
            return Fairy();
        }

        private static TaldatiaNpcSteps Fairy() {
            return new TaldatiaNpcSteps()
                .Walk(_fairy)
                .WaitGameMinutes(15f, 30f)
                .Walk(_home)
                .FireEvent("tp_to_spawn_without_puff");
        }

        private static void Log(string line) {
            if (PluginConfig.WriteDebugLog.Value) {
                TaldatiaFrameworkPlugin<Plugin>.Logger.LogDebug($"day {TaldatiaClock.Day} {TaldatiaClock.TimeText} Larry: {line}");
            }
        }
    }
}
