using System.Collections.Generic;
using System.Reflection;

namespace Tech.General
{
    public static class AutoMapper
    {
        /// <summary>
        /// Maps data from one class to another class with the same properties with same name.
        /// Post: Does not do any attribute filters, Does not do Immutable, i.e. Properties must be mutable.
        /// Post: Does not copy over a property that is also a type of list.
        /// </summary>
        public static ToType TypeToTypeReflection<FromType, ToType>(FromType fromData) where ToType : new()
        {
            // Null input returns default(ToType) without running the constructor.
            ToType toData = default(ToType);
            if (fromData != null)
            {
                toData = new ToType();
                // Runtime types are used, so properties of derived instances take part. Only
                // public instance properties are considered.
                PropertyInfo[] toProperties = toData.GetType().GetProperties();
                PropertyInfo[] fromProperties = fromData.GetType().GetProperties();
                foreach (PropertyInfo toProperty in toProperties)
                {
                    if (toProperty.CanWrite)
                    {
                        foreach (PropertyInfo fromProperty in fromProperties)
                        {
                            if (toProperty.Name == fromProperty.Name && toProperty.CanWrite)
                            {
                                // A string target takes the source value's ToString(), so other
                                // types convert. Null stays null.
                                if (toProperty.PropertyType == typeof(string))
                                {
                                    var value = fromProperty.GetValue(fromData, null);
                                    toProperty.SetValue(toData, value == null ? null : value.ToString(), null);
                                }
                                else if (toProperty.PropertyType.IsGenericType && toProperty.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                {
                                    // do not copy over Lists.
                                }
                                else
                                {
                                    // Assigned as is. A source type that does not fit the target
                                    // makes SetValue throw ArgumentException.
                                    toProperty.SetValue(toData, fromProperty.GetValue(fromData, null), null);
                                }
                            }
                        }
                    }
                }
            }
            return toData;
        }
    }
}
