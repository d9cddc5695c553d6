/*
 * After the game loads its balance data, TaldatiaBalance.Loaded goes first to TaldatiaBalance and
 * then to event subscribers; while it is null, nothing happens.
 */
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(GameBalance))]
internal static class GameBalancePatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(GameBalance.LoadGameBalance))]
    private static void LoadGameBalancePostFix()
    {
        var balance = TaldatiaBalance.Loaded;
        if (balance is null)
        {
            return;
        }

        TaldatiaBalance.OnBalanceLoaded(balance);
        TaldatiaPatchedEvents.RaiseBalanceLoaded(balance);
    }
}
