/*
 * Filters a channel with two cascaded 127-tap FIR passes whose dot products run in native code
 * over aligned buffers. The first pass low-pass filters and rectifies the signal, and the second
 * high-pass filters that result. StartDF builds both coefficient sets for the current sample rate
 * and keeps them in native buffers until StopDF frees them, so filtering relies on StartDF having
 * run. FilterData handles one buffer at a time under filterSync. ProcessBuffer needs the 254
 * samples of history that GetDesiredHistoryTimeInt requests.
 */
using System;
using System.Linq;

using DF;
using SignalCache = DF.SignalCache;
using Utilities;
using Base;
using System.Windows.Forms;
using UIHelpers;

using System.Runtime.InteropServices;
using System.Security;

namespace EW4App
{
    [CompanyInfo(Name = "Evrelix, Inc.", Url = "www.Evrelix.com")]
    public class FilterAccImpact : DFFilterBase, IEMGSnapIn
    {
        static Utilities.Logger logger = new Utilities.Logger("FilterAccImpact");

        /// <summary>
        /// Tap count of both passes; each pass consumes this many leading samples of its input, so
        /// two passes need 254 samples of history.
        /// </summary>
        const int NUM_TAPS = 127;
        /// <summary>
        /// Native low-pass coefficient pointer; mCoefs2 holds the high-pass set. Both are set in
        /// StartDF, then freed and zeroed in StopDF.
        /// </summary>
        IntPtr mCoefs;
        IntPtr mCoefs2;

        [DllImport("NativeEW4Support.dll")]
        public static extern void TestMMXFeatures(out bool pbMMX, out bool pbSSE);

        /// <summary>
        /// Called once per output sample in each pass, with a coefficient pointer and the native
        /// sample window.
        /// </summary>
        [DllImport("NativeEW4Support.dll")]
        [SuppressUnmanagedCodeSecurityAttribute]
        public static extern float FastVectorizedDotProduct(IntPtr pfData1, IntPtr pfData2, int dataLength, bool bUseSSE);

        [DllImport("NativeEW4Support.dll")]
        [SuppressUnmanagedCodeSecurityAttribute]
        public static extern IntPtr AlignedMallocDouble(double[] pfData, int dataLength);

        [DllImport("NativeEW4Support.dll")]
        [SuppressUnmanagedCodeSecurityAttribute]
        public static extern IntPtr AlignedMallocFloat(float[] pfData, int dataLength);

        /// <summary>
        /// ProcessBuffer passes startIdx = t - 126 with length 127, so each window covers samples
        /// t-126 through t.
        /// </summary>
        [DllImport("NativeEW4Support.dll")]
        [SuppressUnmanagedCodeSecurityAttribute]
        public static extern void AssignReverseOrder(IntPtr pfTarget, float[] pfData, int startIdx, int length);

        [DllImport("NativeEW4Support.dll")]
        [SuppressUnmanagedCodeSecurityAttribute]
        public static extern void AlignedFree(IntPtr pfData);

        /// <summary>
        /// Set only when TestMMXFeatures reports both MMX and SSE; it is passed to every dot
        /// product call.
        /// </summary>
        bool m_bSSESupport;

        SnapInDescription mDescription;
        SnapInDescription IEMGSnapIn.Description
        {
            get { return mDescription; }
        }

        #region General Operational
        public FilterAccImpact()
        {
            mDescription = new SnapInDescription(
                    "FilterAccImpact",
                    "Convert ACC angle to impacts",
                    1);

            mDescription.Icon = new System.Drawing.Bitmap(64, 64);

            BlockName = mDescription.DisplayName;
            bool bMMX, bSSE;

            TestMMXFeatures(out bMMX, out bSSE);
            m_bSSESupport = bMMX & bSSE;
        }

        #endregion General Operational

        #region Event Handlers

        public override void PrepForRun()
        {
            base.PrepForRun();
        }

        #endregion Event Handlers

        #region CDS management

        public override void FilterUpdateCDSBounds()
        {
            base.FilterUpdateCDSBounds();

            SetOrPropagateMinMaxYValues();
        }

        private void SetOrPropagateMinMaxYValues()
        {
        }

        public override void UnhookFromStack()
        {
            base.UnhookFromStack();
        }
        #endregion CDS management

        #region Event Handlers

        /// <summary>
        /// The unit is wrapped because the first pass applies Math.Abs to every value.
        /// </summary>
        public override string AdjustUnit(string inOriginalUnit)
        {
            return "abs(" + inOriginalUnit + ")";
        }
        public override string AdjustUnitShort(string inOriginalUnitShort)
        {
            return "|" + inOriginalUnitShort + "|";
        }

        public override void StartDF()
        {
            base.StartDF();
            double[] Coefs;
            double[] Coefs2;
            // Below 2000 the designer receives the sample rate itself, and from 2000 up it
            // receives the rate divided by 13.5. Both sets use NUM_TAPS taps and a rectangular
            // window, and the low-pass set gets 10 where the high-pass gets 5.
            if (DFController.Get().SampleRate < 2000)
            {
                Coefs = FilterNTap1.SetupCoefficients(
                        FilterNTap1.ENTapFilterType.eLowPass, NUM_TAPS, FilterNTap1.EFilterWindowType.eRectangular, DFController.Get().SampleRate, -1, -1, 10, false);
                Coefs2 = FilterNTap1.SetupCoefficients(
                       FilterNTap1.ENTapFilterType.eHighPass, NUM_TAPS, FilterNTap1.EFilterWindowType.eRectangular, DFController.Get().SampleRate, -1, -1, 5, false);
            } else
            {
                Coefs = FilterNTap1.SetupCoefficients(
                             FilterNTap1.ENTapFilterType.eLowPass, NUM_TAPS, FilterNTap1.EFilterWindowType.eRectangular, DFController.Get().SampleRate / 13.5, -1, -1, 10, false);
                Coefs2 = FilterNTap1.SetupCoefficients(
                       FilterNTap1.ENTapFilterType.eHighPass, NUM_TAPS, FilterNTap1.EFilterWindowType.eRectangular, DFController.Get().SampleRate / 13.5, -1, -1, 5, false);
            }
            if (mCoefs != null)
            {
                AlignedFree(mCoefs);
            }
            // The managed coefficient arrays are local, so only the returned native pointers
            // outlive StartDF.
            mCoefs = AlignedMallocDouble(Coefs, Coefs.Length);

            if (mCoefs2 != null)
            {
                AlignedFree(mCoefs2);
            }

            mCoefs2 = AlignedMallocDouble(Coefs2, Coefs2.Length);
        }

        public override void StopDF()
        {
            base.StopDF();
            // The coefficient buffers are released at stop; StartDF makes them again.
            AlignedFree(mCoefs);
            AlignedFree(mCoefs2);
            // Zeroed so the fields hold no freed pointers between StopDF and the next StartDF.
            mCoefs = mCoefs2 = IntPtr.Zero;
        }

        protected override void ProcessTimeAvailable(ChannelDataSource sender,
            ChannelDataSource.TimeAvailableEventArgs e)
        {
            base.ProcessTimeAvailable(sender, e);
        }

        /// <summary>
        /// Requests up to 254 samples before inT1, fewer near the start of the recording;
        /// ProcessBuffer zeroes any buffer starting before sample 254.
        /// </summary>
        public override SampleTime GetDesiredHistoryTimeInt(ChannelBase inChannel, SampleTime inT1, int inZoomLevel)
        {
            return SampleTime.Min(new SampleTime(254), inT1);
        }

        #endregion Event Handlers

        #region Filtering

        /// <summary>
        /// Serializes FilterData on this instance, so ProcessBuffer never runs twice at once
        /// against the shared coefficient pointers.
        /// </summary>
        public object filterSync = new object();

        public override void FilterData(float[] rawData, SignalCache.CacheEntry ceDest)
        {
            lock (filterSync)
            {
                ProcessBuffer(rawData, ceDest);
            }
        }

        protected void ProcessBuffer(float[] rawData, SignalCache.CacheEntry filteredCe)
        {
            // the first 254 samples don't have history, so no sense in trying to filter
            // them
            if ((long)filteredCe.T1 < 254)
            {
                for (int i = 0; i < filteredCe.Data.Length; i++)
                {
                    filteredCe.Data[i] = 0;
                }
                return;
            }

            float[] rawData1 = rawData;
            // The first pass output is NUM_TAPS shorter than its input: 1254 raw samples give 1127
            // rectified values.
            float[] filteredData = new float[rawData1.Length - NUM_TAPS];
            float dotVal = 0;
            // A single native window of NUM_TAPS floats is reused for every output of both passes
            // and freed at the end.
            IntPtr ptr = AlignedMallocFloat(new float[NUM_TAPS], NUM_TAPS);
            // Iteration t writes index t - 127 from samples t-126..t, so t = 127 reads samples
            // 1..127. Math.Abs rectifies each result.
            for (int t = NUM_TAPS; t < rawData1.Length; t++)
            {
                AssignReverseOrder(ptr, rawData1, t - NUM_TAPS + 1, NUM_TAPS);
                dotVal = FastVectorizedDotProduct(mCoefs, ptr, NUM_TAPS, m_bSSESupport);
                filteredData[t - NUM_TAPS] = Math.Abs(dotVal);
            }     
            rawData1 = filteredData;
            filteredData = filteredCe.Data;
            // The high-pass pass writes straight into the cache entry: 1127 rectified values
            // produce 1000 outputs at indices 0..999, which fills a 1000-sample entry when the raw
            // buffer held 1254 samples.
            for (int t = NUM_TAPS; t < rawData1.Length; t++)
            {
                AssignReverseOrder(ptr, rawData1, t - NUM_TAPS + 1, NUM_TAPS);
                dotVal = FastVectorizedDotProduct(mCoefs2, ptr, NUM_TAPS, m_bSSESupport);
                filteredData[t - NUM_TAPS] = dotVal;
            }
            AlignedFree(ptr);
        }
        #endregion Filtering

    }
}
