using System;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A value or an accessor, used anywhere a component value is bound. An accessor is re-read
    /// each time the binding is read, so components reflect game state, and a fixed value costs nothing.
    /// </summary>
    public readonly struct TaldatiaBinding<T>
    {
        private readonly T _value;
        private readonly Func<T> _read;

        public TaldatiaBinding(T value) { _value = value; _read = null; }

        /// <summary>
        /// An accessor binding ignores the stored value; a null accessor falls back to the default
        /// of T.
        /// </summary>
        public TaldatiaBinding(Func<T> read) { _value = default; _read = read; }

        /// <summary>
        /// A default-constructed binding has neither, so it reads as the default of T, which for
        /// bool is false.
        /// </summary>
        public T Current => _read != null ? _read() : _value;

        public static implicit operator TaldatiaBinding<T>(T value) => new TaldatiaBinding<T>(value);

        public static implicit operator TaldatiaBinding<T>(Func<T> read) => new TaldatiaBinding<T>(read);

        public static implicit operator T(TaldatiaBinding<T> binding) => binding.Current;
    }
}
