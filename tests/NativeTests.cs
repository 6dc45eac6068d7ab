/*
 * Checks the aligned-buffer helpers, the reversed window and the dot product used by the
 * acceleration filters, and the N-tap coefficient setup, each against hand-worked values. Parallel
 * test runs are turned off for the whole assembly, since the startup tests share one started
 * program through static fields.
 */
using System;
using EW4App;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EW4App.Tests
{
    public class NativeTests
    {
        [Fact]
        public void ReversedWindowAndDotProductAsTheAccFiltersCallThem()
        {
            float[] raw = { 1, 2, 3, 4, 5 };
            IntPtr window = FilterAccImpact.AlignedMallocFloat(new float[3], 3);
            IntPtr coefs = FilterAccImpact.AlignedMallocDouble(new double[] { 1, 2, 3 }, 3);
            FilterAccImpact.AssignReverseOrder(window, raw, 1, 3);
            bool mmx, sse;
            // Both products must give 16. The second takes the vector path only when both features
            // are reported; otherwise it repeats the scalar product.
            FilterAccImpact.TestMMXFeatures(out mmx, out sse);

            // The window is raw[1..3] newest first, 4 3 2, so the product is 1*4 + 2*3 + 3*2.
            Assert.Equal(16f, FilterAccImpact.FastVectorizedDotProduct(coefs, window, 3, false));
            Assert.Equal(16f, FilterAccImpact.FastVectorizedDotProduct(coefs, window, 3, mmx & sse));
            FilterAccImpact.AlignedFree(window);
            FilterAccImpact.AlignedFree(coefs);
            // Freeing a zero pointer is expected not to throw.
            FilterAccImpact.AlignedFree(IntPtr.Zero);
        }

        [Fact]
        public void LowPassPassesAConstantAndHighPassRemovesIt()
        {
            double[] low = FilterNTap1.SetupCoefficients(FilterNTap1.ENTapFilterType.eLowPass, 127, FilterNTap1.EFilterWindowType.eRectangular, 100, -1, -1, 10, false);
            double[] high = FilterNTap1.SetupCoefficients(FilterNTap1.ENTapFilterType.eHighPass, 127, FilterNTap1.EFilterWindowType.eRectangular, 100, -1, -1, 5, false);
            double lowOut = 0, highOut = 0;
            // Summing each tap times a constant 3 gives the filter's output for a steady input of
            // 3. An output of 3 means unit gain at zero frequency, and 0 means the constant is
            // removed.
            for (int k = 0; k < 127; k++)
            {
                lowOut += low[k] * 3.0;
                highOut += high[k] * 3.0;
            }

            Assert.Equal(127, low.Length);
            Assert.Equal(3.0, lowOut, 9);
            Assert.Equal(0.0, highOut, 9);
            // With 127 taps numbered 0 to 126, tap 63 is the middle one.
            Assert.True(low[63] > low[0], "the low-pass peaks at its centre tap");
        }
    }
}
