/*
 * Replaces each sample of a filter block with its magnitude, so -3.5 becomes 3.5 and 2 stays 2.
 * The host calls FilterData with a raw block and a destination cache entry. FilterData takes the
 * instance lock and hands both to ProcessBuffer, which writes one output per input at the same
 * index. The lifecycle overrides here only forward to the base class.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using DF;
using SignalCache = DF.SignalCache;
using Base;
using Utilities;
using System.ServiceModel;


namespace EW4App
{
    [CompanyInfoAttribute(Name = "Evrelix, Inc.", Url = "www.Evrelix.com")]
    public class FilterAbsoluteValue : DFFilterBase, IEMGSnapIn
    {

        SnapInDescription mDescription = new SnapInDescription("FilterAbsoluteValue", "Absolute value filter", 1);


        static Logger logger = new Logger("FilterAbsoluteValue");

        /// <summary>
        /// Public lock object that serializes FilterData calls on one instance; any other code that
        /// locks it also holds up filtering.
        /// </summary>
        public object filterSync = new object();


        public FilterAbsoluteValue()
            : base()
        {
            mDescription.Icon = new Bitmap(64, 64);
            BlockName = mDescription.DisplayName;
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
        }

        public override void UnhookFromStack()
        {
            base.UnhookFromStack();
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

        public override void FilterData( float[] rawData, SignalCache.CacheEntry ceDest )
        {
            lock( filterSync )
            {
                ProcessBuffer( rawData, ceDest );
            }
        }
        protected void ProcessBuffer(float[] rawData, SignalCache.CacheEntry filteredCe)
        {
			// No history is used, so output index equals input index. ceDest.Data must therefore
			// hold at least rawData.Length values, and an empty rawData leaves the destination
			// untouched.
			for (int i = 0; i < rawData.Length; i++)
            {
                filteredCe.Data[i] = Math.Abs(rawData[i]);
            }
        }

    }

}
