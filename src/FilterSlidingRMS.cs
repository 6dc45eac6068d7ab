/*
 * Computes a sliding root-mean-square of a signal over WindowWidth samples, with an optional limit
 * on how fast the output may change per sample. GetDesiredHistoryTimeInt requests up to one window
 * of history. ProcessBuffer primes a circular window with that history, then slides forward
 * keeping a running sum of squares and writing sqrt(sum / W) for each output slot. When
 * SlewRateLimit is on, AssignWithSlewRateLimit keeps each output within mMaxSlew of the previous
 * one, and StartDF sets that limit to one over the sample rate.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.IO.Pipes;
using System.Windows.Forms;

using Base;
using DF;
using SignalCache = DF.SignalCache;
using Utilities;
using UIHelpers;

namespace EW4App
{
    [CompanyInfo(Name = "Evrelix, Inc.", Url = "www.Evrelix.com")]
    public class FilterSlidingRMS : DFFilterBase, IEMGSnapIn
    {
        static Logger logger = new Logger("FilterSlidingRMS");
        private IParameterizedBlockUIHost mInHost;
        private SnapInDescription mDescription = new SnapInDescription("FilterSlidingRMS", "Sliding RMS filter", 1);
        private TextBox textBox1;
        private GroupBox uiTopControl;
        private TextBox windowSizeTextBox;
        private int mWindowWidth = 100;

        /// <summary>
        /// Stored and carried through GetParameters and SetParameters in third position.
        /// </summary>
        private int mWindowLength;
        /// <summary>
        /// Largest change allowed between consecutive outputs; it is 0 until StartDF sets it.
        /// </summary>
        private float mMaxSlew;
        private GroupBox groupBox1;
        private RadioButton radioButton_AcRms;
        private RadioButton radioButton_Rms;
        private bool mSlewRateLimit;
        public object filterSync = new object();


        public FilterSlidingRMS()
        {
            mDescription.Icon = new System.Drawing.Bitmap(64, 64);
            BlockName = mDescription.DisplayName;

        }

        SnapInDescription IEMGSnapIn.Description
        {
            get { return mDescription; }
        }
        public int WindowLength
        {
            get
            {
                return mWindowLength;
            }

            set
            {
                mWindowLength = value;
            }
        }
        /// <summary>
        /// The time length of the sliding RMS window
        /// </summary>
        public int WindowWidth
        {
            get
            {
                return mWindowWidth;
            }

            set
            {
                // Clamped to at least 1 so the window buffer and the division in ProcessBuffer
                // never use zero; taken under the filter lock, so a buffer being filtered keeps
                // one width.
                lock (filterSync)
                {
                    mWindowWidth = Math.Max(1,value);
                }
            }
        }

        public bool SlewRateLimit
        {
            get
            {
                return mSlewRateLimit;
            }

            set
            {
                mSlewRateLimit = value;
            }
        }

        public override ObjectList GetParameters()
        {
            ObjectList oList = new ObjectList();
            oList.Add(WindowWidth);
            oList.Add(SlewRateLimit);
            oList.Add(WindowLength);
            return oList;
        }

        /// <summary>
        /// Expects a boxed int, a boxed bool and a boxed int, in that order. WindowWidth goes
        /// through its setter, so a stored width of 0 or less comes back as 1.
        /// </summary>
        public override void SetParameters(object inTopObj)
        {
            base.SetParameters(inTopObj);

            ObjectList pList = inTopObj as ObjectList;

            WindowWidth = (int)pList[0];
            SlewRateLimit = (bool)pList[1];
            WindowLength = (int)pList[2];
        }

        public override void DisplayParametersUI(IParameterizedBlockUIHost inHost)
        {

            mInHost = inHost;
            if (uiTopControl == null)
            {
                InitializeComponent();
            }
            mInHost.HostPanel.Controls.Clear();
            mInHost.HostPanel.Controls.Add(uiTopControl);
            uiTopControl.Dock = DockStyle.Fill;

            windowSizeTextBox.Text = WindowWidth.ToString();

            windowSizeTextBox.Validated -= windowSizeTextBox_Validated;
            windowSizeTextBox.Validated += windowSizeTextBox_Validated;
        }

        private void windowSizeTextBox_Validated(object sender, EventArgs e)
        {
            try
            {
                int newV = int.Parse(windowSizeTextBox.Text);
                // A width below 10 throws into the catch, so the stored width stays unchanged and
                // the host is not marked dirty; a width of exactly 10 is accepted.
                if( newV < 10 )  throw new Exception("Window length must be greater than 10");
                WindowWidth = newV;
                mInHost.SetDirty();
            }
            catch (Exception ex)
            {
                Sysout.Get().DisplayUserMessage(EMessageSeverity.kError, EDUMOptions.edumCOk, "Error: " + ex.Message + "\n\nYou must correct this error before moving on", "Data error in RMS parameters");
            }
        }


        #region Basic Block Services

        public override void PrepForRun()
        {
            base.PrepForRun();
        }

        public override void StartDF()
        {
            // For example, a sample rate of 1000 gives a limit of 0.001 per sample.
            mMaxSlew = (float)(1 / DFController.Get().SampleRate);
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
        /// <summary>
        /// Returns the smaller of WindowWidth and inT1, so the history can fill the window before
        /// the first output slot.
        /// </summary>
        public override SampleTime 
        GetDesiredHistoryTimeInt(ChannelBase inChannel, SampleTime inT1, int inZoomLevel)
        {
            return SampleTime.Min(new SampleTime(mWindowWidth), inT1);
        }

        #endregion
        public override void FilterData(float[] rawData, SignalCache.CacheEntry ceDest)
        {
            lock (filterSync)
            {
                ProcessBuffer(rawData, ceDest);
            }
        }
        protected void ProcessBuffer(float[] rawData, SignalCache.CacheEntry filteredCe)
        {
            float[] windData = new float[mWindowWidth];
            float windSum = 0;
            int i;
            float lastV = 0;
            // lastV seeds the limit with the output just before this entry, taken from whichever
            // cache entry holds time T1 − 1. If there is no such entry, or its Data is null, the
            // limit starts from 0. For example, a previous entry at T1 900 and this entry at T1
            // 1000 give lastCe.Data[99].
            if (SlewRateLimit)
            {
                var lastCe = filteredCe.Channel.ChannelDataSource.FindCacheEntryAtTime((long)(filteredCe.T1 - SampleTime.One));
                if( lastCe != null && lastCe.Data != null )
                    lastV = lastCe.Data[(long)filteredCe.T1 - 1 - (long)lastCe.T1];
            }
            // The history, which is the first rawData.Length − filteredCe.Data.Length samples,
            // fills the window and the sum of squares without writing any output.
            for (i = 0; i < rawData.Length - filteredCe.Data.Length; i++)
            {
                int widx = i % mWindowWidth;
                windData[widx] = rawData[i];
                windSum += windData[widx] * windData[widx];
            }
            for (; i < rawData.Length; i++)
            {
                // Once i reaches W, the window holds the W samples before i and the output is
                // their RMS. For example, 2, 0, 2, 0 with W 4 give sqrt(8 / 4) ≈ 1.414. Before
                // that point, the output is 0 and no limit is applied.
                if (i >= mWindowWidth)
                {
                    AssignWithSlewRateLimit(SlewRateLimit, mMaxSlew, filteredCe.Data, i - (rawData.Length - filteredCe.Data.Length), (float)Math.Sqrt(windSum / mWindowWidth), lastV);
                }
                else
                {
                    filteredCe.Data[i - (rawData.Length - filteredCe.Data.Length)] = 0;
                }
                // lastV follows the value actually written, including zeros and clamped values, so
                // each limit step is measured from the previous output.
                lastV = filteredCe.Data[i - (rawData.Length - filteredCe.Data.Length)];
                // The square of the sample leaving slot i mod W is removed before the new sample
                // takes that slot.
                int widx = i % mWindowWidth;
                windSum -= windData[widx] * windData[widx];
                windData[widx] = rawData[i];
                windSum += windData[widx] * windData[widx];
            }
        }


        /// <summary>
        /// With bLimit set, the output moves at most inLimit from lastValue. For example, last 0.5,
        /// new 0.8 and limit 0.1 give 0.6, while a new value of 0.45 stays 0.45. With bLimit clear,
        /// newData is written unchanged.
        /// </summary>
        public static void AssignWithSlewRateLimit( bool bLimit, float inLimit, float[] data, int idx, float newData, float lastValue)
        {
            if (bLimit)
            {
                float delta = newData - lastValue;
                if (delta > inLimit) data[idx] = lastValue + inLimit;
                else if (delta < -1 * inLimit) data[idx] = lastValue - inLimit;
                else data[idx] = newData;
            }
            else
            {
                data[idx] = newData;
            }
        }
        /// <summary>
        /// Builds the caption, the window-size box and a group holding the RMS and AC RMS radio
        /// buttons; DisplayParametersUI reads and writes only the window-size box.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.uiTopControl = new System.Windows.Forms.GroupBox();
            this.windowSizeTextBox = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton_AcRms = new System.Windows.Forms.RadioButton();
            this.radioButton_Rms = new System.Windows.Forms.RadioButton();
            this.uiTopControl.SuspendLayout();
            this.groupBox1.SuspendLayout();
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
            this.uiTopControl.Controls.Add(this.groupBox1);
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
            this.windowSizeTextBox.Size = new System.Drawing.Size(91, 20);
            this.windowSizeTextBox.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButton_AcRms);
            this.groupBox1.Controls.Add(this.radioButton_Rms);
            this.groupBox1.Location = new System.Drawing.Point(9, 16);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(149, 27);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // radioButton_AcRms
            // 
            this.radioButton_AcRms.AutoSize = true;
            this.radioButton_AcRms.Location = new System.Drawing.Point(77, 9);
            this.radioButton_AcRms.Name = "radioButton_AcRms";
            this.radioButton_AcRms.Size = new System.Drawing.Size(66, 17);
            this.radioButton_AcRms.TabIndex = 1;
            this.radioButton_AcRms.TabStop = true;
            this.radioButton_AcRms.Text = "AC RMS";
            this.radioButton_AcRms.UseVisualStyleBackColor = true;
            // 
            // radioButton_Rms
            // 
            this.radioButton_Rms.AutoSize = true;
            this.radioButton_Rms.Location = new System.Drawing.Point(7, 9);
            this.radioButton_Rms.Name = "radioButton_Rms";
            this.radioButton_Rms.Size = new System.Drawing.Size(49, 17);
            this.radioButton_Rms.TabIndex = 0;
            this.radioButton_Rms.TabStop = true;
            this.radioButton_Rms.Text = "RMS";
            this.radioButton_Rms.UseVisualStyleBackColor = true;
            // 
            // FilterSlidingRMS
            // 
            this.Controls.Add(this.uiTopControl);
            this.uiTopControl.ResumeLayout(false);
            this.uiTopControl.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
    }

}
