/*
 * Two static events with raise methods; each raise runs the subscribed handlers synchronously and
 * does nothing without subscribers.
 */
using System;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal static class TaldatiaSaveEvents
{
    internal static event Action? Before;
    internal static event Action? After;

    internal static void RaiseBefore()
    {
        Before?.Invoke();
    }

    internal static void RaiseAfter()
    {
        After?.Invoke();
    }
}
