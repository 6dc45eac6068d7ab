/*
 * Outputs a sliding-window RMS of each channel minus the absolute mean of the history ahead of the
 * buffer, with an optional per-sample slew-rate limit. The window width comes from the parameter
 * UI or SetParameters. It sets both the ring buffer size and the history that
 * GetDesiredHistoryTimeInt requests. StartDF sets mMaxSlew from the sample rate, so it runs before
 * limited filtering. FilterData holds filterSync for each buffer, which is the same lock the
 * WindowWidth setter takes.
 */
using System;
using System.Linq;
using DF;
using SignalCache = DF.SignalCache;
using Utilities;
using Base;
using System.Windows.Forms;
using UIHelpers;
using System.ServiceModel;

namespace EW4App
{
    [CompanyInfo(Name = "Evrelix, Inc.", Url = "www.Evrelix.com")]
    public class FilterSlidingACRMS : DFFilterBase, IEMGSnapIn
    {
        static Utilities.Logger logger = new Utilities.Logger("FilterSlidingACRMS");

        SnapInDescription mDescription;
        SnapInDescription IEMGSnapIn.Description
        {
            get { return mDescription; }
        }

        #region Parameters
        /// <summary>
        /// Number of samples in the sliding window; also the number of history samples each buffer
        /// requests.
        /// </summary>
        int mWindowWidth = 100; 
        public int WindowLength 
        { 
            get { return mWindowLength; } 
            set { mWindowLength = value; } 
        }
        public int WindowWidth
        {
            get { return mWindowWidth; }
            // Clamped to at least 1, so ProcessBuffer's "i % mWindowWidth" and its division by
            // mWindowWidth never see zero; taken under the filter lock, so a buffer being filtered
            // keeps one width.
            set { lock (filterSync) { mWindowWidth = Math.Max(1, value); } }
        }

        /// <summary>
        /// When set, each output may move by at most mMaxSlew from the output before it.
        /// </summary>
        bool mSlewRateLimit;
        public bool SlewRateLimit
        {
            get { return mSlewRateLimit; }
            set { mSlewRateLimit = value; }
        }
        #endregion Parameters

        #region General Operational
        public FilterSlidingACRMS()
        {
            mDescription = new SnapInDescription(
                    "FilterSlidingRMS",
                    "Sliding RMS filter",
                    1);

            mDescription.Icon = new System.Drawing.Bitmap(64, 64);

            BlockName = mDescription.DisplayName;
        }

        /// <summary>
        /// Parameters are stored in the order width, slew flag, length, and SetParameters reads the
        /// same positions, so both methods must change together.
        /// </summary>
        public override ObjectList GetParameters()
        {
            ObjectList objectList = new ObjectList();
            objectList.Add(WindowWidth);
            objectList.Add(SlewRateLimit);
            objectList.Add(WindowLength);
            return objectList;
        }

        public override void SetParameters(object inTopObj)
        {
            base.SetParameters(inTopObj);

            var parameters = inTopObj as ObjectList;
            // Goes through the WindowWidth setter, so a stored width below 1 becomes 1.
            WindowWidth = (int)parameters[0];
            SlewRateLimit = (bool)parameters[1];
            WindowLength = (int)parameters[2];
        }

        // Reference to our parameter UI
        TextBox windowSizeTextBox;
        TextBox textBox1;
        GroupBox uiTopControl;
        IParameterizedBlockUIHost mInHost;
        
        /// <summary>
        /// The UI is built on first display only, then placed into whichever host panel is passed,
        /// replacing that panel's controls.
        /// </summary>
        public override void DisplayParametersUI(IParameterizedBlockUIHost inHost)
        {
            mInHost = inHost;
            if (uiTopControl == null)
                InitializeComponent();
            mInHost.HostPanel.Controls.Clear();
            mInHost.HostPanel.Controls.Add(uiTopControl);
            uiTopControl.Dock = DockStyle.Fill;

            windowSizeTextBox.Text = WindowWidth.ToString();
            // Removing the handler before adding it keeps exactly one Validated handler however
            // many times the panel is shown.
            windowSizeTextBox.Validated -= new EventHandler(windowSizeTextBox_Validated);
            windowSizeTextBox.Validated += new EventHandler(windowSizeTextBox_Validated);
        }

        private void windowSizeTextBox_Validated(object sender, EventArgs e)
        {
            try
            {
                // Unparsable text and values below 10 both reach the catch, which shows an error
                // and leaves WindowWidth unchanged without calling SetDirty.
                int value = int.Parse(windowSizeTextBox.Text);
                if (value < 10)
                {
                    throw new System.Exception("Window length must be greater than 10");
                }
                WindowWidth = value;
                mInHost.SetDirty();
            }
            catch (Exception excep)
            {
                Sysout.Get().DisplayUserMessage(
                    EMessageSeverity.kError,
                    EDUMOptions.edumCOk,
                    "Error: " + excep.Message + "\n\n" +
                    "You must correct this error before moving on",
                    "Data error in RMS parameters");
            }
        }

        #endregion General Operational

        #region Event Handlers

        public override void PrepForRun()
        {
            base.PrepForRun();
        }

        float mMaxSlew;
        public override void StartDF()
        {
            // The slew limit per sample is one over the sample rate: at 1000 samples per second an
            // output can move at most 0.001, so a jump from 0 to 0.5 takes 500 samples.
            mMaxSlew = (float)(1 / DFController.Get().SampleRate);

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
            // Requests mWindowWidth samples of history, fewer near the start of the recording.
            return SampleTime.Min(new SampleTime(mWindowWidth), inT1);
        }

        #endregion Event Handlers

        #region Filtering

        int mWindowLength;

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
            #region implementation
            // Ring buffer of the most recent raw samples, indexed by i % mWindowWidth.
            float[] vals = new float[mWindowWidth];
            int cnt = 0;
            float sumSS = 0;
            float sumS = 0;

            float lastValue = 0;

            if (SlewRateLimit)
            {
                // With limiting on, the output at T1 - 1 is read from the output source's cache,
                // so the limit carries across buffer boundaries. If no entry is found, the limit
                // starts from 0.
                var lastCe = filteredCe.Channel.ChannelDataSource.FindCacheEntryAtTime((long)(filteredCe.T1 - SampleTime.One));
                if (lastCe != null && lastCe.Data != null)
                {
                        // T1 - 1 - lastCe.T1 is the offset of that sample within the found entry.
                        lastValue = lastCe.Data[(long)filteredCe.T1 - 1 - (long)lastCe.T1];
                }
            }

            int i = 0;
            // This loop consumes the history ahead of the output span, filling the ring buffer and
            // both sums. Afterwards sumS becomes the mean of those history samples and stays fixed
            // for the rest of the buffer.
            while (i < rawData.Length - filteredCe.Data.Length)
            {
                int whichSlot = i % mWindowWidth;
                vals[whichSlot] = rawData[i];
                sumSS += (vals[whichSlot] * vals[whichSlot]);
                sumS += vals[whichSlot];
                cnt++;
                i++;
            }
            if (cnt > 0)
                sumS /= cnt; 
            // Each output at raw index i uses the window before sample i is added. With width 4
            // and history 4, output 0 uses raw samples 0 to 3, and then sample 4 replaces slot 0.
            while (i < rawData.Length)
            {
                // Outputs stay 0 until a full window has been seen (raw index below mWindowWidth).
                // Otherwise the output is the window's RMS minus |mean|.
                if (i >= mWindowWidth)
                {
                    AssignWithSlewRateLimit(SlewRateLimit,
                                            mMaxSlew,
                                            filteredCe.Data,
                                            i - (rawData.Length - filteredCe.Data.Length),
                                            (float)System.Math.Sqrt(sumSS / mWindowWidth) -
                                                System.Math.Abs(sumS),
                                            lastValue);
                }
                else
                {
                    filteredCe.Data[i - (rawData.Length - filteredCe.Data.Length)] = 0;
                }                
                // lastValue follows the stored, possibly limited, output, so the next step is
                // measured from it.
                lastValue = filteredCe.Data[i - (rawData.Length - filteredCe.Data.Length)];

                int whichSlot = i % mWindowWidth;

                // remove the old value
                sumSS -= (vals[whichSlot] * vals[whichSlot]);
                // replace with the new
                vals[whichSlot] = rawData[i];
                // update the running total
                sumSS += (vals[whichSlot] * vals[whichSlot]);
                i++;
            }
            #endregion // implementation
        }

        #endregion Filtering

        #region UI

        /// <summary>
        /// When bLimit is set, the step from lastValue is clamped to ±inLimit: with last 0.2, limit
        /// 0.001 and new 0.25, the result is 0.201; a new 0.1 gives 0.199.
        /// </summary>
        public static void AssignWithSlewRateLimit(bool bLimit, float inLimit, float[] data, int idx, float newData, float lastValue)
        {
            if (bLimit)
            {
                var diff = newData - lastValue;
                if (diff > inLimit)
                {
                    data[idx] = lastValue + inLimit;
                }
                else if (diff < (-1 * inLimit))
                {
                    data[idx] = lastValue - inLimit;
                }
                else
                {
                    data[idx] = newData;
                }
            }
            else
            {
                data[idx] = newData;
            }
        }

        /// <summary>
        /// Builds the group box holding a read-only caption box and the width entry box;
        /// DisplayParametersUI calls it once and then hosts uiTopControl.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.uiTopControl = new System.Windows.Forms.GroupBox();
            this.windowSizeTextBox = new System.Windows.Forms.TextBox();
            this.uiTopControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox1.Location = new System.Drawing.Point(6, 43);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(153, 68);
            this.textBox1.TabIndex = 0;
            this.textBox1.Text = "Enter sliding window size in samples";
            this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // uiTopControl
            // 
            this.uiTopControl.Controls.Add(this.windowSizeTextBox);
            this.uiTopControl.Controls.Add(this.textBox1);
            this.uiTopControl.Location = new System.Drawing.Point(190, 51);
            this.uiTopControl.Name = "uiTopControl";
            this.uiTopControl.Size = new System.Drawing.Size(165, 163);
            this.uiTopControl.TabIndex = 1;
            this.uiTopControl.TabStop = false;
            this.uiTopControl.Text = "Sliding RMS filter";
            // 
            // windowSizeTextBox
            // 
            this.windowSizeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.windowSizeTextBox.Location = new System.Drawing.Point(34, 117);
            this.windowSizeTextBox.Name = "windowSizeTextBox";
            this.windowSizeTextBox.Size = new System.Drawing.Size(91, 22);
            this.windowSizeTextBox.TabIndex = 1;
            // 
            // FilterSlidingACRMS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.Controls.Add(this.uiTopControl);
            this.uiTopControl.ResumeLayout(false);
            this.uiTopControl.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion UI
    }
}
