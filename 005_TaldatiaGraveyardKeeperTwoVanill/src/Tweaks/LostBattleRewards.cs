/*
 * While the RecoverBattleRewards setting is on, each start of sleep runs a sweep. It collects the
 * ids of all fight rewards and finds the drops that match them. It removes each of those drops
 * from its scene, drops it again at the player's position in the current scene, and logs the move.
 */
using HarmonyLib;
using System.Collections.Generic;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.VanillaTweaks.Tweaks {
    internal static class LostBattleRewards {
        public static void Register(TaldatiaFrameworkPlugin plugin) {
            plugin.Settings.While(PluginConfig.RecoverBattleRewards, () =>
                plugin.Events.SleepStarted(Recover));
        }

        private static void Recover() {
            var sceneId = TaldatiaPlayer.SceneId;
            // Without a current scene id the items would have nowhere to go, so nothing is
            // removed.
            if (string.IsNullOrEmpty(sceneId))
                return;

            var rewardIds = RewardIds();
            var drops = TaldatiaItems.FindDrops(drop => rewardIds.Contains(drop.Id));
            if (drops.Count == 0)
                return;

            var dropPosition = TaldatiaItems.PlayerDropPosition();
            foreach (var (scene, data) in drops) {
                var item = new Item(data.Id, data.Count);
                scene.RemoveDrop(data);
                TaldatiaItems.DropAt(item, sceneId, dropPosition);
                Plugin.Logger.LogInfo($"Brought back {item.Count}x {item.id} from {scene.id}.");
            }
        }

        private static HashSet<string> RewardIds() {
            var ids = new HashSet<string>();
            foreach (var fight in GameBalance.Me.fightDefinitions) {
                // Null fights, null rewards and empty ids are skipped, and the set absorbs
                // duplicate ids.
                if (fight?.rewards == null)
                    continue;

                foreach (var reward in fight.rewards) {
                    if (!string.IsNullOrEmpty(reward?.id))
                        ids.Add(reward.id);
                }
            }

            return ids;
        }
    }
}
