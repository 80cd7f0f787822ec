/*
 * Guard helpers that throw when a condition fails, formatting message with args only on that path;
 * True and False throw a plain Exception, NotNull a NullReferenceException. A message whose
 * placeholders outnumber args throws FormatException instead.
 */
using System;

namespace Tech.General
{
    public static class Assert
    {
        public static void True(bool val, string message, params object[] args)
        {
            if (val)
            {
                return;
            }

            throw new Exception(string.Format(message, args));
        }

        public static void False(bool val, string message, params object[] args)
        {
            if (!val)
            {
                return;
            }

            throw new Exception(string.Format(message, args));
        }

        public static void NotNull(object obj, string message, params object[] args)
        {
            if (obj != null)
            {
                return;
            }

            throw new NullReferenceException(string.Format(message, args));
        }
    }
}
