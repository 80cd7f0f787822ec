/*
 * Extension helpers for lists and sequences: cyclic padding of a list, a cartesian product of
 * several lists, fixed-size chunking, taking the tail, emptiness checks, string joining, and
 * random rearrangements built by swapping each position with a different one.
 * GenerateDerangementIndices feeds both GetRandomDurangement, which builds a new list, and
 * DerangeList, which rewrites the list in place. Duplicate relies on NotAny for its empty check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tech.General
{
    public static class ListUtility
    {
        // Duplicate the items on the list until we hit a specific length
        public static void Duplicate<T>(this List<T> list, int? listLengthCap = null)
        {
            // A null or empty list throws, since there would be nothing to copy from.
            if (list == null || list.NotAny())
            {
                throw new InvalidOperationException("This list is empty!");
            }

            // If an explicit cap is already reached, the list is left unchanged; it is never
            // shortened.
            if (listLengthCap != null && list.Count >= listLengthCap)
            {
                return;
            }

            // Without a cap, the list doubles in length.
            listLengthCap = listLengthCap ?? list.Count * 2;

            // The snapshot means appended items come only from the original contents, cycling
            // through them. Example: [a, b, c] with cap 7 becomes [a, b, c, a, b, c, a].
            var original = list.ToList();
            var addIndex = 0;

            while (list.Count < listLengthCap)
            {
                list.Add(original[addIndex++]);
                addIndex %= original.Count;
            }
        }

        // https://codereview.stackexchange.com/questions/6727/getting-permutations-of-lists-of-objects-of-arbitrary-length
        public static List<List<T>> GetCombinations<T>(List<List<T>> allItems)
        {
            var combos = new List<List<T>>();
            // Builds the cartesian product recursively: each item of the first list is prefixed to
            // every combination of the remaining lists. Example: [[1, 2], [x, y]] gives [1, x],
            // [1, y], [2, x], [2, y]. An empty outer list throws from First, and any empty inner
            // list yields no combinations.
            var first = allItems.First();

            var others = allItems.Skip(1).ToList();
            foreach (var item in first)
            {
                if (allItems.Count() == 1)
                {
                    combos.Add(new List<T> { item });
                }
                else
                {
                    // The combinations of the remaining lists are recomputed for each item of the
                    // first list.
                    foreach (var combo in GetCombinations(others))
                    {
                        var itemcombo = new List<T> { item };
                        itemcombo.AddRange(combo);
                        combos.Add(itemcombo);
                    }
                }
            }

            return combos;
        }

        public static IEnumerable<List<T>> Split<T>(this IEnumerable<T> input, int size)
        {
            // The source is materialised first so it is enumerated once. Chunks are then yielded
            // lazily and the last one may be shorter; for example, 5 items with size 2 give chunks
            // of 2, 2 and 1.
            var items = input.ToList();
            for (var i = 0; i < items.Count; i += size)
            {
                yield return items.GetRange(i, Math.Min(size, items.Count - i));
            }
        }

        public static IEnumerable<T> TakeLastItems<T>(this IEnumerable<T> source, int n)
        {
            if (n <= 0)
            {
                throw new ArgumentException("Value to take cannot be <= 0");
            }
            // Count and Skip each enumerate the source. When n exceeds the count, the skip is
            // clamped to 0 and every item is returned. Example: 5 items with n = 2 skips 3.
            return source.Skip(Math.Max(0, source.Count() - n));
        }

        public static bool NotAny<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }

        public static bool NullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || source.NotAny();
        }

        /// <summary>
        /// Joins the items' ToString() with the separator. A null source gives null.
        /// </summary>
        public static string JoinString<T>(this IEnumerable<T> source, string separator)
        {
            return source == null ? null : string.Join(separator, source);
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Creates a derangement of a list. It does so by sorting the list and shuffling as if all items are sorted in it's original state. And then returns
        /// the indices that are arranged in this way.
        /// </summary>
        public static List<int> GenerateDerangementIndices<T>(this List<T> data)
        {
            // A single item cannot move, so its only index is returned.
            if (data.Count == 1)
            {
                return new List<int> { 0 };
            }

            // Starts from the identity order 0..Count-1; an empty list skips the loop and returns
            // an empty list.
            var list = Enumerable.Range(0, data.Count).ToList();

            for (var i = 0; i < list.Count - 1; i++)
            {
                var k = i;
                // k is redrawn from Rand.NextInt(i, list.Count) until it differs from i, so every
                // step swaps position i with a different position.
                while (k == i)
                {
                    k = Rand.NextInt(i, list.Count);
                }
                var x = list[i];
                list[i] = list[k];
                list[k] = x;
            }

            return list;
        }

        /// <summary>
        /// Derange the list, but get a new list
        /// </summary>
        public static List<T> GetRandomDurangement<T>(this List<T> data)
        {
            var indices = data.GenerateDerangementIndices();
            var collect = new List<T>();
            for (var i = 0; i < indices.Count; i++)
            {
                // Element i of the result is the item at indices[i] in the source.
                collect.Add(data[indices[i]]);
            }
            return collect;
        }

        /// <summary>
        /// Derange the list itself
        /// </summary>
        public static void DerangeList<T>(this List<T> data)
        {
            var indices = data.GenerateDerangementIndices();
            // The copy is taken first so that reads come from the original order while data is
            // being overwritten.
            var list = new List<T>(data);
            for (var i = 0; i < indices.Count; i++)
            {
                data[i] = list[indices[i]];
            }
        }
    }
}
