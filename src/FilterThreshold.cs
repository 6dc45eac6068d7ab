using Base;
using DF;
using SignalCache = DF.SignalCache;
using System;
using System.Drawing;
using System.ServiceModel;
using Utilities;

namespace EW4App
{
    [CompanyInfo(Name = "Example Instruments, Inc.", Url = "www.instruments.example")]
    public class FilterThreshold : DFFilterBase, IEMGSnapIn
    {
        public FilterThreshold()
        {
            mDescription.Icon = new Bitmap(64, 64);
            BlockName = mDescription.DisplayName;
        }

        private SnapInDescription mDescription = new SnapInDescription("FilterThreshold", "Thresholding filter");
        #region IEMGSnapIn Members

        SnapInDescription IEMGSnapIn.Description
        {
            get
            {
                return mDescription;
            }
        }
        #endregion

        private bool mRectify;
        public bool Rectify
        {
            get { return mRectify; }
            set { mRectify = value; }
        }

        private EThresholdMethod mThresholdMethod;
        public EThresholdMethod ThresholdMethod
        {
            get { return mThresholdMethod; }
            set { mThresholdMethod = value; }
        }

        private double mRangePercent;
        public double RangePercent
        {
            get { return mRangePercent; }
            set { mRangePercent = value; }
        }

        private double mAbsoluteThreshold;
        public double AbsoluteThreshold
        {
            get { return mAbsoluteThreshold; }
            set { mAbsoluteThreshold = value; }
        }

        public override void PrepForRun()
        {
            base.PrepForRun();
        }

        public override void StartDF()
        {
            base.StartDF();
        }

        public override void StopDF()
        {
            base.StopDF();
        }

        protected override void ProcessTimeAvailable(ChannelDataSource sender, ChannelDataSource.TimeAvailableEventArgs e)
        {
            base.ProcessTimeAvailable(sender, e);
        }

        public override string AdjustUnit(string inOriginalUnit)
        {
            return "Thresholded " + inOriginalUnit;
        }

        public enum EThresholdMethod
        {
            eABSOLUTE,
            eRANGE
        }
        #region channel mangement stuff

        public override void FilterData(float[] rawData, SignalCache.CacheEntry ceDest)
        {
            // The lock keeps buffers from interleaving their updates to the shared minimum and
            // maximum.
            lock (filterSync)
            {
                ProcessBuffer(rawData, ceDest);
            }
        }

        // Static reference to the debug log file
        private static Logger logger = new Logger("FilterThreshold");

        public object filterSync = new object();

        #endregion

        /// <summary>
        /// A method to process a buffer of data
        /// </summary>
        /// <param name="rawData">The buffer of data to be processed</param>
        /// <param name="filteredCe">The compiled streamed data</param>
        protected void ProcessBuffer(float[] rawData, SignalCache.CacheEntry filteredCe)
        {
            // The destination Data must hold at least rawData.Length values.
            for (int i = 0; i < rawData.Length; i++)
            {
                filteredCe.Data[i] = DoSingleThresholdComputation(rawData[i]);
            }
        }

        /// <summary>
        /// These start at the opposite extremes so that the first sample sets both. They are
        /// updated only in eRANGE mode.
        /// </summary>
        private float mMinDataValue = float.MaxValue;
        private float mMaxDataValue = float.MinValue;
        private float DoSingleThresholdComputation(float inDataPoint)
        {
            // Rectifying comes first, so both the range and the comparison use absolute values.
            if (Rectify)
            {
                inDataPoint = Math.Abs(inDataPoint);
            }

            if (ThresholdMethod == EThresholdMethod.eRANGE)
            {
                // The range is widened before the threshold is computed, so the current sample is
                // part of the range it is compared with. Nothing in this class resets these
                // values, so the range covers every sample seen in eRANGE mode.
                mMinDataValue = Math.Min(mMinDataValue, inDataPoint);
                mMaxDataValue = Math.Max(mMaxDataValue, inDataPoint);
            }

            double threshold;
            if (ThresholdMethod == EThresholdMethod.eRANGE)
            {
                // Example: with a minimum of 0, a maximum of 10 and RangePercent 30, the threshold
                // is 0 + 30 * 10 / 100 = 3. On the first sample the minimum and maximum both equal
                // it, so the threshold equals the sample and the output is 0.
                threshold = mMinDataValue + RangePercent * (mMaxDataValue - mMinDataValue) / 100;
            }
            else
            {
                threshold = AbsoluteThreshold;
            }

            // The comparison is strict, so a sample equal to the threshold gives 0.
            return ((inDataPoint > threshold) ? 1f : 0f);
        }
    }
}
