using System;
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Values held on something while they are wanted: the latest hold's value is applied, and
    /// release runs once the last hold lets go.
    /// </summary>
    internal sealed class TaldatiaHolds<T>
    {
        private readonly Action<T> _apply;
        private readonly Action _release;
        private readonly List<Hold> _held = new List<Hold>();

        internal TaldatiaHolds(Action<T> apply, Action release)
        {
            _apply = apply;
            _release = release;
        }

        internal IDisposable Take(T value)
        {
            var hold = new Hold(this, value);
            _held.Add(hold);
            _apply(value);
            return hold;
        }

        internal void ReleaseAll()
        {
            if (_held.Count == 0) return;
            _held.Clear();
            _release();
        }

        private void Drop(Hold hold)
        {
            int at = _held.IndexOf(hold);
            if (at < 0) return;
            _held.RemoveAt(at);
            // The one below the latest takes over when the latest goes.
            if (_held.Count == 0) _release();
            else if (at == _held.Count) _apply(_held[at - 1].Value);
        }

        private sealed class Hold : IDisposable
        {
            private readonly TaldatiaHolds<T> _holds;

            internal Hold(TaldatiaHolds<T> holds, T value)
            {
                _holds = holds;
                Value = value;
            }

            internal T Value { get; }

            public void Dispose() => _holds.Drop(this);
        }
    }
}
