/*
 * Checks three Renvidex.Tech.General pieces by their results: byte serialization of a
 * data-contract class, a timing line logged by a disposable measure, and a collection that wraps
 * each value it is given in a container typed by that value.
 */
using System.Linq;
using System.Runtime.Serialization;
using Renvidex.Tech.General;
using Renvidex.Tech.General.Containerisation;
using Tech.General;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests
{
    /// <summary>
    /// Marked for data-contract serialization, so ToByteArray and FromByteArray have members to
    /// write and read back.
    /// </summary>
    [DataContract]
    public class Score
    {
        [DataMember] public string Player { get; set; }
        [DataMember] public int Points { get; set; }
    }

    public class RenvidexTests
    {
        [Fact]
        public void SerializationRoundTripsThroughBytes()
        {
            var bytes = new Score { Player = "Ann", Points = 7 }.ToByteArray();
            var back = bytes.FromByteArray<Score>();

            Assert.Equal("Ann", back.Player);
            Assert.Equal(7, back.Points);
            // A null object becomes a null array and a null array becomes a null object, with no
            // exception either way.
            Assert.Null(((Score)null).ToByteArray());
            Assert.Null(((byte[])null).FromByteArray<Score>());
        }

        [Fact]
        public void PerformanceMeasureLogsItsTimingOnDispose()
        {
            using (new PerformanceMeasure("load", "level 1"))
            {
                Assert.DoesNotContain(Log.Messages, m => m.Contains("#load#"));
            }

            // The line appears only after disposal and holds the label twice, the measured
            // milliseconds and the detail text after a bar.
            Assert.Matches(@"^Debug: #load#\[load\] took \d+ms \| level 1$", Log.Messages.Last());
        }

        [Fact]
        public void FilteredCollectionWrapsEachItemAsItsOwnType()
        {
            var collection = new FilteredCollection<int, string> { 1, "a", 2 };

            Assert.Equal(3, collection.Count);
            Assert.Equal("a", collection[1]);
            Assert.Equal(new object[] { 1, "a", 2 }, collection.GetContents());
            Assert.Equal(new[] { typeof(Container<int>), typeof(Container<string>), typeof(Container<int>) }, collection.Select(c => c.GetType()));

            // A new container holding the same 1 is not found, so removal matches the stored
            // container itself rather than its content.
            Assert.False(collection.Remove(new Container<int>(1)));
            Assert.True(collection.Remove(collection.First()));
            Assert.Equal(new object[] { "a", 2 }, collection.GetContents());
            // After the removal the first item is the string container, so setting an int through
            // IContainer fails with a cast error.
            Assert.Throws<System.InvalidCastException>(() => ((IContainer)collection.First()).Content = 3);
        }
    }
}
