using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Base;
using DF.SignalCache;
using Utilities;

namespace DF
{
    /// <summary>
    /// A block of the chain that holds channels: the input block or a filter.
    /// </summary>
    public interface IDFBlock
    {
        ChannelList InternalChannelList { get; }
    }

    /// <summary>
    /// The link from a filter to the block before it.
    /// </summary>
    public class DFStream
    {
        public IDFBlock InputBlock { get; internal set; }
    }

    /// <summary>
    /// A stack of filters, in chain order.
    /// </summary>
    public class DFFilterStackBlock
    {
        private List<DFFilterBase> mFilters = new List<DFFilterBase>();

        public List<DFFilterBase> Filters
        {
            get { return mFilters; }
        }
    }

    /// <summary>
    /// A filter snap-in: one output channel per input channel. Channels of ReqChannelType are
    /// processed through FilterData into the filter's own data sources; the others pass through.
    /// </summary>
    public class DFFilterBase : UserControl, IDFBlock
    {
        private DFStream mInStream = new DFStream();
        private ChannelList mInternalChannelList = new ChannelList();
        private ChannelPairList mChannelMapping = new ChannelPairList();
        private List<ChannelDataSource> mInternalCDSList = new List<ChannelDataSource>();
        private List<DataUser> mInputs = new List<DataUser>();

        public DFFilterBase()
        {
            ReqChannelType = EDFChannelDataType.SIGNAL;
        }

        public string BlockName { get; set; }

        public EDFChannelDataType ReqChannelType { get; set; }

        public DFFilterStackBlock OwnerStack { get; internal set; }

        public DFStream InStream
        {
            get { return mInStream; }
        }

        public ChannelList InternalChannelList
        {
            get { return mInternalChannelList; }
        }

        public ChannelPairList ChannelMapping
        {
            get { return mChannelMapping; }
        }

        public List<ChannelDataSource> InternalCDSList
        {
            get { return mInternalCDSList; }
        }

        public CacheManager CacheManager
        {
            get { return SignalCache.CacheManager.Get(); }
        }

        public IEnumerable<ChannelBase> InternalChannels(EDFChannelDataType inType)
        {
            return mInternalChannelList.FindAll(c => c.DataType == inType);
        }

        #region Hooking into the chain

        /// <summary>
        /// Makes the output channel for an upstream channel, with its pair.
        /// </summary>
        public virtual void ConnectInputChannel(ChannelBase inFromChan, ChannelDataPath inCDP)
        {
            AddOutputChannel(inFromChan);
        }

        private void AddOutputChannel(ChannelBase inFromChan)
        {
            bool driven = inFromChan.DataType == ReqChannelType && ReqChannelType != EDFChannelDataType.VIDEO;
            ChannelBase outChan = new ChannelBase(inFromChan.Name, inFromChan.DataType,
                driven ? inFromChan.Creator : EChannelCreator.eCCInputFilterThroughAlways);
            outChan.OriginChannel = inFromChan.OriginChannel;
            outChan.SourceChannel = inFromChan;
            outChan.OwnerBlockNeedsDriver = driven;
            outChan.OwnerCDPs.AddRange(inFromChan.OwnerCDPs);
            outChan.Unit = driven ? AdjustUnit(inFromChan.Unit) : inFromChan.Unit;
            outChan.UnitShort = driven ? AdjustUnitShort(inFromChan.UnitShort) : inFromChan.UnitShort;
            mInternalChannelList.Add(outChan);
            mChannelMapping.Add(new ChannelPair(inFromChan, outChan.Name));
        }

        /// <summary>
        /// Gives a processed channel its own data source; the channel then no longer passes through.
        /// </summary>
        public virtual void MakeOneCDS(ChannelBase inChannel)
        {
            if (inChannel.OwnerBlockNeedsDriver && inChannel.Configured)
            {
                FilterCDS cds = new FilterCDS(this);
                cds.Name = inChannel.Name + " (data source)";
                mInternalCDSList.Add(cds);
                inChannel.LocalChannelDataSource = cds;
                inChannel.SourceChannel = null;
            }
        }

        /// <summary>
        /// Copies each upstream data source's range onto the output data source.
        /// </summary>
        public virtual void FilterUpdateCDSBounds()
        {
            foreach (ChannelPair cp in mChannelMapping)
            {
                ChannelDataSource outCds = mInternalChannelList[cp.mOutChanName].LocalChannelDataSource;
                ChannelDataSource inCds = cp.InChannel.ChannelDataSource;
                if (outCds != null && inCds != null)
                {
                    outCds.MinMaxCalculationType = inCds.MinMaxCalculationType;
                    outCds.MinY = inCds.MinY;
                    outCds.MaxY = inCds.MaxY;
                }
            }
        }

        /// <summary>
        /// Called by the controller when the filter leaves its stack.
        /// </summary>
        public virtual void UnhookFromStack()
        {
            Disconnect();
        }

        /// <summary>
        /// Joins the filter to the block before it, as the controller does for each filter of the chain.
        /// Only the channels of ReqChannelType go through ConnectInputChannel; the others pass through.
        /// </summary>
        internal void HookTo(IDFBlock inUpstream)
        {
            mInStream.InputBlock = inUpstream;
            foreach (ChannelBase inChan in inUpstream.InternalChannelList)
            {
                if (inChan.DataType != ReqChannelType)
                {
                    AddOutputChannel(inChan);
                }
                else
                {
                    ConnectInputChannel(inChan, inChan.OwnerCDPs[0]);
                }
                MakeOneCDS(mInternalChannelList[inChan.Name]);
                if (inChan.DataType == ReqChannelType)
                {
                    ChannelDataSource cds = inChan.ChannelDataSource;
                    DataUser du = new DataUser(cds, this);
                    cds.TimeAvailable += OnTimeAvailable;
                    cds.DataUsers.Add(du);
                    mInputs.Add(du);
                }
            }
            FilterUpdateCDSBounds();
        }

        internal void Disconnect()
        {
            foreach (DataUser du in mInputs)
            {
                du.Source.TimeAvailable -= OnTimeAvailable;
                du.Source.DataUsers.Remove(du);
            }
            mInputs.Clear();
            mInternalChannelList.Clear();
            mChannelMapping.Clear();
            mInternalCDSList.Clear();
            mInStream.InputBlock = null;
        }

        #endregion

        #region Run control

        /// <summary>
        /// Empties the filter's data sources before a run.
        /// </summary>
        public virtual void PrepForRun()
        {
            foreach (ChannelDataSource cds in mInternalCDSList)
            {
                cds.ClearCache();
            }
        }

        public virtual void StartDF()
        {
        }

        public virtual void StopDF()
        {
        }

        #endregion

        #region Data flow

        public virtual string AdjustUnit(string inOriginalUnit)
        {
            return inOriginalUnit;
        }

        public virtual string AdjustUnitShort(string inOriginalUnitShort)
        {
            return inOriginalUnitShort;
        }

        /// <summary>
        /// Samples needed before inT1 to compute the block at inT1.
        /// </summary>
        public virtual SampleTime GetDesiredHistoryTimeInt(ChannelBase inChannel, SampleTime inT1, int inZoomLevel)
        {
            return new SampleTime(0);
        }

        private void OnTimeAvailable(ChannelDataSource sender, ChannelDataSource.TimeAvailableEventArgs e)
        {
            ProcessTimeAvailable(sender, e);
        }

        /// <summary>
        /// Adds the pending output entry for the new span, which tells the blocks downstream.
        /// </summary>
        protected virtual void ProcessTimeAvailable(ChannelDataSource sender, ChannelDataSource.TimeAvailableEventArgs e)
        {
            ChannelPair cp = mChannelMapping.FindGivenCDS(sender);
            ChannelBase outChan = (cp == null) ? null : mInternalChannelList[cp.mOutChanName];
            if (outChan != null && outChan.LocalChannelDataSource != null)
            {
                CacheEntry ce = new CacheEntry(outChan, e.mT1, e.mT2, 0);
                ce.IoPending = true;
                outChan.LocalChannelDataSource.AddEntry(ce);
            }
        }

        internal void DataReadyFromUpstream(ChannelDataSource sender, DataUser.DataReadyEventArgs e)
        {
            ProcessDataReady(sender, e);
        }

        /// <summary>
        /// Filters the upstream span, with the history the filter asks for, into the pending output entry.
        /// </summary>
        protected virtual void ProcessDataReady(ChannelDataSource sender, DataUser.DataReadyEventArgs e)
        {
            ChannelPair cp = mChannelMapping.FindGivenCDS(sender) ?? mChannelMapping.FindGivenLeft(e.mChannel);
            ChannelDataSource outCds = (cp == null) ? null : mInternalChannelList[cp.mOutChanName].LocalChannelDataSource;
            CacheEntry ce = (outCds == null) ? null : outCds.FindCacheEntryAtTime(e.mT1, e.mZoomLevel);
            if (ce == null)
            {
                return;
            }
            ce.mLRUNumber = CacheManager.mCacheEntryIndex++;
            if (ce.IoPending)
            {
                float[] rawData = GetRawData(sender, cp.InChannel, ce);
                if (rawData == null)
                {
                    return;
                }
                FilterData(rawData, ce);
                ce.IoPending = false;
            }
            outCds.RaiseDataReady(ce);
        }

        /// <summary>
        /// The upstream samples of [ce.T1 - history, ce.T2), history clamped at the first available
        /// time; null while the upstream data is not all there.
        /// </summary>
        internal float[] GetRawData(ChannelDataSource inSource, ChannelBase inChannel, CacheEntry ce)
        {
            if (ce.Data == null)
            {
                ce.NumSamples = (int)(ce.T2 - ce.T1);
                ce.Data = new float[ce.NumSamples];
            }
            SampleTime t1 = SampleTime.Max(ce.T1 - GetDesiredHistoryTimeInt(inChannel, ce.T1, ce.Zoom), DFController.Get().FirstAvailableTime);
            float[] rawData = new float[(long)(ce.T2 - t1)];
            int sizeCopied = 0;
            CacheEntry sourceCe = null;
            bool moreData;
            do
            {
                moreData = inSource.GetData(t1, ce.T2, ce.Zoom, ref sourceCe);
                if (sourceCe == null || sourceCe.Data == null || sourceCe.IoPending)
                {
                    return null;
                }
                int count = (int)(SampleTime.Min(sourceCe.T2, ce.T2) - t1);
                Array.Copy(sourceCe.Data, (long)(t1 - sourceCe.T1), rawData, sizeCopied, count);
                sizeCopied += count;
                t1 = sourceCe.T2;
            }
            while (moreData);
            return rawData;
        }

        /// <summary>
        /// Computes ceDest.Data from rawData, whose first samples are the history asked for. The base
        /// passes the samples through.
        /// </summary>
        public virtual void FilterData(float[] rawData, CacheEntry ceDest)
        {
            Array.Copy(rawData, rawData.Length - ceDest.Data.Length, ceDest.Data, 0, ceDest.Data.Length);
        }

        #endregion

        #region Parameters

        public virtual ObjectList GetParameters()
        {
            return new ObjectList();
        }

        public virtual void SetParameters(object inTopObj)
        {
        }

        /// <summary>
        /// Shows the block's parameter panel in the host; a block without parameters shows none.
        /// </summary>
        public virtual void DisplayParametersUI(IParameterizedBlockUIHost inHost)
        {
            inHost.HostPanel.Controls.Clear();
        }

        public virtual void UpdateUIFromParameters()
        {
        }

        #endregion
    }

    /// <summary>
    /// A filter that computes all its processed channels together, once each has the span.
    /// </summary>
    public class DFFilterMultiChanBase : DFFilterBase
    {
        public DFFilterMultiChanBase()
        {
        }

        protected override void ProcessDataReady(ChannelDataSource sender, DataUser.DataReadyEventArgs e)
        {
            List<float[]> rawData = new List<float[]>();
            List<CacheEntry> ceDests = new List<CacheEntry>();
            foreach (ChannelPair cp in ChannelMapping)
            {
                ChannelDataSource outCds = InternalChannelList[cp.mOutChanName].LocalChannelDataSource;
                if (outCds == null)
                {
                    continue;
                }
                CacheEntry ce = outCds.FindCacheEntryAtTime(e.mT1, e.mZoomLevel);
                float[] raw = (ce == null || !ce.IoPending) ? null : GetRawData(cp.InChannel.ChannelDataSource, cp.InChannel, ce);
                if (raw == null)
                {
                    return;
                }
                rawData.Add(raw);
                ceDests.Add(ce);
            }
            if (ceDests.Count == 0)
            {
                return;
            }
            FilterDataMultiChan(rawData.ToArray(), ceDests);
            foreach (CacheEntry ce in ceDests)
            {
                ce.IoPending = false;
                ce.Channel.LocalChannelDataSource.RaiseDataReady(ce);
            }
        }

        protected virtual void FilterDataMultiChan(float[][] rawData, List<CacheEntry> ceDests)
        {
        }
    }
}
