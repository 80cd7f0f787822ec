using System;
using System.Collections.Generic;
using System.Linq;

namespace Tech.General
{
    public static class MathUtility
    {
        /// <summary>
        /// Convert hex string (produced by Float2Hex) value to a float
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static float Hex2Float(string hexString)
        {
            // Float2Hex widens the float to double, so any nonzero float gives 16 hex digits (1f
            // gives "3FF0000000000000") and zero gives "0".
            if (string.IsNullOrEmpty(hexString) || (hexString.Length != 16 && hexString != "0"))
            {
                throw new ArgumentException("input was not a valid hexstring: " + hexString);
            }

            // Base-16 Convert reads a full 16 digits as two's complement, so negative floats
            // round-trip.
            return (float)BitConverter.Int64BitsToDouble(Convert.ToInt64(hexString, 16));
        }

        /// <summary>
        /// Convert float to a hex string value
        /// </summary>
        /// <param name="fNum"></param>
        /// <returns></returns>
        public static string Float2Hex(float fNum)
        {
            return BitConverter.DoubleToInt64Bits(fNum).ToString("X");
        }

        public static double StandardDeviation(this IEnumerable<double> values)
        {
            if (!values.Any())
            {
                return 0;
            }

            var avg = values.Average();
            // Population deviation: it divides by the count, not count - 1. Example: {1, 3} gives
            // 1.
            return Math.Sqrt((values.Average(v => (v - avg) * (v - avg))));
        }

        /// <summary>
        /// Same as the '%' C# symbol, but it wraps around rather than provide a negative number
        /// </summary>
        public static int Modulo(int x, int modulus)
        {
            // Example: -1 with modulus 3 gives 2, where % gives -1. A zero modulus throws.
            var r = x % modulus;
            return r < 0 ? r + modulus : r;
        }

        /// <summary>
        /// Same as the '%' C# symbol, but it wraps around rather than provide a negative number
        /// </summary>
        public static float Modulo(float x, float modulus)
        {
            // Example: -0.5 with modulus 2 gives 1.5.
            var r = x % modulus;
            return r < 0 ? r + modulus : r;
        }
    }
}
