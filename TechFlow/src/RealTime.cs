/*
 * Keeps a static list of IRealTime objects and passes dt to each of them in UpdateAll. Remove
 * records the index it removed so the running loop can step back and neither skip nor repeat an
 * entry.
 */
using System.Collections.Generic;

namespace Tech.Flow
{
    public interface IRealTime
    {
        void Update(float dt);
    }

    public static class RealTime
    {
        private static readonly List<IRealTime> RealTimes = new List<IRealTime>();

        public static void Add(IRealTime rt)
        {
            RealTimes.Add(rt);
        }
        
        public static void Remove(IRealTime rt)
        {
            var index = RealTimes.FindIndex(listRT => listRT == rt);
            if (index < 0)
                return;
            RealTimes.Remove(rt);
            _removedIndices.Add(index);
        }

        static List<int> _removedIndices = new List<int>();

        public static void UpdateAll(float dt)
        {
            // Clearing here drops any indices recorded by removals made outside an update pass.
            _removedIndices.Clear();
            for (var index = 0; index < RealTimes.Count; index++)
            {
                RealTimes[index].Update(dt);
                //Any real times removed during this update need to be accounted for before the next index is checked... otherwise we might have chaos occur...
                if (_removedIndices.Count > 0)
                {
                    foreach (var ind in _removedIndices)
                    {
                        // Example: at index 2, removing the entry at index 1, or the entry at
                        // index 2 itself, drops index to 1. The loop's increment then lands on 2,
                        // the entry that shifted into that slot.
                        if(ind<=index)
                            index--;
                    }
                    _removedIndices.Clear();
                }
            }
        }

        public static void Clear()
        {
            RealTimes.Clear();
        }
    }
}
