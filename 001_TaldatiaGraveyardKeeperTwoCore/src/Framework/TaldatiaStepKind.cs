/*
 * Enumerates six step kinds: next, two kinds of wait, walk, idle and insert.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal enum TaldatiaStepKind { Next, Wait, WaitReal, Walk, Idle, Insert }
}
