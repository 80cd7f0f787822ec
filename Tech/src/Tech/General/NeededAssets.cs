/*
 * Collects asset names into two static registries. All keeps every name lowercased, and Locations
 * maps a lowercased key, with the "Client.Assets.Activities." prefix removed, to a comma-separated
 * list of usedFrom labels. The Type overload builds the name from the type's full name, a dot and
 * valName.
 */
using System;
using System.Collections.Generic;

namespace Tech.General
{
    public static class NeededAssets
    {
        public static readonly HashSet<string> All = new HashSet<string>();
        public static readonly Dictionary<string, string> Locations = new Dictionary<string, string>();

        public static void Add(string name, string usedFrom = null)
        {
            All.Add(name.ToLower());
            if (!string.IsNullOrEmpty(usedFrom))
            {
                // The prefix is removed before lowercasing, so it only matches with that exact
                // casing; a repeated label is appended again.
                if (Locations.ContainsKey(name.Replace("Client.Assets.Activities.", "").ToLower()))
                {
                    Locations[name.Replace("Client.Assets.Activities.", "").ToLower()] += ", " + usedFrom;
                }
                else
                {
                    Locations[name.Replace("Client.Assets.Activities.", "").ToLower()] = usedFrom;
                }
            }
        }

        public static void Add(Type type, string valName, string usedFrom = null)
        {
            Add(type.FullName + "." + valName, usedFrom);
        }
    }
}
