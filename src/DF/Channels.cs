using System;
using System.Collections.Generic;
using DF.SignalCache;

namespace DF
{
    public enum EDFChannelDataType
    {
        SIGNAL,
        VIDEO
    }

    /// <summary>
    /// Who made a channel: the input block, a filter, or a filter passing its input through.
    /// </summary>
    public enum EChannelCreator
    {
        eccInputBlock,
        eccFilter,
        eCCInputFilterThroughAlways
    }

    /// <summary>
    /// How a data source's Y range is found: from the data, or fixed by MinY and MaxY.
    /// </summary>
    public enum EMinMaxCalculation
    {
        eDynamic,
        eStaticPropagate
    }

    /// <summary>
    /// A sensor of the base station; converts a value in the sensor's units to the channel's volts.
    /// </summary>
    public class Sensor
    {
        private double mGain;

        public Sensor(double inGain)
        {
            mGain = inGain;
        }

        public double SensorToVoltage(double inValue, ChannelBase inChannel)
        {
            return inValue * mGain;
        }
    }

    /// <summary>
    /// The path from a sensor to a channel.
    /// </summary>
    public class ChannelDataPath
    {
        public ChannelDataPath(Sensor inSensor)
        {
            Sensor = inSensor;
        }

        public Sensor Sensor { get; private set; }
    }

    public class ChannelBase
    {
        private ChannelDataSource mLocalChannelDataSource;
        private List<ChannelDataPath> mOwnerCDPs = new List<ChannelDataPath>();

        public ChannelBase(string inName, EDFChannelDataType inType, EChannelCreator inCreator)
        {
            Name = inName;
            DataType = inType;
            Creator = inCreator;
            OriginChannel = this;
        }

        public string Name { get; private set; }

        public string Unit { get; set; }

        public string UnitShort { get; set; }

        public EDFChannelDataType DataType { get; private set; }

        public EChannelCreator Creator { get; private set; }

        /// <summary>
        /// The input block's channel this one comes from.
        /// </summary>
        public ChannelBase OriginChannel { get; internal set; }

        /// <summary>
        /// The upstream channel whose data source a pass-through channel shares.
        /// </summary>
        public ChannelBase SourceChannel { get; set; }

        public bool OwnerBlockNeedsDriver { get; internal set; }

        public bool Configured
        {
            get { return mOwnerCDPs.Count > 0; }
        }

        public List<ChannelDataPath> OwnerCDPs
        {
            get { return mOwnerCDPs; }
        }

        public ChannelDataSource LocalChannelDataSource
        {
            get { return mLocalChannelDataSource; }
            set
            {
                mLocalChannelDataSource = value;
                if (value != null)
                {
                    value.Channel = this;
                }
            }
        }

        /// <summary>
        /// The channel's own data source, else the one of the channel it passes through.
        /// </summary>
        public ChannelDataSource ChannelDataSource
        {
            get
            {
                if (mLocalChannelDataSource != null || SourceChannel == null)
                {
                    return mLocalChannelDataSource;
                }
                return SourceChannel.ChannelDataSource;
            }
        }
    }

    /// <summary>
    /// A camera of the base station.
    /// </summary>
    public class AVInputBlockChannel : ChannelBase
    {
        public AVInputBlockChannel(string inName)
            : base(inName, EDFChannelDataType.VIDEO, EChannelCreator.eccInputBlock)
        {
        }
    }

    public class ChannelList : List<ChannelBase>
    {
        public ChannelBase this[string inName]
        {
            get { return Find(c => c.Name == inName); }
        }
    }

    /// <summary>
    /// An input channel of a filter and the output channel made from it.
    /// </summary>
    public class ChannelPair
    {
        public string mInChanName;
        public string mOutChanName;

        public ChannelPair(ChannelBase inChannel, string inOutChanName)
        {
            InChannel = inChannel;
            mInChanName = inChannel.Name;
            mOutChanName = inOutChanName;
        }

        public ChannelBase InChannel { get; private set; }
    }

    public class ChannelPairList : List<ChannelPair>
    {
        public ChannelPair FindGivenLeft(ChannelBase inChannel)
        {
            return Find(p => p.InChannel == inChannel);
        }

        public ChannelPair FindGivenCDS(ChannelDataSource inCDS)
        {
            return Find(p => p.InChannel.ChannelDataSource == inCDS);
        }
    }

    /// <summary>
    /// A channel's samples in the signal cache, all entries on the grid of the input block.
    /// </summary>
    public class ChannelDataSource
    {
        public class TimeAvailableEventArgs : EventArgs
        {
            public ChannelBase mChannel;
            public SampleTime mT1;
            public SampleTime mT2;
        }

        public delegate void TimeAvailableEventHandler(ChannelDataSource sender, TimeAvailableEventArgs e);

        public event TimeAvailableEventHandler TimeAvailable;

        private List<CacheEntry> mEntries = new List<CacheEntry>();
        private List<DataUser> mDataUsers = new List<DataUser>();

        public string Name { get; set; }

        public ChannelBase Channel { get; internal set; }

        public EMinMaxCalculation MinMaxCalculationType { get; set; }

        public float MinY { get; set; }

        public float MaxY { get; set; }

        public List<DataUser> DataUsers
        {
            get { return mDataUsers; }
        }

        public CacheEntry FindCacheEntryAtTime(long t)
        {
            for (int i = mEntries.Count - 1; i >= 0; i--)
            {
                CacheEntry ce = mEntries[i];
                if ((long)ce.T1 <= t && t < (long)ce.T2)
                {
                    return ce;
                }
            }
            return null;
        }

        /// <summary>
        /// Only zoom level 0 is produced.
        /// </summary>
        public CacheEntry FindCacheEntryAtTime(SampleTime t, int inZoom)
        {
            return (inZoom == 0) ? FindCacheEntryAtTime((long)t) : null;
        }

        /// <summary>
        /// Gives the entry holding t1; true while that entry ends before t2, so call again from its end.
        /// </summary>
        public bool GetData(SampleTime t1, SampleTime t2, int inZoom, ref CacheEntry ce)
        {
            ce = FindCacheEntryAtTime(t1, inZoom);
            return ce != null && ce.T2 < t2;
        }

        /// <summary>
        /// Listens for the data of this source; the plot reads through it.
        /// </summary>
        public DataUser AddListener(DataUser.DataReadyEventHandler inHandler)
        {
            DataUser du = new DataUser(this, null);
            du.DataReady += inHandler;
            mDataUsers.Add(du);
            return du;
        }

        public virtual void ClearCache()
        {
            mEntries.Clear();
        }

        /// <summary>
        /// Stores a new block and tells the readers: first TimeAvailable, then DataReady when it is filled.
        /// </summary>
        internal void AddEntry(CacheEntry ce)
        {
            mEntries.Add(ce);
            if (TimeAvailable != null)
            {
                TimeAvailableEventArgs e = new TimeAvailableEventArgs();
                e.mChannel = Channel;
                e.mT1 = ce.T1;
                e.mT2 = ce.T2;
                TimeAvailable(this, e);
            }
            if (!ce.IoPending)
            {
                RaiseDataReady(ce);
            }
        }

        internal void RaiseDataReady(CacheEntry ce)
        {
            foreach (DataUser du in mDataUsers.ToArray())
            {
                du.RaiseDataReady(ce);
            }
        }
    }

    /// <summary>
    /// The data source of a filter's output channel; it also holds the events found on it.
    /// </summary>
    public class FilterCDS : ChannelDataSource
    {
        private DFFilterBase mOwner;
        private List<EventOccurrence> mEvents = new List<EventOccurrence>();

        public FilterCDS(DFFilterBase inOwner)
        {
            mOwner = inOwner;
        }

        public List<EventOccurrence> Events
        {
            get { return mEvents; }
        }

        public void AddEventRaw(EventOccurrence inEvent)
        {
            mEvents.Add(inEvent);
        }

        /// <summary>
        /// Keeps the events in time order and skips one that is already there.
        /// </summary>
        public void AddEvent(EventOccurrence inEvent)
        {
            int i = mEvents.Count;
            while (i > 0 && mEvents[i - 1].Time > inEvent.Time)
            {
                i--;
            }
            if (mEvents.Exists(eo => eo.Definition == inEvent.Definition && (long)eo.Time == (long)inEvent.Time))
            {
                return;
            }
            mEvents.Insert(i, inEvent);
        }

        public override void ClearCache()
        {
            base.ClearCache();
            mEvents.Clear();
        }
    }
}
