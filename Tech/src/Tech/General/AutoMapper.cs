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
                PropertyInfo[] myPropInfo = toData.GetType().GetProperties();
                PropertyInfo[] myPropInfo1 = fromData.GetType().GetProperties();
                foreach (PropertyInfo info in myPropInfo)
                {
                    if (info.CanWrite)
                    {
                        foreach (PropertyInfo info1 in myPropInfo1)
                        {
                            if (info.Name == info1.Name && info.CanWrite)
                            {
                                // A string target takes the source value's ToString(), so other
                                // types convert. Null stays null.
                                if (info.PropertyType == typeof(string))
                                {
                                    var temp = info1.GetValue(fromData, null);
                                    info.SetValue(toData, temp == null ? null : temp.ToString(), null);
                                }
                                else if (info.PropertyType.IsGenericType && info.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                {
                                    // do not copy over Lists.
                                }
                                else
                                {
                                    // Assigned as is. A source type that does not fit the target
                                    // makes SetValue throw ArgumentException.
                                    info.SetValue(toData, info1.GetValue(fromData, null), null);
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
