using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Tech.General
{
    /// <summary>
    /// Provides methods for parsing objects from enum strings.
    /// Also contains methods to extract specific objects/types from assemblies,
    /// alongside methods for parsing tree-like structured string address's to retrieve subobject
    /// address's beloning to a tree branch.
    /// </summary>
    public static class AssemblyUtil
    {
        /// <summary>
        /// Type name suffix that is excluded from child object searches.
        /// </summary>
        private const string InitializerExcludeKey = "_Initializer";

        /// <summary>
        /// Searches for an enum by full path text.
        /// Take NAMESPACE.ENUM.OPTION
        /// Example:
        /// Tech.Warfare.Targeting.TargetingPriority.HighestHealth
        /// </summary>
        public static object EnumParse(Type rootClass, string search)
        {
            // Searches only the assembly defining rootClass. GetTypes throws
            // ReflectionTypeLoadException if any type fails to load.
            return SelectObjectFromTypes(Assembly.GetAssembly(rootClass).GetTypes(), search);
        }

        public static object SelectObjectFromTypes(Type[] types, string search)
        {
            // search must contain a dot. Example:
            // "Tech.Warfare.Targeting.TargetingPriority.HighestHealth" splits into type
            // "Tech.Warfare.Targeting.TargetingPriority", value "HighestHealth" and type name
            // "TargetingPriority".
            string typeStr = search.Substring(0, search.LastIndexOf("."));
            string objStr = search.Substring(search.LastIndexOf(".") + 1);
            string typeName = typeStr.Substring(typeStr.LastIndexOf('.') + 1);
            // Nested types have '+' in FullName, so a dotted path never matches them.
            Type enumType = types.FirstOrDefault(type => type.Name.Equals(typeName) && type.FullName.Equals(typeStr));
            if (enumType == null) { return null; }
            // The value name is matched case-insensitively. Enum.Parse throws if the name is
            // absent or the type is not an enum.
            return Enum.Parse(enumType, objStr, true);
        }

        /// <summary>
        /// Search root class fields for sub class with case SENSITIE name
        /// Examples of class names (dot deliniated):
        /// ALL:    Tech.Warfare.Targeting.TargetPriority.HighestHealth
        /// SHORT2: Targeting.TargetPriority.HighestHealth
        /// </summary>
        public static Type ClassParse(Type rootClass, string lookupSubclass)
        {
            // Exact, case-sensitive FullName match. Returns null when nothing matches.
            var res = Assembly.GetAssembly(rootClass).GetTypes().Where(t => t.FullName.Equals(lookupSubclass)).ToList();
            if (res.Count <= 0)
            {
                return null;
            }
            return res[0];
        }

        /// <summary>
        /// Search all fields for types with parent == T;
        /// </summary>
        public static IEnumerable<Type> GetDerivedClassTypesOf<T>() where T : class
        {
            // Deferred query over T's assembly only. T itself and abstract types are excluded.
            var types = Assembly.GetAssembly(typeof(T)).GetTypes()
                .Where(myType => myType.IsClass && !myType.IsAbstract && myType.IsSubclassOf(typeof(T)));
            return types;
        }

        /// <summary>
        /// Searches for all assocaited public static fields of type T for a given class.
        /// </summary>
        /// <returns>A dictionary with the static field names and values.</returns>
        public static Dictionary<string, object> GetStaticPropertiesOf<T>(Type obj) where T : class
        {
            return GetStaticPropertiesOf(obj, typeof(T));
        }

        public static Dictionary<string, object> GetStaticPropertiesOf(Type obj, Type type)
        {
            // Reads fields only, with an exact field type match. A null type returns every public
            // static field.
            var fields = obj.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => type != null ? f.FieldType == type : f != null)
                .ToDictionary(f => f.Name, f => f.GetValue(null));
            
            return fields;
        }

        /// <summary>
        /// Search object structure based on a branch type and gets all sub object address's branching from the branch type.
        /// </summary>
        public static List<object> GetChildNamesOf(Type rootClass, string lookupType)
        {
            // Example: lookupType "A.B" has 2 segments, so type "A.B.C.D" contributes "A.B.C".
            int dotsTotalFound = lookupType.Split('.').Length;

            var results = Assembly.GetAssembly(rootClass).GetTypes()
                .Where(t => t.FullName.StartsWith(lookupType + ".")).ToList();
            List<object> retVal = new List<object>();
            foreach (var res in results)
            {
                var fullName = GetFullNameObject(res);
                var array = fullName.Split('.').ToList();

                if (array.Count > dotsTotalFound)
                {
                    string nextLookupType = string.Join(".", lookupType, array[dotsTotalFound]);
                    // Duplicates are dropped, keeping the first-seen order.
                    if (!retVal.Contains(nextLookupType))
                    {
                        retVal.Add(nextLookupType);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Recursive object search method. Pre: Search for class that starts with parameter T.
        /// Post Or: Search consectutively for string that contaisn parameter extra;
        /// </summary>
        public static List<object> GetChildObjectsOf(Type rootClass, string startsWith, string containsWord = "")
        {
            if (startsWith == null)
            {
                return new List<object>();
            }

            // Enum.GetValues throws for any matched type that is not an enum, so startsWith must
            // select enums only. An empty containsWord keeps every value.
            var results = Assembly.GetAssembly(rootClass).GetTypes()
                .Where(t => (t.Namespace != null && t.FullName.StartsWith(startsWith)) && !t.FullName.EndsWith(InitializerExcludeKey));
            List<object> retVal = new List<object>();
            foreach(var res in results)
            {
                foreach(var val in Enum.GetValues(res))
                {
                    if (val.ToString().Contains(containsWord))
                    {
                        retVal.Add(val);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Strips leading "System", "RuntimeType" and "String" segments. A Type yields its full
        /// name, and a string yields just its text.
        /// </summary>
        public static string GetFullNameObject(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            var names = obj.GetType().FullName.Split(new[] { '.' }).ToList();
            names.Add(obj.ToString());
            while (names.First().Equals("System") || names.First().Equals("RuntimeType") || names.First().Equals("String"))
            {
                names.RemoveAt(0);
            }

            return string.Join(".", names.ToArray());
        }
    }
}
