/*
 * Mutable holder of two values of independent types in public fields A and B.
 */
namespace Tech.General
{
    public class Pair<TA, TB>
    {
        public TA A;
        public TB B;

        public Pair(TA a, TB b)
        {
            A = a;
            B = b;
        }
    }
}
