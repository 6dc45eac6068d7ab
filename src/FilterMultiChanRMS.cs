/*
 * Computes a sliding root-mean-square over a window of samples on every input channel. It writes
 * the mean of those per-channel RMS values to each output, optionally slew-limited. The window
 * width and slew flag are the block's saved parameters and can be edited in a panel built on first
 * display. FilterDataMultiChan locks filterSync and runs ProcessMultiChansBuffer, which keeps a
 * circular buffer and a running sum of squares per channel; WindowWidth's setter takes the same
 * lock. StartDF sets the slew limit from the sample rate.
 */
using System;
using System.Collections.Generic;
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
    public class FilterMultiChanRMS : DFFilterMultiChanBase, IEMGSnapIn
    {

        SnapInDescription mDescription = new SnapInDescription("FilterMultiChanRMS", "Sliding RMS filter averaged over all input channels", 1);

        /// <summary>
        /// Window length in samples, which is also the history GetDesiredHistoryTimeInt requests.
        /// The edit box accepts only values of 10 or more.
        /// </summary>
        int mWindowWidth = 100;

        /// <summary>
        /// Limit passed to AssignWithSlewRateLimit: one over the sample rate, e.g. 0.001 at 1000
        /// Hz.
        /// </summary>
        float mMaxSlew;
        bool  mSlewRateLimit;

        static Logger logger = new Logger("FilterMultiChanRMS");

        public object filterSync = new object();

        IParameterizedBlockUIHost mInHost;


        private TextBox textBox1;
        private GroupBox uiTopControl;
        private TextBox windowSizeTextBox;

        public FilterMultiChanRMS()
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

        public int WindowWidth
        {
            get { return mWindowWidth; }
            // Taken under the filter lock, so a buffer being filtered keeps one width.
            set { lock (filterSync) { mWindowWidth = value; } }
        }

        public bool SlewRateLimit
        {
            get { return mSlewRateLimit; }
            set { mSlewRateLimit = value; }
        }

        #endregion

        /// <summary>
        /// Order matters: SetParameters reads index 0 as the int width and index 1 as the bool
        /// flag.
        /// </summary>
        public override ObjectList GetParameters()
        {
            ObjectList res = new ObjectList();
            res.Add(WindowWidth);
            res.Add( SlewRateLimit );
            return res;
        }

        public override void SetParameters(object inTopObj)
        {
            base.SetParameters(inTopObj);

            ObjectList l = inTopObj as ObjectList;

            WindowWidth = (int)l[0];
            SlewRateLimit = ( bool )l[1];
        }

        public override void  DisplayParametersUI(IParameterizedBlockUIHost inHost)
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
            // Removing the handler before adding it keeps exactly one subscription when the panel
            // is shown repeatedly.
            windowSizeTextBox.Validated -= new EventHandler(windowSizeTextBox_Validated);
            windowSizeTextBox.Validated += new EventHandler(windowSizeTextBox_Validated);
        }

        /// <summary>
        /// Non-numeric text or a value under 10 ends in the error message, leaving WindowWidth
        /// unchanged and the host not marked dirty.
        /// </summary>
        void windowSizeTextBox_Validated(object sender, EventArgs e)
        {
            try
            {
                int newVal = int.Parse(windowSizeTextBox.Text);
                if (newVal < 10)
                {
                    throw new Exception("Window length must be greater than 10");
                }

                WindowWidth = newVal;
                mInHost.SetDirty();
            }
            catch (Exception ex)
            {
                Sysout.Get().DisplayUserMessage(EMessageSeverity.kError, EDUMOptions.edumCOk,
                    "Error: " + ex.Message + "\n\nYou must correct this error before moving on", "Data error in RMS parameters");
            }
        }

        public override void StartDF()
        {
            mMaxSlew = (float)(1.0 / DFController.Get().SampleRate);

            base.StartDF();
        }

		public override SampleTime GetDesiredHistoryTimeInt(ChannelBase inChannel, SampleTime inT1, int inZoomLevel)
        {
            return SampleTime.Min(new SampleTime(mWindowWidth), inT1);
        }

        protected override void FilterDataMultiChan(float[][] rawData, List<SignalCache.CacheEntry> ceDests)
        {
            lock (filterSync)
            {
                ProcessMultiChansBuffer( rawData, ceDests );
            }
        }

        protected void ProcessMultiChansBuffer(float[][] rawData, List<SignalCache.CacheEntry> filteredCe)
        {
            int i,j;
            float[,] myStorage = new float[filteredCe.Count, mWindowWidth];
            float[] filtSum = new float[filteredCe.Count];

            float prevVal = 0.0f;
            // prevVal starts as the last value of the cache entry that holds T1-1, read at offset
            // T1-1 minus that entry's T1, so a limited output continues from the previous block.
            // With no such entry it starts at 0.
            if (SlewRateLimit)
            {
                // connect to last filtered value
                SignalCache.CacheEntry prevCache = filteredCe[0].Channel.ChannelDataSource.FindCacheEntryAtTime((long)(filteredCe[0].T1 - SampleTime.One));
                if (prevCache != null && prevCache.Data != null)
                {
                    prevVal = prevCache.Data[(long)filteredCe[0].T1 - 1 - (long)prevCache.T1];
                }
            }

            // special case first window so we don't overrun raw buffer
            for (i = 0; i < (rawData[0].Length - filteredCe[0].Data.Length); i++)
            {
                // History samples ahead of the first output only fill the circular buffer and the
                // sums. That offset is the raw length minus the output length.
                int curIndex = i % mWindowWidth;

                for (j = 0; j < filteredCe.Count; j++)
                {
                    myStorage[j, curIndex] = rawData[j][i];
                    filtSum[j] += myStorage[j, curIndex] * myStorage[j, curIndex];
                }
            }

            for (; i < rawData[0].Length; i++)
            {
                // The mean is taken once per sample, before any channel takes the new sample.
                float averageRMS = AverageRMS(filtSum, mWindowWidth);
                for (j = 0; j < filteredCe.Count; j++)
                {
                    // Output i uses samples i-W..i-1 and is 0 until W samples exist. For example,
                    // with W=100 and 100 history samples, i=100 writes dest[0] from raw[0..99],
                    // then raw[100] replaces slot 0.
                    if (i >= mWindowWidth)
                    {
                        FilterSlidingRMS.AssignWithSlewRateLimit(SlewRateLimit, mMaxSlew, filteredCe[j].Data, i - (rawData[0].Length - filteredCe[0].Data.Length), averageRMS, prevVal);
                    }
                    else
                    {
                        filteredCe[j].Data[i - (rawData[0].Length - filteredCe[0].Data.Length)] = 0;
                    }
                    // prevVal follows the last written value, so for channel j above 0 it holds
                    // channel j-1's output at this sample.
                    prevVal = filteredCe[j].Data[i - (rawData[0].Length - filteredCe[0].Data.Length)];
                    int dropOuter = i % mWindowWidth;
                    filtSum[j] -= myStorage[j, dropOuter] * myStorage[j, dropOuter];
                    myStorage[j, dropOuter] = rawData[j][i];
                    filtSum[j] += myStorage[j, dropOuter] * myStorage[j, dropOuter];
                }
            }
        }



        /// <summary>
        /// Mean of the per-channel RMS values. For example, sums 400 and 100 over width 100 give (2
        /// + 1) / 2 = 1.5; an empty array gives 0/0, which is NaN.
        /// </summary>
        public static float AverageRMS(float[] sumOfSquares, int windowWidth)
        {
            float result = 0.0f;
            foreach (float val in sumOfSquares)
            {
                result += (float)Math.Sqrt(val / windowWidth);
            }
            result /= sumOfSquares.Length;
            return result;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
            this.textBox1.Text = "Enter sliding window size in samples; RMS averages across all input channels.";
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
            this.windowSizeTextBox.Size = new System.Drawing.Size(91, 20);
            this.windowSizeTextBox.TabIndex = 1;
            // 
            // FilterMultiChanRMS
            // 
            this.Controls.Add(this.uiTopControl);
            this.uiTopControl.ResumeLayout(false);
            this.uiTopControl.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }

}
