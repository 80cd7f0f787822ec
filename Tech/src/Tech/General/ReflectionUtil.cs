/*
 * Reads and writes fields or properties, raises events and invokes methods by name through
 * reflection, non-public members included. Cheat works on an instance's runtime type,
 * Cheat<TTarget> on static members of TTarget with a null target, and both forward to
 * CheatReflection, which throws InvalidOperationException when no member matches.
 */
using System;
using System.Reflection;

namespace Tech.General
{
    /// <summary>
    /// Provides methods for invoking attributes and methods/events that are normally shielded from use
    /// by reflection.
    /// </summary>
    public static class Cheat
    {
        /// <summary>
        /// Instance members only; private members declared in a base class of the runtime type are
        /// not returned by these lookups.
        /// </summary>
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// obj.GetType() runs first, so a null obj throws NullReferenceException.
        /// </summary>
        public static void SetValue(object obj, string field, object value)
        {
            CheatReflection.SetValue(Cheat.Flags, obj.GetType(), obj, field, value);
        }

        public static TValue GetValue<TValue>(object obj, string field)
        {
            return CheatReflection.GetValue<TValue>(Cheat.Flags, obj.GetType(), obj, field);
        }

        public static void FireEvent(object obj, string eventName, params object[] args)
        {
            CheatReflection.FireEvent(Cheat.Flags, obj.GetType(), obj, eventName, args);
        }

        public static object CallMethod(object obj, string method, params object[] args)
        {
            return CheatReflection.CallMethod(Cheat.Flags, obj.GetType(), obj, method, args);
        }

        /// <summary>
        /// Passes a single null argument: CallMethod(obj, "M", NullArg) calls a one-parameter
        /// method with null, whereas a bare null would become the params array itself.
        /// </summary>
        public static readonly object[] NullArg = new object[1];
    }

    public static class Cheat<TTarget>
    {
        /// <summary>
        /// Static members only; instance members of TTarget are not found.
        /// </summary>
        private const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;

        public static void SetValue(string field, object value)
        {
            CheatReflection.SetValue(Cheat<TTarget>.Flags, typeof(TTarget), null, field, value);
        }

        public static TValue GetValue<TValue>(string field)
        {
            return CheatReflection.GetValue<TValue>(Cheat<TTarget>.Flags, typeof(TTarget), null, field);
        }

        public static void FireEvent(string eventName, params object[] args)
        {
            CheatReflection.FireEvent(Cheat<TTarget>.Flags, typeof(TTarget), null, eventName, args);
        }

        public static object CallMethod(string method, params object[] args)
        {
            return CheatReflection.CallMethod(Cheat<TTarget>.Flags, typeof(TTarget), null, method, args);
        }
    }

    public static class CheatReflection
    {
        /// <summary>
        /// Fields are tried before properties, so a field wins over a same-named property; a
        /// property without a setter makes SetValue throw ArgumentException.
        /// </summary>
        public static void SetValue(BindingFlags flags, Type type, object obj, string field, object value)
        {
            FieldInfo fieldInfo = type.GetField(field, flags);
            if (fieldInfo != null)
            {
                fieldInfo.SetValue(obj, value);
            }
            else
            {
                PropertyInfo property = type.GetProperty(field, flags);
                if (property != null)
                {
                    property.SetValue(obj, value, null);
                }
                else
                {
                    CheatReflection.ThrowInvalidException("CHEAT FAILED: Could not find field or property " + field);
                }
            }
        }

        /// <summary>
        /// The cast unboxes exactly, so reading an int field as long throws InvalidCastException.
        /// </summary>
        public static TValue GetValue<TValue>(BindingFlags flags, Type type, object obj, string field)
        {
            FieldInfo fieldInfo = type.GetField(field, flags);
            if (fieldInfo != null)
            {
                return (TValue)fieldInfo.GetValue(obj);
            }
            PropertyInfo property = type.GetProperty(field, flags);
            if (property != null)
            {
                return (TValue)property.GetValue(obj, null);
            }
            CheatReflection.ThrowInvalidException("CHEAT FAILED: Could not find field or property " + field);
            return default(TValue);
        }

        public static void FireEvent(BindingFlags flags, Type type, object obj, string eventName, params object[] args)
        {
            // Each handler is called through reflection, so an exception it throws arrives wrapped
            // in TargetInvocationException.
            if (type.GetEvent(eventName, flags) != null)
            {
                // Works only for field-like events, whose backing field has the event's name. With
                // no subscribers that field is null and nothing runs. Handlers run in subscription
                // order, and one that throws stops the rest.
                foreach (Delegate handler in ((Delegate)type.GetField(eventName, flags).GetValue(obj))?.GetInvocationList() ?? new Delegate[0])
                    handler.Method.Invoke(handler.Target, args);
            }
            else
                CheatReflection.ThrowInvalidException("CHEAT FAILED: Could not find event " + eventName);
        }

        /// <summary>
        /// Lookup is by name alone, so an overloaded name throws AmbiguousMatchException; args must
        /// match the parameters in count and type.
        /// </summary>
        public static object CallMethod(BindingFlags flags, Type type, object obj, string method, params object[] args)
        {
            MethodInfo methodInfo = type.GetMethod(method, flags);
            if (methodInfo != null)
            {
                return methodInfo.Invoke(obj, args);
            }
            CheatReflection.ThrowInvalidException("CHEAT FAILED: Could not find method " + method);
            return null;
        }

        public static void ThrowInvalidException(string error)
        {
            throw new InvalidOperationException(error);
        }
    }
}
