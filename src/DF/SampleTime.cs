/*
 * A value type that wraps a sample index as a long. It supports ordering, subtraction, adding a
 * count of samples, and explicit conversion back to long for any arithmetic the struct does not
 * offer.
 */
namespace DF
{
    /// <summary>
    /// A sample index at DFController.SampleRate; 0 is the first sample of a run.
    /// </summary>
    public struct SampleTime
    {
        public static readonly SampleTime One = new SampleTime(1L);

        private long mIndex;

        public SampleTime(long inIndex)
        {
            mIndex = inIndex;
        }

        /// <summary>
        /// The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
        /// </summary>
        public SampleTime(double inIndex)
        {
            mIndex = (long)inIndex;
        }

        public SampleTime(SampleTime inTime)
        {
            mIndex = inTime.mIndex;
        }

        public static SampleTime Min(SampleTime a, SampleTime b)
        {
            // On a tie, Min and Max both return the first argument, which holds the same index
            // anyway.
            return a.mIndex <= b.mIndex ? a : b;
        }

        public static SampleTime Max(SampleTime a, SampleTime b)
        {
            return a.mIndex >= b.mIndex ? a : b;
        }

        public static SampleTime operator -(SampleTime a, SampleTime b)
        {
            return new SampleTime(a.mIndex - b.mIndex);
        }

        /// <summary>
        /// Only a plain count can be added. To add two SampleTimes, one of them must first be cast
        /// to long.
        /// </summary>
        public static SampleTime operator +(SampleTime a, long b)
        {
            return new SampleTime(a.mIndex + b);
        }

        public static bool operator <(SampleTime a, SampleTime b)
        {
            return a.mIndex < b.mIndex;
        }

        public static bool operator >(SampleTime a, SampleTime b)
        {
            return a.mIndex > b.mIndex;
        }

        public static bool operator <=(SampleTime a, SampleTime b)
        {
            return a.mIndex <= b.mIndex;
        }

        public static bool operator >=(SampleTime a, SampleTime b)
        {
            return a.mIndex >= b.mIndex;
        }

        public static explicit operator long(SampleTime inTime)
        {
            return inTime.mIndex;
        }

        public override string ToString()
        {
            return mIndex.ToString();
        }
    }
}
