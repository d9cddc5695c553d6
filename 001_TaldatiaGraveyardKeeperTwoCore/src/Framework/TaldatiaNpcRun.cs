/*
 * Holds one run's state for a character: the character, its own random source, and a settable
 * BlockDue flag.
 */
using System;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal sealed class TaldatiaNpcRun
{
    internal Random Random { get; } = new Random();

    internal TaldatiaNpcRun(TaldatiaNpc npc)
    {
        Npc = npc;
    }

    internal TaldatiaNpc Npc { get; }

    internal bool BlockDue { get; set; }
}
