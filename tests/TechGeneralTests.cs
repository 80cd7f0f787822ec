/*
 * Tests the Tech.General helpers, one class per area: the static Log buffer and its events, string
 * and list extensions, an alphanumeric comparer, sentence groupings, a priority queue, math
 * helpers, assembly and reflection lookups, and small utilities. The types at the end give the
 * reflection tests known enums, an inherited attribute, private members and class hierarchies to
 * find. Log, NeededAssets and static fields such as Tank's build count are shared between tests,
 * which is why parallel test running is turned off for the whole assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Tech.General;
using Tests.Fixtures.Units;
using Xunit;
using Assert = Xunit.Assert;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class LogTests
    {
        [Fact]
        public void LevelsRaiseTheirEventsAndKeepPrefixedLines()
        {
            var heard = new List<string>();
            Action<string> onWarning = m => heard.Add("warning " + m);
            Action<string> onError = m => heard.Add("error " + m);
            Log.OnWarningMessage += onWarning;
            Log.OnErrorMessage += onError;
            // Handlers are removed and logging re-enabled in finally because Log is static, so a
            // throw inside the block cannot leave them set for later tests.
            try
            {
                Log.Info("info {0}", 1);
                Log.Warning("careful");
                // A null message is stored as NULL.
                Log.Debug((object)null);
                Log.LogList("items", new List<int> { 1, 2 }, i => "#" + i);
                // With logging disabled, warnings, info and lists are neither raised nor stored,
                // yet the error below is both.
                Log.LoggingEnabled = false;
                Log.Warning("hidden");
                Log.Info("hidden");
                Log.LogList("hidden", new List<int> { 3 }, i => "#" + i);
                Log.Error("broken");
            }
            finally
            {
                Log.LoggingEnabled = true;
                Log.OnWarningMessage -= onWarning;
                Log.OnErrorMessage -= onError;
            }

            Assert.Equal(new[] { "warning careful", "error broken" }, heard);
            var nl = Environment.NewLine;
            // LogList writes its title with the count, then each formatted item on its own line,
            // every one ended by a newline.
            Assert.Equal(new[] { "Info: info 1", "Warning: careful", "Debug: NULL", "Debug: items - Count: 2" + nl + "#1" + nl + "#2" + nl, "Error: broken" },
                Log.Messages.TakeLastItems(5));
        }

        [Fact]
        public void KeepsTheNewest500LinesAndCutsLongOnesAfterListenersHearThem()
        {
            string heard = null;
            // Assigned with = rather than +=, so it replaces the existing handlers, and it is
            // reset to null afterwards.
            Log.OnAnyMessage = m => heard = m;
            try
            {
                for (var i = 0; i < 600; i++)
                {
                    Log.Info("line " + i);
                }
                Log.Info(new string('x', 30000));
            }
            finally
            {
                Log.OnAnyMessage = null;
            }

            Assert.Equal(500, Log.Messages.Count);
            Assert.Equal("Info: line 599", Log.Messages[498]);
            // The listener hears the 30000-character text whole, while the stored line is the
            // prefix plus the first 25000 characters.
            Assert.Equal(30000, heard.Length);
            Assert.Equal("Info: ".Length + 25000, Log.Messages[499].Length);
        }
    }

    public class StringUtilityTests
    {
        [Fact]
        public void StringHelpers()
        {
            Assert.Equal("Hello", "hello".Capitalize());
            Assert.Equal("say \\\"hi\\\"", "say \"hi\"".EscapeCharacters());
            Assert.Equal("say \"hi\"", "say \\\"hi\\\"".DescapeCharacters());
            Assert.Equal("Hi there", "Hi, there!".RemovePunctuation());
            // Both the comma and the space after it split the text, leaving an empty entry between
            // them.
            Assert.Equal(new[] { "a", "", "b" }, "a, b".SplitOnPunctuation(true));
            Assert.True("a-b".DoesContainPunctuation());
            Assert.True('?'.IsPunctuation());
            // A run of mixed whitespace collapses into one replacement.
            Assert.Equal("a_b_c", "a \t b\nc".ReplaceWhiteSpace("_"));
            Assert.Equal("abc", "a b  c".RemoveWhiteSpace());
            Assert.Equal("ab", StringUtility.RemoveNumbers("a1b22"));
            Assert.Equal("c.txt", "a/b/c.txt".LastBitAfterCharacter('/'));
            // A name ending in s takes only an apostrophe.
            Assert.Equal("James'", "James".GetNamePossessiveEnglish());
            Assert.Equal("Anna's", "Anna".GetNamePossessiveEnglish());
            Assert.Equal("abc", "abcdef".Truncate(3));
            Assert.Equal("", ((string)null).Truncate(3));
            Assert.Equal("123", "a1b2c3".ExtractNumbers());
            Assert.Equal("a, b, c", "c,a , b".SortCommaSeparatedValues());
            // Matches do not overlap: after the match at 0 the search resumes at 2, so index 1 is
            // not reported.
            Assert.Equal(new[] { 0, 2 }, "aaaa".AllIndexesOf("aa"));
            Assert.Equal("My favourite colour is grey", StringUtility.ConvertToUk("My favorite color is gray"));
            Assert.Equal("Mom", StringUtility.ConvertToUs("Mum"));
            Assert.Equal("text", new StreamReader("text".ToStream()).ReadToEnd());
            // Scramble keeps the same characters, so both sorted sequences match whatever order it
            // returns.
            Assert.Equal("abcdef".OrderBy(c => c), "abcdef".Scramble().OrderBy(c => c));
            Assert.True('Z'.IsLetter());
            // IsLetter here is narrower than char.IsLetter, which accepts 'é'.
            Assert.False('é'.IsLetter());
        }

        [Fact]
        public void RangeExcludesTheEndIndex()
        {
            Assert.Equal("abcd", "abcdef".Range(0, 4));
            // The second argument is the end index, not a length: 2 to 6 gives four characters.
            Assert.Equal("cdef", "abcdef".Range(2, 6));
        }

        [Fact]
        public void ErrorPaths()
        {
            // ToList forces the enumeration, which is where an empty search string is rejected.
            Assert.Throws<ArgumentException>(() => "abc".AllIndexesOf("").ToList());
            Assert.Throws<IndexOutOfRangeException>(() => "".GetNamePossessiveEnglish());
            Assert.Null(((string)null).Capitalize());
        }

        [Fact]
        public void AlphaNumericSortOrdersNumbersByValue()
        {
            var values = new List<string> { "file10", "file2", "File1", "#x", "", null, "file02", "file2b" };
            values.ApplyAlphaNumericSorting();
            // Null sorts first, then the empty string, then text starting with punctuation;
            // letters compare without case, so File1 precedes file02; with equal values the form
            // with leading zeros comes first, a shorter match such as file2 precedes file2b, and
            // file10 comes last because 10 is greater than 2.
            Assert.Equal(new[] { null, "", "#x", "File1", "file02", "file2", "file2b", "file10" }, values);
        }
    }

    public class AlphaNumericComparerTests
    {
        /// <summary>
        /// Each row gives the expected sign: digit runs compare by value (2 before 10), digits come
        /// before letters (1a before a1), punctuation before letters (a- before ab), and a prefix
        /// before the longer string.
        /// </summary>
        [Theory]
        [InlineData("a2", "a10", -1)]
        [InlineData("abc", "ABC", 0)]
        [InlineData("a", "ab", -1)]
        [InlineData("ab", "a", 1)]
        [InlineData("1a", "a1", -1)]
        [InlineData("a-", "ab", -1)]
        [InlineData("x007", "x7", -1)]
        [InlineData("511", "9123471", -1)]
        public void ComparesDigitsAsNumbersAndLettersWithoutCase(string left, string right, int expected)
        {
            // Only the sign is checked, since the comparer may return any magnitude.
            Assert.Equal(expected, Math.Sign(new AlphaNumericComparer().Compare(left, right)));
        }
    }

    public class ListUtilityTests
    {
        [Fact]
        public void ListHelpers()
        {
            var list = new List<string> { "a", "b", "c" };
            // Duplicate with a count repeats the list cyclically until it holds that many items;
            // without one it doubles the list.
            list.Duplicate(7);
            Assert.Equal(new[] { "a", "b", "c", "a", "b", "c", "a" }, list);
            var doubled = new List<int> { 1, 2 };
            doubled.Duplicate();
            Assert.Equal(new[] { 1, 2, 1, 2 }, doubled);

            var combos = ListUtility.GetCombinations(new List<List<string>> { new List<string> { "1", "2" }, new List<string> { "x", "y" } });
            // Combinations take one item from each inner list, in order, giving every pairing.
            Assert.Equal(new[] { "1x", "1y", "2x", "2y" }, combos.Select(c => c.JoinString("")));

            // Split makes chunks of the given size with the remainder in a final short chunk: 7
            // items give 3, 3, 1.
            Assert.Equal(new[] { 3, 3, 1 }, Enumerable.Range(0, 7).Split(3).Select(c => c.Count));
            Assert.Equal(new[] { 5, 6 }, Enumerable.Range(0, 7).TakeLastItems(2));
            // Asking for more items than exist returns all of them.
            Assert.Equal(new[] { 0, 1 }, new[] { 0, 1 }.TakeLastItems(5));
        }

        [Fact]
        public void DerangementsMoveEveryItem()
        {
            // Starts at two items because a single item cannot be moved from its place.
            for (var n = 2; n < 12; n++)
            {
                var data = Enumerable.Range(0, n).ToList();
                // GetRandomDurangement returns a reordered list in which no item keeps its index,
                // while DerangeList reorders the list in place under the same rule.
                var deranged = data.GetRandomDurangement();
                Assert.Equal(data, deranged.OrderBy(i => i));
                Assert.All(data, i => Assert.NotEqual(i, deranged[i]));

                data.DerangeList();
                Assert.Equal(Enumerable.Range(0, n), data.OrderBy(i => i));
                Assert.All(Enumerable.Range(0, n), i => Assert.NotEqual(i, data[i]));
            }
            // A single item has no derangement, so its index list is just 0.
            Assert.Equal(new[] { 0 }, new List<string> { "only" }.GenerateDerangementIndices());
        }

        [Fact]
        public void ErrorPaths()
        {
            Assert.Throws<InvalidOperationException>(() => new List<int>().Duplicate());
            Assert.Throws<InvalidOperationException>(() => ((List<int>)null).Duplicate());
            var full = new List<int> { 1, 2, 3 };
            full.Duplicate(2);
            // A target count not greater than the current count leaves the list unchanged.
            Assert.Equal(3, full.Count);
            Assert.Throws<ArgumentException>(() => new[] { 1 }.TakeLastItems(0));
            // If any inner list is empty there are no combinations.
            Assert.Empty(ListUtility.GetCombinations(new List<List<int>> { new List<int> { 1 }, new List<int>() }));
            Assert.True(((List<int>)null).NullOrEmpty());
            // JoinString on null returns null rather than an empty string.
            Assert.Null(((List<int>)null).JoinString(","));
        }
    }

    public class SentencePermutationTests
    {
        [Fact]
        public void GroupsConsecutiveWordsWithoutRepeats()
        {
            var texts = SentencePermutation.CreateSentencePermutations("a b c").Select(p => p.ToString()).ToList();

            // Three words have two gaps, each either kept or split, giving 2 × 2 = 4 groupings;
            // sorting makes the check independent of generation order.
            Assert.Equal(new[] { "[a b c]", "[a b], [c]", "[a], [b c]", "[a], [b], [c]" }, texts.OrderBy(t => t));
            // Equality goes by the words' text, so a part holding a and b equals one holding the
            // single string "a b".
            Assert.Equal(new SentencePermutation { Parts = new List<SentencePermutation.Part> { new SentencePermutation.Part(new List<string> { "a", "b" }) } },
                new SentencePermutation { Parts = new List<SentencePermutation.Part> { new SentencePermutation.Part(new List<string> { "a b" }) } });
        }
    }

    public class PriorityQueueTests
    {
        [Fact]
        public void DequeuesSmallestPriorityFirst()
        {
            var queue = new Tech.General.PriorityQueue<int, string>();
            foreach (var p in new[] { 5, 1, 4, 2, 3, 0 })
            {
                queue.Enqueue(p, "v" + p);
            }
            // The clone keeps its own contents: it still yields v0 after the original is emptied.
            var copy = (Tech.General.PriorityQueue<int, string>)queue.Clone();

            Assert.Equal("v0", queue.PeekValue());
            var order = new List<int>();
            while (!queue.IsEmpty)
            {
                order.Add(queue.Dequeue().Key);
            }
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, order);
            Assert.Equal("v0", copy.DequeueValue());
        }

        [Fact]
        public void RemoveKeepsTheHeapOrdered()
        {
            // A reversed comparer makes the queue largest-first.
            var queue = new Tech.General.PriorityQueue<int, string>(Comparer<int>.Create((a, b) => b.CompareTo(a)));
            var values = Enumerable.Range(0, 10).Select(i => "v" + i).ToList();
            for (var i = 0; i < 10; i++)
            {
                queue.Enqueue(i, values[i]);
            }
            queue.Remove(values[8]);
            queue.Remove(values[3]);

            Assert.False(queue.Contains(values[8]));
            // A new string equal to v1 is not found, so Contains matches the stored reference
            // rather than string equality.
            Assert.False(queue.Contains(new string("v1".ToCharArray())));
            var order = new List<int>();
            while (!queue.IsEmpty)
            {
                order.Add(queue.Dequeue().Key);
            }
            // Priorities 8 and 3 are gone and the rest still come out largest-first.
            Assert.Equal(new[] { 9, 7, 6, 5, 4, 2, 1, 0 }, order);
            Assert.Throws<InvalidOperationException>(() => queue.Peek());
            Assert.Throws<InvalidOperationException>(() => queue.Dequeue());
            Assert.Throws<ArgumentNullException>(() => new Tech.General.PriorityQueue<int, string>(null));

            queue.Enqueue(1, "y");
            queue.Enqueue(2, values[0]);
            queue.Enqueue(3, values[0]);
            // The same reference was queued twice; one Remove leaves no entry holding it.
            queue.Remove(values[0]);
            Assert.False(queue.Contains(values[0]));
        }
    }

    public class MathUtilityTests
    {
        [Fact]
        public void HexFloatsDeviationAndWrappingModulo()
        {
            // The 16 hex digits are the double-precision bit pattern of 1.0, so the float is
            // widened to double before conversion.
            Assert.Equal("3FF0000000000000", MathUtility.Float2Hex(1f));
            Assert.Equal(-2.5f, MathUtility.Hex2Float(MathUtility.Float2Hex(-2.5f)));
            Assert.Equal(0f, MathUtility.Hex2Float(MathUtility.Float2Hex(0f)));
            // For 1 and 3 the mean is 2 and each value differs from it by 1, so the deviation is
            // 1; an empty sequence gives 0 rather than failing.
            Assert.Equal(1, new[] { 1.0, 3.0 }.StandardDeviation());
            Assert.Equal(0, new double[0].StandardDeviation());
            // Unlike %, which gives -1 for -1 % 3, Modulo wraps into the divisor's range: -1
            // becomes 2, and -0.5 with divisor 2 becomes 1.5.
            Assert.Equal(2, MathUtility.Modulo(-1, 3));
            Assert.Equal(1.5f, MathUtility.Modulo(-0.5f, 2f));
            // Input shorter than 16 digits and null input are both rejected.
            Assert.Throws<ArgumentException>(() => MathUtility.Hex2Float("3FF0"));
            Assert.Throws<ArgumentException>(() => MathUtility.Hex2Float(null));
        }
    }

    public class AssemblyUtilTests
    {
        [Fact]
        public void FindsEnumsClassesAndChildrenByName()
        {
            Assert.Equal(Fixtures.Targeting.TargetingPriority.HighestHealth,
                AssemblyUtil.EnumParse(typeof(Unit), "Tests.Fixtures.Targeting.TargetingPriority.highesthealth"));
            Assert.Null(AssemblyUtil.EnumParse(typeof(Unit), "Tests.Fixtures.Targeting.Missing.HighestHealth"));
            Assert.Equal(typeof(Tank), AssemblyUtil.ClassParse(typeof(Unit), "Tests.Fixtures.Units.Tank"));
            // Class names match with case, so lowercase tank is not found.
            Assert.Null(AssemblyUtil.ClassParse(typeof(Unit), "Tests.Fixtures.Units.tank"));
            // Only the concrete Soldier and Tank are returned, not the abstract Vehicle.
            Assert.Equal(new[] { typeof(Soldier), typeof(Tank) }, AssemblyUtil.GetDerivedClassTypesOf<Unit>().OrderBy(t => t.Name));

            var strings = AssemblyUtil.GetStaticPropertiesOf<string>(typeof(Unit));
            // Unit's public static fields are what is read: filtering by string leaves Label, and
            // a null filter returns both Label and Count.
            Assert.Equal(new Dictionary<string, object> { { "Label", "unit" } }, strings);
            Assert.Equal(2, AssemblyUtil.GetStaticPropertiesOf(typeof(Unit), null).Count);

            Assert.Equal(new object[] { "Tests.Fixtures.Targeting", "Tests.Fixtures.Units" }, AssemblyUtil.GetChildNamesOf(typeof(Unit), "Tests.Fixtures").OrderBy(n => n));
            // Only whole namespace segments match, so a partial segment gives no children.
            Assert.Empty(AssemblyUtil.GetChildNamesOf(typeof(Unit), "Tests.Fix"));
            // The last argument keeps only children whose names contain it, so Nearest is left
            // out.
            Assert.Equal(new object[] { Fixtures.Targeting.TargetingPriority.HighestHealth, Fixtures.Targeting.TargetingPriority.LowestHealth },
                AssemblyUtil.GetChildObjectsOf(typeof(Unit), "Tests.Fixtures.Targeting", "Health"));
            // A null path gives an empty result.
            Assert.Empty(AssemblyUtil.GetChildObjectsOf(typeof(Unit), null));
        }
    }

    public class ReflectionTests
    {
        [Fact]
        public void DerivedTypesAndInheritedAttributes()
        {
            var derived = ReflectiveEnumerator.GetDerivedTypes(typeof(Holder<string>), typeof(Unit).Assembly);
            // Types deriving from Holder<int> are returned for Holder<string>, so matching goes by
            // the generic type definition.
            Assert.Equal(new[] { typeof(IntHolder), typeof(SpecialHolder) }, derived.OrderBy(t => t.Name));
            Assert.True(ReflectiveEnumerator.IsSubclassOf(typeof(Tank), typeof(Unit)));
            // A type does not count as its own subclass; Tank reaches Unit through the abstract
            // Vehicle.
            Assert.False(ReflectiveEnumerator.IsSubclassOf(typeof(Unit), typeof(Unit)));

            // The attribute is declared on Unit and found on Tank because it is marked inherited.
            Assert.True(typeof(Tank).HasAttribute<MarkerAttribute>());
            Assert.Equal("unit", typeof(Tank).GetAttribute<MarkerAttribute>().Name);
            Assert.Null(typeof(IntHolder).GetAttribute<MarkerAttribute>());
        }

        [Fact]
        public void CheatReachesPrivateMembers()
        {
            var tank = new Tank();
            // Private instance fields, properties and methods are reached by name: Refuel adds 3
            // to the fuel set to 9 and returns 12.
            Cheat.SetValue(tank, "_fuel", 9);
            Assert.Equal(9, Cheat.GetValue<int>(tank, "_fuel"));
            Cheat.SetValue(tank, "Crew", "Ann");
            Assert.Equal("Ann", Cheat.GetValue<string>(tank, "Crew"));
            Assert.Equal(12, Cheat.CallMethod(tank, "Refuel", 3));
            string fired = null;
            // Firing an event with no handlers does nothing; after Subscribe the same call
            // delivers its argument.
            Cheat.FireEvent(tank, "Fired", "boom");
            tank.Subscribe(s => fired = s);
            Cheat.FireEvent(tank, "Fired", "boom");
            Assert.Equal("boom", fired);

            // The generic form reaches static members: Build increments the count set to 4 and
            // returns 5.
            Cheat<Tank>.SetValue("_built", 4);
            Assert.Equal(4, Cheat<Tank>.GetValue<int>("_built"));
            Assert.Equal(5, Cheat<Tank>.CallMethod("Build"));

            // Each unknown member name is reported with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Cheat.GetValue<int>(tank, "missing"));
            Assert.Throws<InvalidOperationException>(() => Cheat.SetValue(tank, "missing", 1));
            Assert.Throws<InvalidOperationException>(() => Cheat.CallMethod(tank, "missing"));
            Assert.Throws<InvalidOperationException>(() => Cheat.FireEvent(tank, "missing"));
        }

        [Fact]
        public void AutoMapperCopiesSameNamedProperties()
        {
            var from = new Soldier { Name = "Sam", Rank = 3, Orders = new List<string> { "hold" } };
            var to = AutoMapper.TypeToTypeReflection<Soldier, SoldierView>(from);

            Assert.Equal("Sam", to.Name);
            // Same-named properties are copied, with the int rank converted to the string "3", yet
            // the list of orders is left null.
            Assert.Equal("3", to.Rank);
            Assert.Null(to.Orders);
            // A null source maps to null.
            Assert.Null(AutoMapper.TypeToTypeReflection<Soldier, SoldierView>(null));
        }
    }

    public class SmallHelperTests
    {
        [Fact]
        public void AssertThrowsWithFormattedMessages()
        {
            Tech.General.Assert.True(true, "unused {0}");
            Tech.General.Assert.False(false, "unused");
            Tech.General.Assert.NotNull(new object(), "unused");
            // The message arguments are formatted into the exception message.
            Assert.Equal("bad 1", Assert.Throws<Exception>(() => Tech.General.Assert.True(false, "bad {0}", 1)).Message);
            Assert.Equal("bad", Assert.Throws<Exception>(() => Tech.General.Assert.False(true, "bad")).Message);
            // NotNull reports failure with NullReferenceException rather than the plain Exception
            // the other two throw.
            Assert.Throws<NullReferenceException>(() => Tech.General.Assert.NotNull(null, "none"));
        }

        [Fact]
        public void NeededAssetsRecordsLowercaseNamesAndWhereTheyAreUsed()
        {
            // Names are stored in lower case, and one asset added from two places keeps both
            // places.
            NeededAssets.Add("Client.Assets.Activities.Quiz", "Menu");
            NeededAssets.Add("Client.Assets.Activities.Quiz", "Shop");
            // A type is recorded by its full name plus the given suffix, lower-cased.
            NeededAssets.Add(typeof(Tank), "Icon");

            Assert.Contains("client.assets.activities.quiz", NeededAssets.All);
            Assert.Contains("tests.fixtures.units.tank.icon", NeededAssets.All);
            // Locations are keyed by the last dotted segment, with the places joined by a comma
            // and a space.
            Assert.Equal("Menu, Shop", NeededAssets.Locations["quiz"]);
            // The asset added by type has no location entry under its full name.
            Assert.False(NeededAssets.Locations.ContainsKey("tests.fixtures.units.tank.icon"));
        }

        [Fact]
        public void MongoEncodingRoundTrips()
        {
            var encoded = MongoEncoding.EncodeString("$set.a.b");
            // Neither $ nor . survives encoding, and decoding restores the original text.
            Assert.DoesNotContain('$', encoded);
            Assert.DoesNotContain('.', encoded);
            Assert.Equal("$set.a.b", MongoEncoding.DecodeString(encoded));
        }
    }
}

namespace Tests.Fixtures.Targeting
{
    /// <summary>
    /// Found by the assembly tests through its dotted name; two of its members contain Health and
    /// one does not.
    /// </summary>
    public enum TargetingPriority
    {
        HighestHealth,
        LowestHealth,
        Nearest
    }

    public class TargetingPriority_Initializer
    {
    }
}

namespace Tests.Fixtures.Units
{
    /// <summary>
    /// Inherited is true, so derived classes such as Tank report Unit's marker.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class MarkerAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [Marker(Name = "unit")]
    public class Unit
    {
        /// <summary>
        /// The public statics read by GetStaticPropertiesOf: one string and one int.
        /// </summary>
        public static string Label = "unit";
        public static int Count = 2;
    }

    /// <summary>
    /// Abstract, so it is left out of derived class lists while still linking Tank to Unit.
    /// </summary>
    public abstract class Vehicle : Unit
    {
    }

    /// <summary>
    /// Its private members exist to be reached through Cheat.
    /// </summary>
    public class Tank : Vehicle
    {
        /// <summary>
        /// Static, so a value set by one test persists for the rest of the run.
        /// </summary>
        private static int _built;
        private int _fuel;
        private string Crew { get; set; }
        private event Action<string> Fired;

        public void Subscribe(Action<string> handler)
        {
            Fired += handler;
        }

        private int Refuel(int amount)
        {
            return _fuel += amount;
        }

        private static int Build()
        {
            return ++_built;
        }
    }

    public class Soldier : Unit
    {
        public string Name { get; set; }
        public int Rank { get; set; }
        public List<string> Orders { get; set; }
    }

    public class SoldierView
    {
        public string Name { get; set; }
        /// <summary>
        /// A string where Soldier has an int, so mapping must convert it.
        /// </summary>
        public string Rank { get; set; }
        /// <summary>
        /// The same type as Soldier's, yet the mapper leaves it null.
        /// </summary>
        public List<string> Orders { get; set; }
    }

    public class Holder<T>
    {
    }

    /// <summary>
    /// Derives from Holder&lt;int&gt;, and SpecialHolder derives from it in turn, so both count as
    /// derived from the Holder generic definition.
    /// </summary>
    public class IntHolder : Holder<int>
    {
    }

    public class SpecialHolder : IntHolder
    {
    }
}
