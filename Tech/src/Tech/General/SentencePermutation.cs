/*
 * Splits a sentence on single spaces and builds alternative groupings of its consecutive words
 * into Parts. For each group size n, from the word count down to 1, it adds groups of n read from
 * the start, variants led by a shorter first group, variants led by a group of a multiple of n - 1
 * words, and groups aligned to the end. Equality and hashing use the bracketed ToString text, so
 * the final Distinct keeps one of each grouping. Example: "a b c" yields [a b c]; [a b], [c]; [a],
 * [b c]; and [a], [b], [c].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Tech.General
{
    public class SentencePermutation : IEquatable<SentencePermutation>
    {
        public List<Part> Parts { get; set; }

        public bool Equals(SentencePermutation other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two permutations are equal when their rendered text matches, for example when both
            // print "[a b], [c]"; the word lists themselves are not compared.
            return ToString() == other.ToString();
        }

        public static List<SentencePermutation> CreateSentencePermutations(string sentence)
        {
            // Splitting on single spaces means repeated spaces produce empty words, which become
            // parts of their own; an empty sentence gives one empty word.
            var words = sentence.Split(' ');
            var parts = new List<SentencePermutation>();
            var wordCount = words.Length;

            // Go from many parts to smallest part
            for (var n = words.Length; n > 0; n--)
            {
                // x is the remainder and m the chunk count to try. m can exceed the chunks needed,
                // and the empty chunks past the end are skipped. Example: 8 words with n = 3 gives
                // x = 2 and m = 4, so chunks of 3, 3 and 2.
                var x = wordCount % n;
                var m = (wordCount / n) + x;

                // default
                var sentencePermutation = new SentencePermutation()
                {
                    Parts = new List<Part>()
                };

                for (var i = 0; i < m; i++)
                {
                    var mWords = words.Skip(i * n).Take(n).ToList();
                    if (!mWords.NullOrEmpty())
                    {
                        sentencePermutation.Parts.Add(new Part(mWords));
                    }
                }

                parts.Add(sentencePermutation);

                // When there is a remainder, each variant puts the first k words, for k from 1 to
                // x, in their own part and chunks the rest by n from there. Example: "a b c" with
                // n = 2 gives [a], [b c].
                if (x > 0)
                {
                    // Go from beginning
                    for (var k = 1; k <= x; k++)
                    {
                        var fromBeginning = new SentencePermutation()
                        {
                            Parts = new List<Part>()
                        };

                        var firstWords = words.Take(k).ToList();
                        fromBeginning.Parts.Add(new Part(firstWords));

                        for (var i = 0; i < m; i++)
                        {
                            var mWords = words.Skip(i * n + k).Take(n).ToList();
                            if (!mWords.NullOrEmpty())
                            {
                                fromBeginning.Parts.Add(new Part(mWords));
                            }
                        }
                        parts.Add(fromBeginning);
                    }
                }

                // try to put extra in between
                if (x == 0 && wordCount / n > 1)
                {
                    // When n divides the count, each variant leads with i * (n - 1) words and
                    // chunks the rest by n. Example: "a b c d" with n = 2 and i = 1 gives [a], [b
                    // c], [d]. With n = 1 the lead is empty and each variant repeats the default.
                    for (var i = 1; i <= wordCount / n; i++)
                    {
                        var inBetween = new SentencePermutation()
                        {
                            Parts = new List<Part>()
                        };
                        var firstWords = words.Take(i * (n - 1)).ToList();
                        if (!firstWords.NullOrEmpty())
                        {
                            inBetween.Parts.Add(new Part(firstWords));
                        }

                        for (var j = 0; j < m; j++)
                        {
                            var mWords = words.Skip(j * n + firstWords.Count).Take(n).ToList();
                            if (!mWords.NullOrEmpty())
                            {
                                inBetween.Parts.Add(new Part(mWords));
                            }
                        }
                        parts.Add(inBetween);
                    }
                }

                // Go from end
                if (n != wordCount)
                {
                    var fromEnd = new SentencePermutation()
                    {
                        Parts = new List<Part>()
                    };

                    // Chunks are cut from the reversed words so the short part falls at the start,
                    // then each chunk and the chunk order are flipped back. Example: "a b c" with
                    // n = 2 gives [a], [b c].
                    var reversedWords = words.Reverse().ToList();
                    for (int i = m - 1; i >= 0; i--)
                    {
                        var mWords = reversedWords.Skip(i * n).Take(n).Reverse().ToList();
                        if (!mWords.NullOrEmpty())
                        {
                            fromEnd.Parts.Add(new Part(mWords));
                        }
                    }

                    parts.Add(fromEnd);
                }
            }

            // Distinct relies on the overridden Equals and GetHashCode, keeping the first of each
            // rendered text in generation order.
            return parts.Distinct().ToList();
        }

        public class Part
        {
            public string Text { get; set; }
            public List<string> StringParts { get; set; }

            public Part(List<string> stringParts)
            {
                StringParts = stringParts;
                // Text is joined once here; later edits to StringParts or Text do not update the
                // other.
                Text = StringParts.JoinString(" ");
            }

            public override string ToString()
            {
                return "[" + Text + "]";
            }
        }

        public override string ToString()
        {
            // A null Parts list renders as an empty string, the same as an empty one, so the two
            // compare equal.
            return Parts.JoinString(", ") ?? "";
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // This is an exact type check, so an instance of a derived class never equals a base
            // instance.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((SentencePermutation)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same text that Equals compares, keeping the two consistent.
            return this.ToString().GetHashCode();
        }
    }
}
