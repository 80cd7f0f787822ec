using System;

namespace Tech.General
{
    public static class Rand
    {
        /// <summary>
        /// A random int from min up to but not including max.
        /// </summary>
        public static int NextInt(int min, int max)
        {
            return Random.Shared.Next(min, max);
        }
    }
}
