using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>The zombies of the world and the stations they work at.</summary>
    public static class TaldatiaZombies
    {
        /// <summary>The zombie working at <paramref name="station"/>, or null.</summary>
        public static ZombieWgoData AtStation(WgoData station) =>
            TaldatiaWorld.Objects(data => data is ZombieWgoData zombie && zombie.AttachedWgoData == station).FirstOrDefault() as ZombieWgoData;
    }
}
