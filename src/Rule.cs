/*
 * An immutable pair of Low and High values, set by the constructor.
 */
namespace DEXi
{
    public class Rule
    {
        public Rule(int low, int high)
        {
            Low = low;
            High = high;
        }

        public int Low { get; }
        public int High { get; }
    }
}
