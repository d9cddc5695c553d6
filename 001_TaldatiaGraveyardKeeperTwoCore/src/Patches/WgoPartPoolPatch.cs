/*
 * Lets Taldatia models stand in for addressable part prefabs: a key that matches a registered part
 * gets that part's handle and the game's load is skipped, while any other key loads normally.
 */
using UnityEngine;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using AsyncOperationHandle = UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<UnityEngine.GameObject>;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(WgoPartPool))]
internal static class WgoPartPoolPatch
{
    [HarmonyPatch(nameof(WgoPartPool.LoadPrefabAsync))]
    [HarmonyPrefix]
    private static bool LoadPrefabAsyncPreFix(string addressableKey, ref AsyncOperationHandle __result)
    {
        if (!TaldatiaModels.TryGetPart(addressableKey, out var part))
        {
            return true;
        }

        __result = part.CreateHandle();
        return false;
    }
}
