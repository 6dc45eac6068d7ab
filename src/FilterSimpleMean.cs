/*
 * Smooths a signal with a moving average over WindowWidth samples and offers a panel for setting
 * that width. GetDesiredHistoryTimeInt asks for up to one window of samples ahead of each output
 * range. ProcessBuffer first loads that history into a circular window, then writes one mean per
 * output slot while sliding the window forward. WindowWidth is written under filterSync, the same
 * lock FilterData holds, so a buffer in progress keeps one width.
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
    public class FilterSimpleMean : DFFilterBase, IEMGSnapIn
    {
        static Logger logger = new Logger("FilterSimpleMean");
        private IParameterizedBlockUIHost mInHost;
        private SnapInDescription mDescription = new SnapInDescription("FilterSimpleMean", "Simple filter that computes input signal mean value", 1);
        private IContainer components;
        private GroupBox uiTopControl;
        private TextBox windowSizeTextBox;
        private TextBox textBox1;
        /// <summary>
        /// Width of the averaging window in samples; it sizes the circular buffer and divides the
        /// running sum.
        /// </summary>
        private int mWindowWidth = 100;
        public object filterSync = new object();


        public FilterSimpleMean()
        {
            mDescription.Icon = new System.Drawing.Bitmap(64, 64);
            BlockName = mDescription.DisplayName;

        }

        SnapInDescription IEMGSnapIn.Description
        {
            get { return mDescription; }
        }

        public int WindowWidth
        {
            get
            {
                return mWindowWidth;
            }

            set
            {
                // Taken under the filter lock, so a buffer being filtered keeps one width.
                lock (filterSync)
                {
                    mWindowWidth = value;
                }
            }
        }

        public override ObjectList GetParameters()
        {
            ObjectList oList = new ObjectList();
            oList.Add(WindowWidth);
            return oList;
        }

        public override void SetParameters(object inTopObj)
        {
            base.SetParameters(inTopObj);

            ObjectList pList = inTopObj as ObjectList;

            // The value must be a boxed int, and the setter stores it without the 10-sample check
            // that the panel applies.
            WindowWidth = (int)pList[0];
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

            // Removing the handler before adding it keeps exactly one attached, however often the
            // panel is shown.
            windowSizeTextBox.Validated -= windowSizeTextBox_Validated;
            windowSizeTextBox.Validated += windowSizeTextBox_Validated;
        }

        private void windowSizeTextBox_Validated(object sender, EventArgs e)
        {
            try
            {
                int newV = int.Parse(windowSizeTextBox.Text);
                // A width below 10 throws into the catch, so the stored width stays unchanged and
                // the host is not marked dirty.
                if (newV < 10) throw new Exception("Window length must be greater 10 samples or more");
                WindowWidth = newV;
                mInHost.SetDirty();
            }
            catch (Exception ex)
            {
                Sysout.Get().DisplayUserMessage(EMessageSeverity.kError, EDUMOptions.edumCOk, "Error: " + ex.Message + "\n\nYou must correct this error before moving on", "Data error in filter window parameter");
            }
        }


        #region Basic Block Services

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
            base.ProcessTimeAvailable(sender, e);
        }
        /// <summary>
        /// Requests the smaller of WindowWidth and inT1 as history, so the input to FilterData can
        /// carry up to one window of samples ahead of the output range.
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
            // A fresh zeroed window and a zero sum are used for each buffer, so no state carries
            // over between calls.
            float[] windData = new float[mWindowWidth];
            float windSum = 0;
            int i;
            // Primes the window and the sum with the history, which is the first rawData.Length −
            // filteredCe.Data.Length samples of rawData.
            for (i = 0; i < rawData.Length - filteredCe.Data.Length; i++)
            {
                int widx = i % mWindowWidth;
                windData[widx] = rawData[i];
                windSum += windData[widx];
            }
            for (; i < rawData.Length; i++)
            {
                // The mean is written before sample i enters the window, so it covers samples i−W
                // to i−1, and the output is 0 until i reaches W. For example, with W 10, a history
                // of 3 and 5 outputs, rawData holds 8 samples and all 5 outputs are 0. With a
                // history of 10, the first output is the mean of rawData[0..9].
                if (i >= mWindowWidth)
                {
                    filteredCe.Data[i - (rawData.Length - filteredCe.Data.Length)] = windSum / mWindowWidth;
                }
                else
                {
                    filteredCe.Data[i - (rawData.Length - filteredCe.Data.Length)] = 0;
                }

                // The sample in slot i mod W is subtracted before the new one replaces it, which
                // keeps windSum equal to the window's total.
                int widx = i % mWindowWidth;
                windSum -= windData[widx];
                windData[widx] = rawData[i];
                windSum += windData[widx];
            }
        }

        /// <summary>
        /// Disposes the components container only when disposing and when it exists, then lets the
        /// base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.uiTopControl = new System.Windows.Forms.GroupBox();
            this.windowSizeTextBox = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.uiTopControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiTopControl
            // 
            this.uiTopControl.Controls.Add(this.windowSizeTextBox);
            this.uiTopControl.Controls.Add(this.textBox1);
            this.uiTopControl.Location = new System.Drawing.Point(177, 117);
            this.uiTopControl.Name = "uiTopControl";
            this.uiTopControl.Size = new System.Drawing.Size(205, 163);
            this.uiTopControl.TabIndex = 2;
            this.uiTopControl.TabStop = false;
            this.uiTopControl.Text = "Simple mean filter";
            // 
            // windowSizeTextBox
            // 
            this.windowSizeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.windowSizeTextBox.Location = new System.Drawing.Point(34, 117);
            this.windowSizeTextBox.Name = "windowSizeTextBox";
            this.windowSizeTextBox.Size = new System.Drawing.Size(131, 22);
            this.windowSizeTextBox.TabIndex = 1;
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
            this.textBox1.Size = new System.Drawing.Size(193, 68);
            this.textBox1.TabIndex = 0;
            this.textBox1.Text = "Enter averaging sliding window size in samples";
            this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // FilterSimpleMean
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.uiTopControl);
            this.uiTopControl.ResumeLayout(false);
            this.uiTopControl.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
