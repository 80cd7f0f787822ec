/*
 * Converts a reference-type object to bytes with DataContractSerializer and back; null maps to a
 * null array and a null array back to null.
 */
using System.IO;
using System.Runtime.Serialization;

namespace Renvidex.Tech.General
{
    public static class Serialization
    {
        public static byte[] ToByteArray<T>(this T data) where T : class
        {
            if (data == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                // Built from typeof(T), not the runtime type, so a derived instance passed as its
                // base type must be known to the serializer or WriteObject throws.
                var serializer = new DataContractSerializer(typeof(T));
                serializer.WriteObject(stream, data);
                return stream.ToArray();
            }
        }

        public static T FromByteArray<T>(this byte[] byteArray) where T : class
        {
            if (byteArray == null)
            {
                return null;
            }

            using (var stream = new MemoryStream(byteArray))
            {
                var serializer = new DataContractSerializer(typeof(T));
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
