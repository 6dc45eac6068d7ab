/*
 * Turns the base station's sample blocks into cache entries for the first block of the chain. The
 * constructor adds one signal channel per station channel, in the station's order, and then one
 * video channel per camera. Each channel gets a data path holding a sensor with its gain, and a
 * data source of its own. Only after that does it subscribe to SamplesReady. Each block the
 * station raises becomes one entry per channel, all covering the same span of samples, and
 * ClearCache empties every channel's source.
 */
using System.Collections.Generic;
using DF.SignalCache;
using SensorBaseStation;

namespace DF
{
    /// <summary>
    /// The first block of the chain: one channel per base-station channel and camera, each block the
    /// station delivers stored as one cache entry per channel.
    /// </summary>
    public class DFInputBlock : IDFBlock
    {
        private BaseStation mStation;
        private ChannelList mInternalChannelList = new ChannelList();

        public DFInputBlock(BaseStation inStation)
        {
            mStation = inStation;
            foreach (BaseStation.ChannelInfo info in inStation.Channels)
            {
                ChannelBase chan = new ChannelBase(info.Name, EDFChannelDataType.SIGNAL, EChannelCreator.eccInputBlock);
                chan.Unit = info.Unit;
                chan.UnitShort = info.Unit;
                AddChannel(chan, info.Gain);
            }
            for (int i = 1; i <= inStation.CameraCount; i++)
            {
                AddChannel(new AVInputBlockChannel("Camera " + i), 1);
            }
            // Subscribed last, once every channel and its data source exist, because the handler
            // walks the whole channel list.
            inStation.SamplesReady += OnSamplesReady;
        }

        public ChannelList InternalChannelList
        {
            get { return mInternalChannelList; }
        }

        public double SampleRate
        {
            get { return mStation.SampleRate; }
        }

        public BaseStation Station
        {
            get { return mStation; }
        }

        private void AddChannel(ChannelBase inChannel, double inGain)
        {
            // Camera channels pass a gain of 1, so their sensor leaves values unscaled.
            inChannel.OwnerCDPs.Add(new ChannelDataPath(new Sensor(inGain)));
            inChannel.LocalChannelDataSource = new ChannelDataSource();
            inChannel.LocalChannelDataSource.Name = inChannel.Name + " (data source)";
            mInternalChannelList.Add(inChannel);
        }

        public void ClearCache()
        {
            foreach (ChannelBase chan in mInternalChannelList)
            {
                chan.LocalChannelDataSource.ClearCache();
            }
        }

        /// <summary>
        /// Camera frames are time spans only: their entries carry no samples.
        /// </summary>
        private void OnSamplesReady(object sender, BaseStation.SamplesEventArgs e)
        {
            SampleTime t1 = new SampleTime(e.FirstSample);
            // The span is set by the first channel's array length. For example, a block of 100
            // samples whose first sample is 400 gives [400, 500) for every channel, cameras
            // included.
            SampleTime t2 = t1 + e.Samples[0].Length;
            for (int i = 0; i < mInternalChannelList.Count; i++)
            {
                ChannelBase chan = mInternalChannelList[i];
                CacheEntry ce = new CacheEntry(chan, t1, t2, 0);
                // Signal channels were added first and in the station's order, so index i names
                // the same channel in both lists. Camera channels come after them and keep Data
                // null and NumSamples 0.
                if (i < e.Samples.Length)
                {
                    ce.Data = e.Samples[i];
                    ce.NumSamples = ce.Data.Length;
                }
                chan.LocalChannelDataSource.AddEntry(ce);
            }
        }
    }
}
