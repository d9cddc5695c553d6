/*
 * Declares six named weekdays and three walking modes: paths, navmesh or straight.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    public enum TaldatiaWeekday { Gluttony, Sloth, Lust, Envy, Pride, Wrath }

    public enum TaldatiaWalk { Paths, Navmesh, Straight }
}
