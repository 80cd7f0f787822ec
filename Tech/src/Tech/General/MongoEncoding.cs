/*
 * Swaps '$' and '.' with the full-width '＄' and '．' and back; any full-width forms already in the
 * input decode to ASCII.
 */
using System;

namespace Tech.General
{
    public class MongoEncoding
    {
        public static string EncodeString(string raw)
        {
            return raw.Replace("$", "＄")
                .Replace(".", "．");
        }

        public static string DecodeString(string coded)
        {
            return coded.Replace("＄", "$")
                .Replace("．", ".");
        }
    }
}
