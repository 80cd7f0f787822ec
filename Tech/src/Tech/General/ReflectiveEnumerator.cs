/*
 * Finds the types in an assembly that derive from a given base type, excluding the base itself.
 * For a generic base, ancestors are compared by their generic type definition, so any closed form
 * of the same generic counts; a class deriving from Base<int> matches Base<string> or Base<>. Only
 * the class inheritance chain is followed; implemented interfaces are not considered.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Tech.General
{
    public static class ReflectiveEnumerator
    {
        static ReflectiveEnumerator()
        { }

        public static List<Type> GetDerivedTypes(Type baseType, Assembly assembly)
        {
            // GetTypes throws ReflectionTypeLoadException if some types in the assembly cannot be
            // loaded.
            var types = assembly.GetTypes();
            var derivedTypes = new List<Type>();
            for (int i = 0, count = types.Length; i < count; i++)
            {
                var objectType = types[i];
                if (IsSubclassOf(objectType, baseType))
                {
                    derivedTypes.Add(objectType);
                }
            }
            return derivedTypes;
        }

        public static bool IsSubclassOf(Type type, Type baseType)
        {
            if (type == null || baseType == null || type == baseType)
                return false;

            // When both types are non-generic, this defers to Type.IsSubclassOf. A generic type
            // checked against a non-generic base falls through to the ancestor walk below.
            if (baseType.IsGenericType == false)
            {
                if (type.IsGenericType == false)
                    return type.IsSubclassOf(baseType);
            }
            else
                baseType = baseType.GetGenericTypeDefinition();

            // The walk starts at the parent, so a type never matches itself, and it ends at object
            // or at a type without a base.
            type = type.BaseType;
            var objectType = typeof(Object);

            while (type != objectType && type != null)
            {
                var currentType = type.IsGenericType ?
                    type.GetGenericTypeDefinition() : type;
                if (baseType == currentType)
                    return true;

                type = type.BaseType;
            }

            return false;
        }
    }
}
