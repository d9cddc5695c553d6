using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using LazyBearTechnology;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Answers "is this vendor's window allowed to open?" for every mod at once.
/// <br />
/// 
/// Each gate is added for one vendor, and the window opens only if no gate for
/// that vendor says it is closed. A closed gate may say why, with a line spoken
/// by the vendor or shown as a notification.
/// </summary>
internal static class TaldatiaVendorGates
{
    /// <summary>
    /// Kept in adding order, which decides whose line is shown when several gates for one vendor
    /// are closed.
    /// </summary>
    private static readonly List<Gate> _gates = new List<Gate>();

    /// <summary>
    /// Stops <paramref name="vendorId" />'s window from opening for as long as the returned token is alive.
    /// <paramref name="isClosed" />: asked when the window is about to open, answered as closed with a reason.
    /// <paramref name="lineKey" />: when not null, the line shown while closed – spoken over the vendor's own portrait,
    /// or flashed where that fails, and warned about in the log when its translation key is wrong.
    /// </summary>
    internal static IDisposable Add(string vendorId, Func<bool> isClosed, string lineKey, ManualLogSource logger)
    {
        var gate = new Gate(vendorId, isClosed, lineKey, logger);
        _gates.Add(gate);
        // Removes this exact gate, so two gates with the same vendor and callback are undone
        // separately.
        return new TaldatiaUndo(() => _gates.Remove(gate));
    }

    /// <summary>
    /// Returns whether the window may open, and when it may not, shows why.
    /// <br />
    /// 
    /// Asks every gate for this vendor, in the order they were added. The first one that says no is the
    /// answer, and its line is shown; a gate that throws does not stop the others from being asked.
    /// </summary>
    internal static bool LetOpen(UIVendorWindowData data)
    {
        string vendorId = data?.Vendor?.Definition?.id;
        if (vendorId == null)
        {
            return true;
        }

        // Walks a copy, so a gate disposed or added by a callback while asking does not break the
        // loop.
        foreach (Gate gate in _gates.ToList())
        {
            if (gate.VendorId != vendorId)
            {
                continue;
            }

            // A gate that throws leaves this false, so it counts as open rather than blocking the
            // window.
            bool closed = false;
            TaldatiaSafe.Run(
                () => closed = gate.IsClosed(),
                gate.Logger,
                "TaldatiaVendorGates|" + TaldatiaSafe.Describe(gate.IsClosed)
            );
            if (!closed)
            {
                continue;
            }

            // When the vendor speaks the line, the window is reported closed once the dialogue
            // ends, not now.
            if (gate.LineKey != null && TaldatiaDialog.Speak(vendorId, gate.LineKey, () => data.OnWindowClosed?.Invoke()))
            {
                return false;
            }

            // Reached when there is no line or speaking failed; the key itself is flashed as the
            // notification text.
            if (gate.LineKey != null)
            {
                TaldatiaLocale.WarnIfMissing(gate.LineKey);
                LazyBearTechnology.LazySingleton<UINotificator>.Instance?.ShowSimpleTextNotification(gate.LineKey);
            }

            // Tells the caller the window is closed, as it is when a spoken line ends.
            data.OnWindowClosed?.Invoke();
            return false;
        }

        return true;
    }

    private sealed class Gate
    {
        public Gate(string vendorId, Func<bool> isClosed, string lineKey, ManualLogSource logger)
        {
            VendorId = vendorId;
            IsClosed = isClosed;
            LineKey = lineKey;
            Logger = logger;
        }

        public string VendorId
        {
            get;
        }
        public Func<bool> IsClosed
        {
            get;
        }
        public string LineKey
        {
            get;
        }
        public ManualLogSource Logger
        {
            get;
        }
    }
}
