/*
 * Looks up an event by name through reflection, static when no source is given and instance
 * otherwise, and returns a matching pair of add and remove actions. It first checks that the
 * event's handler returns void and takes exactly the parameter types of TDelegate, in order.
 * Adding turns the handler into the event's own delegate type if needed, calls the add accessor on
 * whatever source returns at that moment, and remembers the delegate it used. Removing looks up
 * that stored delegate, so the same one is taken off.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal static class TaldatiaEventHooks
    {
        internal static (Action<TDelegate> add, Action<TDelegate> remove) Find<TDelegate>(
            Type type, string eventName, Func<object> source) where TDelegate : Delegate
        {
            BindingFlags kind = source == null
                ? BindingFlags.Static : BindingFlags.Instance;
            EventInfo found = type.GetEvent(
                eventName, kind | BindingFlags.Public | BindingFlags.NonPublic);
            if (found == null)
                throw new ArgumentException(
                    $"{type.Name} has no {(source == null ? "static" : "instance")} "
                    + $"event named {eventName}.");

            Type eventType = found.EventHandlerType;
            Type[] passed = Parameters(eventType);
            // Only parameter types are compared, not the delegate types themselves, so for example
            // an Action<object, EventArgs> handler passes for an EventHandler event.
            if (eventType.GetMethod("Invoke").ReturnType != typeof(void)
                || !passed.SequenceEqual(Parameters(typeof(TDelegate))))
                throw new ArgumentException(
                    $"{type.Name}.{eventName} passes ({string.Join(", ", passed.Select(p => p.Name))})"
                    + $", so its handler has to take exactly those.");

            MethodInfo add = found.GetAddMethod(nonPublic: true);
            MethodInfo remove = found.GetRemoveMethod(nonPublic: true);

            // The delegate actually added to the event is kept per handler, so
            // that removing the handler later takes that same delegate off.
            var hooked = new System.Collections.Generic.Dictionary<TDelegate, Delegate>();

            return ((TDelegate handler) =>
            {
                // When the types differ, a new delegate of the event's type is bound to the
                // handler's target and method.
                Delegate bridge = eventType == typeof(TDelegate)
                    ? handler : Delegate.CreateDelegate(eventType, handler.Target, handler.Method);
                add.Invoke(source?.Invoke(), new object[] { bridge });
                hooked[handler] = bridge;
            },
            (TDelegate handler) =>
            {
                // A handler that was never added, or was already removed, is ignored.
                if (hooked.Remove(handler, out Delegate bridge))
                    remove.Invoke(source?.Invoke(), new object[] { bridge });
            });
        }

        private static Type[] Parameters(Type delegateType)
        {
            return delegateType.GetMethod("Invoke").GetParameters()
                .Select(parameter => parameter.ParameterType).ToArray();
        }
    }
}
