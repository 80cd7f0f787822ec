using System.Collections.Generic;

namespace Tech.General
{
    /// <summary>
    /// Alphanumeric comparer.
    /// </summary>
    public class AlphaNumericComparer : IComparer<string>
    {
        public AlphaNumericComparer() { }

        /// <summary>
        /// Compares the two objects and returns an indication of their relative values.  Alpha-numeric comparison
        /// yields numeric values in numeric order and alphabetic values in alphabetic order.  String length also
        /// affects the sort.
        /// </summary>
        /// <param name="s1">Item 1 in the comparison operation.</param>
        /// <param name="s2">Item 2 in the comparison operation.</param>
        /// <returns>Less than zero if x should appear first, zero if indeterminate, or greater than zero if y
        /// should appear first.</returns>
        public int Compare(string s1, string s2) // --> s1.CompareTo(s2) s1 > s2
        {
            // Handle `null` cases.
            if (s1 == null && s2 == null) { return 0; }

            // x comes first if x is null.
            if (s1 == null) { return -1; }
            // y comes first if y is null.
            else if (s2 == null) { return 1; }

            // Handle empty cases.
            if (s1.Equals(string.Empty) && s2.Equals(string.Empty)) { return 0; }
            else if (s1.Equals(string.Empty)) { return -1; } // x comes first if x is empty
            else if (s2.Equals(string.Empty)) { return 1; }  // y comes first if y is empty.

            // Check for letter/digit.
            bool s1LetterOrDigit = char.IsLetterOrDigit(s1, 0);
            // Only the first character decides this, so "#b" sorts before "a1" whatever follows.
            bool s2LetterOrDigit = char.IsLetterOrDigit(s2, 0);

            // Letters/digits come after symbols/punctuation.
            if (s1LetterOrDigit && !s2LetterOrDigit) { return 1; }
            else if (!s1LetterOrDigit & s2LetterOrDigit) { return -1; }

            // Get to comparing...
            int index1 = 0;
            // Both indexes advance together, except where CompareNum moves each past its own
            // number.
            int index2 = 0;
            int result = 0;
            do
            {
                // Check for digit.
                bool s1Digit = char.IsDigit(s1, index1);
                bool s2Digit = char.IsDigit(s2, index2);

                // Handle digits for comparison. (123 comes before 1234.)
                if (!s1Digit && !s2Digit)
                {
                    // Check for letter.
                    bool s1Letter = char.IsLetter(s1, index1);
                    bool s2Letter = char.IsLetter(s2, index2);

                    // Handle letters for comparison.
                    if (s1Letter && s2Letter || !s1Letter && !s2Letter)
                    {
                        // Compare char (case insensitive.)
                        if (s1Letter && s2Letter)
                        {
                            // Case-insensitive at this position, so "abc" and "ABC" compare as 0.
                            result = char.ToLower(s1[index1]).CompareTo(char.ToLower(s2[index2]));
                        }
                        else
                        {
                            // Two non-letters, such as punctuation, are ordered by character code.
                            result = s1[index1].CompareTo(s2[index2]);
                        }

                        if (result != 0) { return result; }
                    }
                    // Non-letter comes before letter.
                    else if (!s1Letter && s2Letter) { return -1; }
                    else if (s1Letter && !s2Letter) { return 1; }
                }
                else if (s1Digit && s2Digit)
                // Compare the number below in its entirety, * comparison is done on the index.
                {
                    // On return each index points at the last digit of its number, so the
                    // increment below steps past it.
                    result = CompareNum(s1, ref index1, s2, ref index2);
                    if (result != 0) { return result; }
                }
                // Digit comes before non-digit.
                else if (s1Digit) { return -1; }
                else if (s2Digit) { return 1; }

                // Increment for next loop.
                index1++;
                index2++;

                // Passed the end.
                if (index1 >= s1.Length && index2 >= s2.Length)
                {
                    // Exactly equal.
                    return 0;
                }
                // x comes first if it terminates first.
                else if (index1 >= s1.Length) { return -1; }
            }
            // y comes first if it terminates first.
            while (index2 < s2.Length);
            // Reached only when s2 ended while s1 still has characters.
            return 1;
        }

        /// <summary>
        /// Does a basic numeric sequence comparison.  511 come before 9123471.
        /// </summary>
        /// <param name="i1">The index at which the number sequence starts.  Will be the last non-zero value after
        /// this call.</param>
        /// <param name="i2">The index at which the number sequence starts.  Sill be the last non-zero value after
        /// this call.</param>
        private static int CompareNum(string s1, ref int i1, string s2, ref int i2)
        {
            // Prepare running vars for nz ends and starts.
            int nz1Start = i1;
            // Leading zeros are skipped, so magnitude is judged by significant digits only.
            int nz2Start = i2;
            int nz1End = i1, nz2End = i2;

            // This is some black:white magic.
            ScanNumEnd(s1, i1, ref nz1End, ref nz1Start);
            ScanNumEnd(s2, i2, ref nz2End, ref nz2Start);

            // Highlight and determine larger number in terms of digit length.
            int diff1 = nz1End - nz1Start;
            int diff2 = nz2End - nz2Start;
            // Fewer significant digits means a smaller number: "511" (3) sorts before "9123471"
            // (7).
            if (diff1 < diff2) { return -1; }
            else if (diff1 > diff2) { return 1; }

            // Save end index(s).
            int oldI1 = i1;
            i1 = nz1End - 1;
            int oldI2 = i2;
            i2 = nz2End - 1;

            // Compare the digit lengths, digit for digit based on our indicies.
            int result;
            // Equal significant length, so comparing digit characters left to right gives numeric
            // order.
            for (int z1 = nz1Start, z2 = nz2Start; z1 <= i1; z1++, z2++)
            {
                // A larger digit yields a larger number.
                result = s1[z1].CompareTo(s2[z2]);
                if (result != 0) { return result; }
            }

            // Same number OR termination of a string.  // x1 = 00600008 , x2 = 00600020 ---> 000008000008 > 000500000008
            // Smaller indicies after removal of trailing zeroes give greater answer..
            int lenExceptTrailingZero1 = nz1End - oldI1;
            int lenExceptTrailingZero2 = nz2End - oldI2;
            // Same # and exactly the same length.
            if (lenExceptTrailingZero1 == lenExceptTrailingZero2) { return 0; }
            // # of smaller length.
            else if (lenExceptTrailingZero1 > lenExceptTrailingZero2) { return -1; }
            // # of greater length.
            else { return 1; }
        }

        /// <summary>
        /// Scans until the end of a numeric value, sets scope to current requested numeric sequence.
        /// </summary>
        /// <param name="s">The string with the value.</param>
        /// <param name="start">Where the scan should start.</param>
        /// <param name="end">How long the value is based from <i><b>start</b></i>.</param>
        /// <param name="nzStart">Differs from <i><b>start</b></i> as it takes out zeroes.</param>
        private static void ScanNumEnd(string s, int start, ref int end, ref int nzStart)
        {
            // After the scan, end is exclusive. nzStart is the first non-zero digit, or equals end
            // when all digits are zero. Example: "00600" from 0 gives nzStart 2 and end 5.
            nzStart = start;
            end = start;
            bool firstZ = true;
            // The caller must start on a digit. The break at the string end keeps the next IsDigit
            // call in range.
            while (char.IsDigit(s, end))
            {
                // Should execute upon any zero at begin.  Between this and the resetting upon a non-zero value
                // digit excluding 0 is properly determined
                if (firstZ && s[end].Equals('0'))
                {
                    nzStart++;
                }
                else
                {
                    firstZ = false;
                }
                end++;

                // Arrive at end of the string.
                if (end >= s.Length) { break; }
            }
        }
    }
}
