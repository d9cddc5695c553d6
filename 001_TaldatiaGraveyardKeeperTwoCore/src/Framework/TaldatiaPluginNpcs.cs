namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// NPCs for a plugin, the same as <see cref="NpcApi"/> except that this plugin's handles go away when
    /// the session ends, instead of staying there for good.
    /// </summary>
    public sealed class TaldatiaPluginNpcs
    {
        readonly TaldatiaFrameworkPlugin _owner;
        /// <summary>
        /// Each handle maps to its session subscription, which Forget disposes.
        /// </summary>
        readonly Dictionary<TaldatiaNpc, IDisposable> _handles = new Dictionary<TaldatiaNpc, IDisposable>();

        internal TaldatiaPluginNpcs(TaldatiaFrameworkPlugin owner)
        {
            this._owner = owner;
        }

        /// <summary>Runs this NPC through a day's blocks, until the plugin unloads.</summary>
        public TaldatiaNpcSchedule Schedule(string npcId, TaldatiaNpcDay day)
        {
            var schedule = new TaldatiaNpcSchedule(this, this._owner, npcId, day);
            // Added to the plugin's subscriptions, so it ends on unload, not at session end like
            // handles.
            this._owner.Subscriptions.Add(schedule);
            return schedule;
        }

        public TaldatiaNpc Find(string npcId)
        {
            var data = TaldatiaNpcs.FindData(npcId);
            // An NPC the save does not hold gets no handle.
            if (data == null)
            {
                return null;
            }

            // A handle reads the save on its own, so the same NPC must always come back as the same one.
            return this._handles.Keys.FirstOrDefault(handle => handle.Data == data && !handle.IsGone)
                   ?? this.Track(new TaldatiaNpc(this._owner, data, created: false, this.Forget));
        }

        /// <summary>Puts a new scene NPC on a spot the game keeps, the same as <see cref="NpcApi.Spawn"/>.</summary>
        public TaldatiaNpc Spawn(string npcId, string pointId)
        {
            var place = TaldatiaWorld.Point(pointId);
            if (place == null)
            {
                return null;
            }

            // A failed add and a null result both log and return null.
            if (!MainGame.WorldData.AddWgoData(
                    npcId, place.Position, place.GameSceneDataId, "taldatia_spawned_npc", out var data, addWgoHere: false) || data == null)
            {
                this._owner.PluginLogger.LogWarning("Could not add " + npcId + " at " + pointId + ".");
                return null;
            }

            data.SetGameRes("npc_life_sim_disabled_flag", 1);
            // A point with no direction leaves the NPC's default facing.
            if (place.Direction != default(Direction))
            {
                data.MovableDirection = place.Direction.ConvertToVector2XZ();
            }

            return this.Track(new TaldatiaNpc(this._owner, data, created: true, this.Forget));
        }

        /// <summary>Loads scene NPCs ahead of time, the same as <see cref="NpcApi.Preload"/>.</summary>
        public void Preload(IEnumerable<string> npcIds, int copies = 1) =>
            TaldatiaNpcs.Preload(npcIds, copies, this._owner.PluginLogger);

        /// <summary>Adds a villager at its life simulator group's home, like <see cref="NpcApi.AddVillager"/>.</summary>
        public TaldatiaNpc AddVillager(string npcId)
        {
            // Nothing is added outside a save.
            if (!TaldatiaGame.IsInGame)
            {
                return null;
            }

            var def = GameBalance.Me.GetDataOrNull<WGODef>(npcId);
            if (def == null || string.IsNullOrEmpty(def.npcLifeSimGroup)
                || TaldatiaWorld.Point(def.npcLifeSimHome) is not { } home)
            {
                this._owner.PluginLogger.LogWarning(npcId + " has no life simulator group or home, not adding one.");
                return null;
            }

            // A full group takes no one else.
            if (TaldatiaNpcs.IsGroupFull(def.npcLifeSimGroup))
            {
                // A full group returns null with no warning, unlike a missing group or home.
                return null;
            }

            if (!MainGame.WorldData.AddWgoData(
                    npcId, home.Position, home.GameSceneDataId, "taldatia_spawned_npc", out var data, addWgoHere: false) || data == null)
            {
                this._owner.PluginLogger.LogWarning("Could not add " + npcId + " at its home " + def.npcLifeSimHome + ".");
                return null;
            }

            // Only villagers join the group's day. Scene NPCs from Spawn do not.
            TaldatiaNpcs.JoinGroupDay(data);
            return this.Track(new TaldatiaNpc(this._owner, data, created: true, this.Forget));
        }

        /// <summary>Closes the vendor's trade while the check holds, until the plugin unloads.</summary>
        public IDisposable CloseTradeWhen(string vendorId, Func<bool> isClosed, string lineKey = null) =>
            this._owner.Subscriptions.Add(TaldatiaVendorGates.Add(vendorId, isClosed, lineKey,
                this._owner.PluginLogger));

        TaldatiaNpc Track(TaldatiaNpc npc)
        {
            // Only handles for NPCs this class created are tracked as spawned, not those from
            // Find.
            if (npc.IsSpawned)
            {
                TaldatiaNpcs.TrackSpawned(npc);
            }

            // Handles go when the session ends.
            this._handles[npc] = this._owner.SessionSubscriptions.Add(npc);
            return npc;
        }

        void Forget(TaldatiaNpc npc)
        {
            // Removed first, so a second call finds nothing and the subscription is disposed only
            // once.
            if (this._handles.Remove(npc, out var handle))
            {
                handle.Dispose();
            }
        }
    }

}
