using System;
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>Holds a registration's undo so calling Dispose twice undoes it once.</summary>
    internal sealed class TaldatiaUndo : IDisposable
    {
        public TaldatiaUndo(Action undo)
        {
            _undo = undo;
        }

        /// <summary>Disposes each in reverse order, so the last one registered comes off first.</summary>
        internal static IDisposable All(IReadOnlyList<IDisposable> undos) =>
            new TaldatiaUndo(() =>
            {
                // Reads the list when the combined undo runs, not when it is built, so entries
                // added to it later are undone too.
                for (int i = undos.Count - 1; i >= 0; i--)
                {
                    undos[i].Dispose();
                }
            });

        internal static IDisposable All(params IDisposable[] undos) => All((IReadOnlyList<IDisposable>)undos);

        public void Dispose()
        {
            // The field is cleared before invoking, so an undo that throws or disposes again
            // re-entrantly never runs twice.
            Action undo = _undo;
            _undo = null;
            undo?.Invoke();
        }

        /// <summary>
        /// One shared instance with an empty action, so disposing it any number of times does
        /// nothing.
        /// </summary>
        internal static readonly IDisposable None = new TaldatiaUndo(() => { });

        private Action _undo;
    }
}
