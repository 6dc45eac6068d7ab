using System;
using System.Collections.Generic;
using System.Drawing;

using Base;
using DF;
using SignalCache = DF.SignalCache;
using Utilities;

namespace EW4App
{
    /// <summary>
    /// Filter to perform integration on the data, somewhat approximating it
    /// with a discrete sum.
    /// </summary>
    [CompanyInfo(Name = "Evrelix, Inc.", Url = "www.Evrelix.com")]
    public class FilterIntegrator : DFFilterBase, IEMGSnapIn
    {
        #region Private Data Members

        /// <summary>
        /// Logger Object
        /// </summary>
        private static Logger logger = new Logger("FilterIntegrator");

        /// <summary>
        /// Defines info about this class for serialization
        /// </summary>
        private SnapInDescription mDescription =
           new SnapInDescription("FilterIntegrator", "Integrating filter", 1);

        /// <summary>
        /// Object to synchronize DF processing
        /// </summary>
        public object filterSync = new object();

        /// <summary>
        /// The current channel we are filtering
        /// </summary>
        private ChannelBase mCurrentProcessingChan;

        /// <summary>
        /// Struct to hold recall point data
        /// </summary>
        private struct FilterIntegratorRecallPoint
        {
            public ChannelBase Channel;
            public float CumulativeSum;
            public SampleTime Time;
        }

        /// <summary>
        /// The list of recallpoints per channel
        /// </summary>
        private List<FilterIntegratorRecallPoint> mRecallPoints;

        #endregion Private Data Members

        #region Public Constructor / Properties

        /// <summary>
        /// Initializes a new instance of the FilterIntegrator class.
        /// </summary>
        public FilterIntegrator()
        {
            mDescription.Icon = new Bitmap(64, 64);
            this.BlockName = mDescription.DisplayName;
        }

        /// <summary>
        /// Gets the description of the class
        /// </summary>
        SnapInDescription IEMGSnapIn.Description
        {
            get
            {
                return this.mDescription;
            }
        }
        #endregion Public Constructor / Properties

        #region DF Overrides

        /// <summary>
        /// Method to prepare data flow for running a test
        /// Called internally before a test begins.
        /// Called by controller when InitDF() is called.
        /// </summary>
        public override void PrepForRun()
        {
            base.PrepForRun();

            // Create our new list of history items to record the recall points
            // for each filter channel.
            this.mRecallPoints = new List<FilterIntegratorRecallPoint>();
        }

        /// <summary>
        /// Method to start data flow for running a test.
        /// Called by controller when StartDF() is called.
        /// </summary>
        public override void StartDF()
        {
            base.StartDF();
        }

        /// <summary>
        /// Method to stop data flow for running a test.
        /// Called by controller when StopDF() is called.
        /// </summary>
        public override void StopDF()
        {
            base.StopDF();
        }

        /// <summary>
        /// Process the time availability
        /// </summary>
        /// <param name="sender">Who sent the time?</param>
        /// <param name="e">THe time available event args</param>
        protected override void ProcessTimeAvailable(ChannelDataSource sender, ChannelDataSource.TimeAvailableEventArgs e)
        {
            base.ProcessTimeAvailable(sender, e);
        }

        /// <summary>
        /// Method to override the desired history for the given time.  We override it
        /// to instead grab the last recall point for an integration start as opposed to
        /// just using a fixed datahistory value from the controller.
        /// </summary>
        /// <param name="inChannel">Target Channel</param>
        /// <param name="inT1">Target Time</param>
        /// <param name="inZoomLevel">Zoom level for the block.</param>
        /// <returns>Fixed internal history value for the given filter</returns>
        public override SampleTime GetDesiredHistoryTimeInt(ChannelBase inChannel, SampleTime inT1, int inZoomLevel)
        {
            // Save off current channel being processed, asked for just before its data is
            // filtered, so that its recall points hold the last integration sum for this channel.
            this.mCurrentProcessingChan = inChannel;
            SampleTime realHistory = DFController.Get().FirstAvailableTime;
            foreach (FilterIntegratorRecallPoint aPoint in this.mRecallPoints)
            {

                if ((aPoint.Channel == this.mCurrentProcessingChan) &&
                    (aPoint.Time < inT1))
                {
                    realHistory = SampleTime.Max(realHistory, aPoint.Time);
                }
            }

            // The history asked for reaches back to the latest recall point for this channel that
            // is before inT1, or else to the first available time, so the sum can restart from a
            // known total.
            return inT1 - realHistory;
        }

        /// <summary>
        /// Method to indicate to the controller that the unit
        /// may have been adjusted for this block
        /// </summary>
        /// <param name="inOriginalUnit">Original Unit before block</param>
        /// <returns>Possibly adjusted unit for this block</returns>
        public override string AdjustUnit(string inOriginalUnit)
        {
            return inOriginalUnit + " * s";
        }

        /// <summary>
        /// Filter the data by calling the ProcessBuffer method
        /// </summary>
        /// <param name="rawData">raw data to filter</param>
        /// <param name="ceDest">destination cache entry</param>
        public override void FilterData(float[] rawData, SignalCache.CacheEntry ceDest)
        {
            // Processing runs under filterSync because it reads and changes the shared recall list
            // and current channel.
            lock (this.filterSync)
            {
                this.ProcessBuffer(rawData, ceDest);
            }
        }

        #endregion DF Overrides

        #region Filter Internals

        /// <summary>
        /// Process the buffer to filter via integration
        /// </summary>
        /// <param name="rawData">Data to filter</param>
        /// <param name="filteredCe">destination cache entry</param>
        protected void ProcessBuffer(float[] rawData, SignalCache.CacheEntry filteredCe)
        {
            double sampleRate = DFController.Get().SampleRate;
            float sum = 0;

            // see if we have a recall point
            foreach (FilterIntegratorRecallPoint thePoint in this.mRecallPoints)
            {
                // A recall point is used only when it ends exactly where rawData begins, that is
                // T2 minus the buffer length; otherwise the sum starts from zero.
                if ((thePoint.Channel == this.mCurrentProcessingChan) &&
                    ((long)thePoint.Time == (long)filteredCe.T2 - rawData.Length))
                {
                    sum = thePoint.CumulativeSum;
                }
            }

            // accumulate the history part of the buffer without writing output
            int processIndex = 0;
            // The leading samples past the cache entry's length are history: they feed the sum but
            // produce no output.
            for (; processIndex < rawData.Length - filteredCe.Data.Length; processIndex++)
            {
                sum += rawData[processIndex];
            }

            // calculate the integrated data for the actual requested buffer
            for (; processIndex < rawData.Length; processIndex++)
            {
                sum += rawData[processIndex];
                // Output index maps the tail of rawData onto Data; with rawData of 600 and Data of
                // 500, rawData[100] goes to Data[0].
                filteredCe.Data[processIndex - rawData.Length + filteredCe.Data.Length] =
                    (float)(sum / sampleRate);
            }

            // At most a bounded number of recall points is kept, oldest dropped first, before the
            // new one is added.
            while (this.mRecallPoints.Count > 100)
            {
                this.mRecallPoints.RemoveAt(0);
            }

            // record the recall points for history needed
            FilterIntegratorRecallPoint rp;

            rp.Channel = mCurrentProcessingChan;
            rp.CumulativeSum = sum;
            // The recall point is stamped at the entry's end, which is where a following buffer's
            // data begins.
            rp.Time = new SampleTime(filteredCe.T2);
            this.mRecallPoints.Add(rp);
        }

        #endregion Filter Internals
    }
}
