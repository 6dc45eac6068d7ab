/*
 * Provides a pass-through filter block whose FilterData copies samples from the source array into
 * the destination cache entry under a lock. The two flags are plain stored properties with
 * matching key-name constants, and preparation, start, stop and time notifications defer to the
 * base class.
 */
using System.Drawing;

using DF;
using DF.SignalCache;

using Utilities;

using Base;

namespace EW4App
{
    //***
    [CompanyInfo(Name = "Evrelix, Inc.", Url = "www.Evrelix.example")]
    public class FilterDebugDump : DFFilterBase, IEMGSnapIn
    {
        //***
        // for the IEMGSnapIn interface...
        private SnapInDescription mDescription = new SnapInDescription("FilterDebugDump",
                                                                        "Simple pass through filter that dumps channel data");

        Base.SnapInDescription IEMGSnapIn.Description
        {
            get
            {
                return this.mDescription;
            }
        }

        /// <summary>
        /// Key names equal to the two flag property names below.
        /// </summary>
        public const string ksPDisplayInUI = "DisplayInUI";
        public const string ksPPlotData = "PlotData";

        private bool mDisplayInUI;
        public bool DisplayInUI
        {
            get
            {
                return this.mDisplayInUI;
            }
            set
            {
                this.mDisplayInUI = value;
            }
        }

        private bool mPlotData;
        public bool PlotData
        {
            get
            {
                return this.mPlotData;
            }
            set
            {
                this.mPlotData = value;
            }
        }

        /// <summary>
        /// Unlike the video filter blocks, sets no required channel type; the icon is a blank 64 by
        /// 64 bitmap.
        /// </summary>
        public FilterDebugDump()
        {
            this.mDescription.Icon = new Bitmap(64, 64);
            this.BlockName = this.mDescription.DisplayName;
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
            base.ProcessTimeAvailable(sender,e);
        }

        /// <summary>
        /// Public so other code can lock the same object; FilterData holds it for a whole copy, so
        /// overlapping calls on one instance do not interleave.
        /// </summary>
        public object filterSync = new object();

        /// <summary>
        /// Copies each source sample unchanged into the destination. The destination sample count
        /// sets the length, and src must hold at least that many samples.
        /// </summary>
        public override void FilterData(float[] src, CacheEntry ceDest)
        {
            lock (filterSync)
            {
                // With NumSamples 4, src[0] to src[3] go into Data[0] to Data[3]; extra src
                // samples are ignored, and a shorter src or Data throws IndexOutOfRangeException.
                for (int i = 0; i < ceDest.NumSamples; ++i)
                {
                    ceDest.Data[i] = src[i];
                }
            }
        }

        /// <summary>
        /// One logger shared by every instance of the class.
        /// </summary>
        private static Logger logger = new Logger("FilterDebugDump");
    }
}
