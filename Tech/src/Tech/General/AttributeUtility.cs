/*
 * MemberInfo extensions for checking and fetching attributes, both including inherited ones;
 * GetAttribute returns the first match, or null when there is none.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Tech.General
{
    /// <summary>
    /// Provides quick reflection funcs for attributes.
    /// </summary>
    public static class AttributeUtility
    {
        public static bool HasAttribute<T>(this MemberInfo info)
        {
            return info.IsDefined(typeof(T), true);
        }

        public static T GetAttribute<T>(this MemberInfo info) where T : Attribute
        {
            return info.GetCustomAttributes(typeof(T), true).FirstOrDefault() as T;
        }
    }
}
