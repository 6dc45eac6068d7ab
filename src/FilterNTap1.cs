using System;

namespace EW4App
{
    /// <summary>
    /// Windowed-sinc FIR coefficient design used by the ACC filters.
    /// </summary>
    public class FilterNTap1
    {
        public enum ENTapFilterType
        {
            eLowPass,
            eHighPass
        }

        public enum EFilterWindowType
        {
            eRectangular
        }

        /// <summary>
        /// Returns numTaps coefficients for the given sample rate and cutoff (Hz). Low-pass has unit gain
        /// at 0 Hz; high-pass is its spectral inversion (numTaps should be odd). bandLowHz, bandHighHz
        /// and reserved are unused (callers pass -1, -1, false).
        /// </summary>
        public static double[] SetupCoefficients(ENTapFilterType type, int numTaps, EFilterWindowType window,
            double sampleRate, double bandLowHz, double bandHighHz, double cutoffHz, bool reserved)
        {
            double[] coefs = new double[numTaps];
            double fc = cutoffHz / sampleRate;
            double centre = (numTaps - 1) / 2.0;
            double sum = 0;

            for (int n = 0; n < numTaps; n++)
            {
                double x = n - centre;
                double sinc = (x == 0) ? 2 * fc : Math.Sin(2 * Math.PI * fc * x) / (Math.PI * x);
                double weight = 1.0; // eRectangular
                coefs[n] = sinc * weight;
                sum += coefs[n];
            }

            for (int n = 0; n < numTaps; n++)
                coefs[n] /= sum;

            if (type == ENTapFilterType.eHighPass)
            {
                for (int n = 0; n < numTaps; n++)
                    coefs[n] = -coefs[n];
                coefs[numTaps / 2] += 1.0;
            }

            return coefs;
        }
    }
}
