/*
 * Converts a channel into a heart rate in beats per minute. Each output sample comes from a window
 * of the raw samples before it. ProcessWindow halves the rate, removes the mean, and pairs large
 * peaks with nearby troughs. It then measures the spacing between pairs of similar height and
 * turns the median spacing into bpm, falling back to the channel's entry in lastRate. Output data
 * sources get fixed bounds from the sensor's voltage at 0 and 500 and are marked eStaticPropagate,
 * either when MakeOneCDS creates them or in FilterUpdateCDSBounds. UnhookFromStack later puts back
 * the input's settings.
 */
using Base;
using DF;
using SignalCache = DF.SignalCache;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UIHelpers;
using Utilities;

namespace EW4App
{
    [CompanyInfo(Name = "Evrelix, Inc.", Url = "www.Evrelix.com")]
    public class FilterEKG : DFFilterBase, IEMGSnapIn
    {
        static Utilities.Logger logger = new Utilities.Logger("FilterEKG");

        SnapInDescription mDescription;
        SnapInDescription IEMGSnapIn.Description
        {
            get { return mDescription; }
        }

        #region General Operational
        public FilterEKG()
        {
            mDescription = new SnapInDescription(
                    "FilterEKG",
                    "EKG filter",
                    1);

            mDescription.Icon = new System.Drawing.Bitmap(64, 64);

            BlockName = mDescription.DisplayName;
        }

        #endregion General Operational

        #region CDS management

        public override void FilterUpdateCDSBounds()
        {
            base.FilterUpdateCDSBounds();

            // propagate the min and max
            // probably should make this part of the filter base...
            SetOrPropagateMinMaxYValues();
        }

        private void SetOrPropagateMinMaxYValues()
        {
            // Only output channels not created by the filter itself are updated, and channels
            // without a local data source are skipped.
            foreach (ChannelPair cp in ChannelMapping)
            {
                var outChan = InternalChannelList[cp.mOutChanName];
                if (outChan.Creator != EChannelCreator.eccFilter)
                {
                    var cds = outChan.LocalChannelDataSource;
                    if (cds != null)
                    {
                        // UnhookFromStack only restores sources still in this mode, so the mode
                        // marks bounds that were set here.
                        cds.MinMaxCalculationType = EMinMaxCalculation.eStaticPropagate;

                        // 0mV is 0 volts
                        cds.MinY = (float)outChan.OwnerCDPs[0].Sensor.SensorToVoltage(0, outChan);

                        // 500mV is 0.500 volts
                        cds.MaxY = (float)outChan.OwnerCDPs[0].Sensor.SensorToVoltage(500, outChan);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the input's min/max mode and bounds on the output source, but only while it is
        /// still eStaticPropagate, the state this filter sets.
        /// </summary>
        public override void UnhookFromStack()
        {
            foreach (ChannelPair cp in ChannelMapping)
            {
                var inChan = this.InStream.InputBlock.InternalChannelList[cp.mInChanName];
                var inCds = inChan.ChannelDataSource;

                var outChan = InternalChannelList[cp.mOutChanName];

                // we make copies of these CDSs who get owned by the filter, so no need
                // to check IsPassthrough
                var outCds = outChan.OriginChannel.ChannelDataSource;
                if (outChan.Creator != EChannelCreator.eccFilter)
                {
                    if (outCds.MinMaxCalculationType == EMinMaxCalculation.eStaticPropagate)
                    {
                        outCds.MinMaxCalculationType = inCds.MinMaxCalculationType;
                        outCds.MinY = inCds.MinY;
                        outCds.MaxY = inCds.MaxY;
                    }
                }
            }

            base.UnhookFromStack();
        }

        public override void MakeOneCDS(ChannelBase inChannel)
        {
            // We only want to create a CDS when we need to create one
            // Plus, it picks up new CDPs if we wait until the config pages are disposed

            // Check to see if this being created because we changed chan count
            if (inChannel.OwnerBlockNeedsDriver && inChannel.Configured)
            {
                // Made only for configured channels that need a driver. The new source is kept in
                // InternalCDSList and becomes the channel's local source, with the same 0 and 500
                // sensor bounds that SetOrPropagateMinMaxYValues applies.
                var newCds = new FilterCDS(this);
                newCds.Name = inChannel.Name + " (data source)";

                // 0mV is 0 volts
                newCds.MinY = (float)inChannel.OwnerCDPs[0].Sensor.SensorToVoltage(0, inChannel);

                // 500mV is 0.500 volts
                newCds.MaxY = (float)inChannel.OwnerCDPs[0].Sensor.SensorToVoltage(500, inChannel);

                newCds.MinMaxCalculationType = EMinMaxCalculation.eStaticPropagate;

                InternalCDSList.Add(newCds);
                inChannel.LocalChannelDataSource = newCds;
                inChannel.SourceChannel = null;    // no passthrough
            }
        }

        /// <summary>
        /// The last computed bpm of each channel. It starts at 0 and persists across buffers, and
        /// is returned whenever a window of that channel yields too few RR intervals.
        /// </summary>
        private Dictionary<ChannelBase, float> lastRate = new Dictionary<ChannelBase, float>();

        #endregion CDS management

        #region Event Handlers

        /// <summary>
        /// The output is a rate, whatever the input unit was.
        /// </summary>
        public override string AdjustUnit(string inOriginalUnit)
        {
            return "beats/min";
        }
        public override string AdjustUnitShort(string inOriginalUnitShort)
        {
            return "bpm";
        }

        public override void StartDF()
        {
            base.StartDF();
        }

        public override void StopDF()
        {
            base.StopDF();
        }

        protected override void ProcessTimeAvailable(ChannelDataSource sender,
            ChannelDataSource.TimeAvailableEventArgs e)
        {
            base.ProcessTimeAvailable(sender, e);
        }

        public override SampleTime GetDesiredHistoryTimeInt(ChannelBase inChannel, SampleTime inT1, int inZoomLevel)
        {
            // Requests SampleRate * 4 samples of history (4000 at 1000 samples per second), fewer
            // near the recording's start; this history becomes the window size in ProcessBuffer.
            return SampleTime.Min(new SampleTime(DFController.Get().SampleRate * 4), inT1);
        }

        #endregion Event Handlers

        #region Filtering

        /// <summary>
        /// Serializes FilterData on this instance, since ProcessWindow writes the shared lastRate
        /// dictionary.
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
            // Window size is the history ahead of the output span: with 4000 history samples and
            // 100 outputs, rawData holds 4100 samples and each window holds 4000.
            int windowSize = rawData.Length - filteredCe.Data.Length;

            // Window i is rawData[i .. i+windowSize-1], so windows slide by one sample and each
            // ends just before its own output sample.
            for (int i = 0; i < filteredCe.Data.Length; i++)
            {
                float[] window = new float[windowSize];
                Array.Copy(rawData, i, window, 0, windowSize);

                // Windows of 200 samples or fewer, as near the recording's start, output 0 instead
                // of a rate.
                if (windowSize > 200)
                {
                    filteredCe.Data[i] = ProcessWindow(window, filteredCe.Channel);
                }
                else
                {
                    filteredCe.Data[i] = 0;
                }
            }
        }

        private float ProcessWindow(float[] dataIn, ChannelBase inChannel)
        {
            // Keeps every second sample, so data is half as long and Fs is half the sample rate:
            // 4000 raw samples at 1000 per second become 2000 at Fs 500. The mean is taken over
            // these kept samples.
            float[] data = new float[dataIn.Length / 2];
            float mean = 0;
            for (int i = 0; i < data.Length; i++)
                mean += dataIn[2 * i];
            mean /= data.Length;

            float Fs = (float)(DFController.Get().SampleRate / 2);
            // remove offset
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (dataIn[2 * i] - mean);
            }
            // Tapers the last 0.1 s linearly toward zero: at Fs 500 the last 50 samples are scaled
            // by (2000 - i)/50, from 1 at i = 1950 down to 0.02 at i = 1999.
            for (int i = data.Length - (int)(Fs * 0.1); i < data.Length; i++)
                data[i] *= (data.Length - i) / (float)(Fs * 0.1);

            float min = float.MaxValue, max = float.MinValue;

            var minima = new List<KeyValuePair<int, float>>();
            var maxima = new List<KeyValuePair<int, float>>();
            var anchorMinima = new List<KeyValuePair<int, float>>();
            var anchorMaxima = new List<KeyValuePair<int, float>>();
            var anchors = new List<KeyValuePair<int, float>>();

            // Scans interior samples only. It records the overall min and max, every strict local
            // maximum above zero and every strict local minimum below zero.
            for (int i = 1; i < data.Length - 1; i++)
            {
                float curr = data[i];
                float left = data[i - 1];
                float right = data[i + 1];
                if (curr < min)
                    min = curr;
                if (curr > max)
                    max = curr;
                if (curr > left && curr > right && curr > 0)
                    maxima.Add(new KeyValuePair<int, float>(i, curr));
                if (curr < left && curr < right && curr < 0)
                    minima.Add(new KeyValuePair<int, float>(i, curr));
            }

            // Maxima sort highest first and minima lowest first, so the leading entries are the
            // strongest peaks and troughs.
            maxima.Sort((a, b) => { return a.Value != b.Value ? a.Value > b.Value ? -1 : 1 : 0; });
            minima.Sort((a, b) => { return a.Value != b.Value ? a.Value > b.Value ? 1 : -1 : 0; });            
            // Keeps up to ceil(3 × window length in seconds) of each, e.g. ceil(3 × 2000 / 500) =
            // 12, or fewer when either list is shorter.
            var num = Math.Ceiling(3 * data.Length / Fs);
            for (int i = 0; i < num && i < maxima.Count && i < minima.Count; i++)
            {
                anchorMaxima.Add(maxima[i]);
                anchorMinima.Add(minima[i]);
            }
            foreach (var kvp in anchorMaxima)
            {
                // Pairs each peak with the first, and so deepest, trough within 0.08 s (40 samples
                // at Fs 500). The anchor sits midway between them and carries the peak-to-trough
                // height. A peak with no trough that close is dropped.
                var idxMin = anchorMinima.FindIndex(x => Math.Abs(x.Key - kvp.Key) < 0.08 * Fs);
                if (idxMin != -1)
                {
                    anchors.Add(new KeyValuePair<int, float>((kvp.Key + anchorMinima[idxMin].Key) / 2, kvp.Value - anchorMinima[idxMin].Value));
                }
            }
            // Anchors are put back into time order so that neighbours give beat-to-beat spacing.
            anchors.Sort((a, b) => { return a.Key != b.Key ? a.Key > b.Key ? 1 : -1 : 0; });

            var rrIntervals = new List<int>();
            for (int i = 0; i < anchors.Count - 1; i++)
            {
                // An anchor counts only if its height is within about 20% of the window's range
                // max - min; with a range of 1.0, heights near 0.8 to 1.2 qualify.
                if (Math.Abs((anchors[i].Value - (max - min)) / (max - min)) > 0.2)
                    continue;
                // From each qualifying anchor the search skips smaller anchors to the next
                // qualifying one, and their index distance is one RR interval. The last qualifying
                // anchor has no partner and adds nothing.
                int j = i + 1;
                for (; j < anchors.Count; j++)
                {
                    if (Math.Abs((anchors[j].Value - (max - min)) / (max - min)) < 0.2)
                        break;
                }
                if(j != anchors.Count)
                {
                    rrIntervals.Add(Math.Abs(anchors[i].Key - anchors[j].Key));
                }
            }
            // At least three intervals are needed. Otherwise the channel's previous lastRate is kept.
            if (rrIntervals.Count > 2)
            {
                // The median interval, the upper middle one for an even count, becomes bpm: at Fs
                // 500 an interval of 250 samples gives 60 × 500 / 250 = 120.
                rrIntervals.Sort((a, b) => { return a != b ? a > b ? 1 : -1 : 0; });
                var bpm = (float)(60 * Fs / rrIntervals[rrIntervals.Count / 2]);
                lastRate[inChannel] = bpm;
            }
            float rate;
            // A channel with no stored rate yields 0 here; the result is rounded to whole bpm.
            lastRate.TryGetValue(inChannel, out rate);
            return (float)Math.Round(rate);
        }

        #endregion Filtering
    }
}
