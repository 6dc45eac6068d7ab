/*
 * Turns each group of three accelerometer channels into tilt angles in degrees. First, every
 * channel is smoothed by a 255-tap low-pass FIR filter. StartDF builds its coefficients and copies
 * them into an aligned native block, and StopDF frees that block. The per-sample dot product runs
 * in the native support library, and the constructor decides once whether it uses SSE. After
 * smoothing, each triple of outputs is read as x, y, z and overwritten with arctangent angles.
 * Output data sources get static bounds from the sensor's conversion of -90 and +90, and
 * UnhookFromStack hands the upstream bounds back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using DF;
using SignalCache = DF.SignalCache;
using Base;
using Utilities;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.Security;

namespace EW4App
{
    [CompanyInfoAttribute(Name = "Evrelix, Inc.", Url = "www.Evrelix.com")]
    public class FilterAccInclination : DFFilterMultiChanBase, IEMGSnapIn
    {

        SnapInDescription mDescription = new SnapInDescription("FilterAccInclination", "Convert ACC angle to inclination", 1);

        
        static Logger logger = new Logger("FilterAccInclination");

        /// <summary>
        /// Taken around every FilterDataMultiChan call, so ProcessMultiChansBuffer reads mCoefs and
        /// rewrites the destination buffers while holding it.
        /// </summary>
        public object filterSync = new object();
        /// <summary>
        /// Filter length. It is also the history in samples that GetDesiredHistoryTimeInt requests,
        /// and the T1 below which a channel's output is zeroed.
        /// </summary>
        private const int NUM_TAPS = 255;
        /// <summary>
        /// Native aligned copy of the coefficients; StartDF replaces it and StopDF sets it to
        /// IntPtr.Zero.
        /// </summary>
        private IntPtr mCoefs;
        private bool m_bSSESupport;

        [DllImport("NativeEW4Support.dll")]
        public static extern void TestMMXFeatures(out bool pbMMX, out bool pbSSE);

        [DllImport("NativeEW4Support.dll")]
        [SuppressUnmanagedCodeSecurity]
        public static extern float FastVectorizedDotProduct(IntPtr pfData1, IntPtr pfData2, int dataLength, bool bUseSSE);
        [DllImport("NativeEW4Support.dll")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr AlignedMallocDouble(double[] pfData, int dataLength);
        [DllImport("NativeEW4Support.dll")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr AlignedMallocFloat(float[] pfData, int dataLength);
        [DllImport("NativeEW4Support.dll")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void AssignReverseOrder(IntPtr pfTarget, float[] pfData, int startIdx, int length);
        [DllImport("NativeEW4Support.dll")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void AlignedFree(IntPtr pfData);

        public FilterAccInclination()
           : base()
        {
            mDescription.Icon = new Bitmap(64, 64);
            BlockName = mDescription.DisplayName;

            bool bMMX, bSSE;
            TestMMXFeatures(out bMMX, out bSSE);

            // Non-short-circuit AND: the dot product is told to use SSE only when both MMX and SSE
            // are reported.
            m_bSSESupport = bMMX & bSSE;
        }


        #region IEMGSnapIn Members

        SnapInDescription IEMGSnapIn.Description
        {
            get { return mDescription; }
        }

        #endregion

        public override void PrepForRun()
        {
            base.PrepForRun();
        }

        public override void FilterUpdateCDSBounds()
        {
            base.FilterUpdateCDSBounds();

            // set/propagate MinY and MaxY to remaining gravities
			SetOrPropagateMinMaxYValues();
		}

        /// <summary>
        /// Sets static, propagated bounds on every output channel not created as
        /// eCCInputFilterThroughAlways. The bounds are the sensor equivalents of -90 and +90, which
        /// match the arctangent output range. Channels without a local data source are skipped.
        /// </summary>
        private void SetOrPropagateMinMaxYValues()
        {
            foreach (ChannelPair cp in ChannelMapping)
            {
                ChannelBase outChannel = InternalChannelList[cp.mOutChanName];
                if (outChannel.Creator != EChannelCreator.eCCInputFilterThroughAlways)
                {
                    ChannelDataSource cds = outChannel.LocalChannelDataSource;
                    if (cds != null)
                    {
                        cds.MinMaxCalculationType = EMinMaxCalculation.eStaticPropagate;
                        cds.MinY = (float)outChannel.OwnerCDPs[0].Sensor.SensorToVoltage(-90, outChannel);
                        cds.MaxY = (float)outChannel.OwnerCDPs[0].Sensor.SensorToVoltage(90, outChannel);
                    }
                }
            }
        }

        public override void UnhookFromStack()
        {
            foreach (ChannelPair cpair in ChannelMapping)
            {
                ChannelDataSource sourceCDS = InStream.InputBlock.InternalChannelList[cpair.mInChanName].ChannelDataSource;
                ChannelBase myChannel = InternalChannelList[cpair.mOutChanName];
                ChannelDataSource orgCDS = myChannel.OriginChannel.ChannelDataSource;
                // Undoes SetOrPropagateMinMaxYValues on the origin channel's source. It copies the
                // upstream source's calculation type and MinY/MaxY, but only where the type is
                // still eStaticPropagate.
                if (myChannel.Creator != EChannelCreator.eCCInputFilterThroughAlways && orgCDS.MinMaxCalculationType == EMinMaxCalculation.eStaticPropagate)
                {
                    orgCDS.MinMaxCalculationType = sourceCDS.MinMaxCalculationType;
                    orgCDS.MinY = sourceCDS.MinY;
                    orgCDS.MaxY = sourceCDS.MaxY;
                }
            }
            base.UnhookFromStack();
        }


        /// <summary>
        /// Builds a data source only for configured channels whose owner block needs a driver. The
        /// new source gets the same ±90 degree bounds, is listed in InternalCDSList and becomes the
        /// channel's local source.
        /// </summary>
        public override void MakeOneCDS(ChannelBase inChannel)
        {
            if (inChannel.OwnerBlockNeedsDriver && inChannel.Configured)
            {
                ChannelDataSource newCDS = new FilterCDS(this);
                newCDS.Name = inChannel.Name + " (data source)";
                newCDS.MinY = (float)inChannel.OwnerCDPs[0].Sensor.SensorToVoltage(-90, inChannel);
                newCDS.MaxY = (float)inChannel.OwnerCDPs[0].Sensor.SensorToVoltage(90, inChannel);
                newCDS.MinMaxCalculationType = EMinMaxCalculation.eStaticPropagate;
                InternalCDSList.Add(newCDS);
                inChannel.LocalChannelDataSource = newCDS;
                inChannel.SourceChannel = null; // remove awareness of higher channel
            }
        }

        public override string AdjustUnit(string inOriginalUnit)
        {
			return "degrees";
		}

		public override string AdjustUnitShort(string inOriginalUnitShort)
		{
			return "°";
		}

		public override void StartDF()
        {
            base.StartDF();

            double[] coefs;
            // The cutoff argument is the sample rate itself below 2000 Hz, and the rate divided by
            // 13.5 at or above it. For example, 1000 Hz passes 1000 and 27000 Hz passes 2000.
            if (DF.DFController.Get().SampleRate < 2000.0)
            {
                // the 45K coef set still seems to have 13.5 times the smoothing it should, so use 2K coefs for everything
                coefs = FilterNTap1.SetupCoefficients(FilterNTap1.ENTapFilterType.eLowPass, NUM_TAPS, FilterNTap1.EFilterWindowType.eRectangular, DF.DFController.Get().SampleRate, -1, -1, 5, false);

                if (mCoefs != null)
                    AlignedFree(mCoefs);
                mCoefs = AlignedMallocDouble(coefs, coefs.Length);
            }
            else
            {
                // use 2K for everything instead
                coefs = FilterNTap1.SetupCoefficients(FilterNTap1.ENTapFilterType.eLowPass, NUM_TAPS, FilterNTap1.EFilterWindowType.eRectangular, DF.DFController.Get().SampleRate / 13.5, -1, -1, 5, false);

                if (mCoefs != null)
                    AlignedFree(mCoefs);
                mCoefs = AlignedMallocDouble(coefs, coefs.Length);
            }
        }

        public override void StopDF()
        {
            base.StopDF();
            // The coefficient block is released at stop; StartDF makes it again.
            AlignedFree(mCoefs);
            mCoefs = IntPtr.Zero;
        }

        protected override void ProcessTimeAvailable(ChannelDataSource sender, ChannelDataSource.TimeAvailableEventArgs e)
        {
            base.ProcessTimeAvailable(sender, e);
        }

        /// <summary>
        /// Asks for 255 samples before T1, or only T1 samples near the start; for example, T1 = 100
        /// asks for 100.
        /// </summary>
        public override SampleTime GetDesiredHistoryTimeInt(ChannelBase inChannel, SampleTime inT1, int inZoomLevel)
        {
            return SampleTime.Min(new SampleTime(NUM_TAPS), inT1);
        }

        protected override void FilterDataMultiChan( float[][] rawData, List<SignalCache.CacheEntry> ceDests )
        {
            lock (filterSync)
            {
                ProcessMultiChansBuffer( rawData, ceDests );
            }
        }

        protected void ProcessMultiChansBuffer(float[][] rawData, List<SignalCache.CacheEntry> filteredCe)
        {
            for (int iChannel = 0; iChannel < rawData.Length; iChannel++)
            {
                // Until 255 samples of history exist, the channel is zeroed and the next channel
                // is taken.
                if ((long)filteredCe[iChannel].T1 < NUM_TAPS)
                {
                    for (int i = 0; i < filteredCe[iChannel].Data.Length; i++)
                    {
                        filteredCe[iChannel].Data[i] = 0;
                    }
                    continue;
                }

                float[] raw = rawData[iChannel];
                float[] dest = filteredCe[iChannel].Data;
                float fResult = 0f;

                // do SSE version 
                // A single aligned scratch window is allocated per channel and freed after its
                // loop. It holds the 255 inputs up to raw index n in reverse order for the dot
                // product with the coefficients.
                IntPtr vectorData = AlignedMallocFloat(new float[NUM_TAPS], NUM_TAPS);
                // Output dest[n-255] is the dot product of the coefficients with raw[n-254..n]
                // reversed, so n = 255 yields dest[0] from raw[1..255]. The loop writes raw.Length
                // - 255 values, which fills dest when raw carries 255 samples more than dest.
                for (int nDataIdx = NUM_TAPS; nDataIdx < raw.Length; nDataIdx++)
                {
                    AssignReverseOrder(vectorData, raw, nDataIdx - NUM_TAPS + 1, NUM_TAPS);
                    fResult = FastVectorizedDotProduct(mCoefs, vectorData, NUM_TAPS, m_bSSESupport);
                    dest[nDataIdx - NUM_TAPS] = fResult;
                }
                AlignedFree(vectorData);
            }
            //add custom data processing
            for (int j = 0; j < rawData.Length; j = j + 3)
            {

                // Consecutive channels are read as x, y, z, so the channel count is expected to be
                // a multiple of three. Each triple is rewritten in place only after all channels
                // have been smoothed.
                float[] Ax = filteredCe[j].Data;
                float[] Ay = filteredCe[j + 1].Data;
                float[] Az = filteredCe[j + 2].Data;

                for (int i = 0; i < Ax.Length; i++)
                {
                    float x = Ax[i], y = Ay[i], z = Az[i];

                    // Angles lie in -90..90 degrees. For example, x=1, y=0, z=0 gives Ax=90, Ay=0
                    // and Az=90, while x=1, y=0, z=-1 gives Az=-45 because z keeps its sign.
                    Ax[i] = (float)(180 * Math.Atan(x / Math.Sqrt(y * y + z * z)) / Math.PI);
                    Ay[i] = (float)(180 * Math.Atan(y / Math.Sqrt(x * x + z * z)) / Math.PI);
                    Az[i] = (float)(180 * Math.Atan(Math.Sqrt(x * x + y * y) / z) / Math.PI);

                    // An all-zero sample, such as one from a channel zeroed for short history,
                    // gives 0/0 in every formula; the resulting NaN angles are written as 0.
                    if (float.IsNaN(Ax[i])) Ax[i] = 0;
                    if (float.IsNaN(Ay[i])) Ay[i] = 0;
                    if (float.IsNaN(Az[i])) Az[i] = 0;
                }

            }
        }

    }

}
