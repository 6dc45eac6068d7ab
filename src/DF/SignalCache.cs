using System;

namespace DF.SignalCache
{
    /// <summary>
    /// One block of a channel's samples, [T1, T2). IoPending stays true until Data is computed.
    /// </summary>
    public class CacheEntry
    {
        public bool mLocked;
        public long mLRUNumber;

        public CacheEntry(ChannelBase inChannel, SampleTime inT1, SampleTime inT2, int inZoom)
        {
            Channel = inChannel;
            T1 = inT1;
            T2 = inT2;
            Zoom = inZoom;
        }

        public float[] Data { get; set; }

        public int NumSamples { get; set; }

        public SampleTime T1 { get; private set; }

        public SampleTime T2 { get; private set; }

        public ChannelBase Channel { get; private set; }

        public bool IoPending { get; set; }

        public int Zoom { get; private set; }
    }

    /// <summary>
    /// Numbers the uses of cache entries.
    /// </summary>
    public class CacheManager
    {
        private static CacheManager sInstance = new CacheManager();

        public long mCacheEntryIndex;

        public static CacheManager Get()
        {
            return sInstance;
        }
    }

    /// <summary>
    /// One reader of a data source: the next block in the chain, or listeners such as a plot.
    /// </summary>
    public class DataUser
    {
        public class DataReadyEventArgs : EventArgs
        {
            public ChannelBase mChannel;
            public SampleTime mT1;
            public SampleTime mT2;
            public int mZoomLevel;
        }

        public delegate void DataReadyEventHandler(ChannelDataSource sender, DataReadyEventArgs e);

        public event DataReadyEventHandler DataReady;

        private ChannelDataSource mSource;
        private DFFilterBase mBlock;

        public DataUser(ChannelDataSource inSource, DFFilterBase inBlock)
        {
            mSource = inSource;
            mBlock = inBlock;
        }

        public ChannelDataSource Source
        {
            get { return mSource; }
        }

        /// <summary>
        /// True when listeners, not a block, read through this user.
        /// </summary>
        public bool HasListeners()
        {
            return DataReady != null;
        }

        public void RaiseDataReady(ChannelBase inChannel, SampleTime inT1, SampleTime inT2, int inZoom)
        {
            DataReadyEventArgs e = new DataReadyEventArgs();
            e.mChannel = inChannel;
            e.mT1 = inT1;
            e.mT2 = inT2;
            e.mZoomLevel = inZoom;
            if (mBlock != null)
            {
                mBlock.DataReadyFromUpstream(mSource, e);
            }
            if (DataReady != null)
            {
                DataReady(mSource, e);
            }
        }

        public void RaiseDataReady(CacheEntry ce)
        {
            RaiseDataReady(ce.Channel, ce.T1, ce.T2, ce.Zoom);
        }
    }
}
