/*
 * Rescales a signal into a percentage, output = 100 × (input − Offset) / MaxVal, and fixes the Y
 * bounds of the output channels from their sensors. MakeOneCDS gives each configured channel that
 * needs a driver a FilterCDS whose MinY and MaxY come from the sensor's conversion of 0 and 100,
 * under eStaticPropagate. FilterUpdateCDSBounds reapplies those bounds after the base update, and
 * UnhookFromStack copies the input's bounds back before detaching. The panel edits MaxVal and
 * Offset through one shared Validated handler, and FilterData runs each buffer under filterSync.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Base;
using DF;
using SignalCache = DF.SignalCache;
using Utilities;
using UIHelpers;

namespace EW4App
{
    [CompanyInfo(Name = "Evrelix, Inc.", Url = "www.Evrelix.com")]
    public class FilterSimpleNormalize : DFFilterBase, IEMGSnapIn
    {
        /// <summary>
        /// Divisor of the rescale; together with mOffset, it maps Offset to 0 and Offset + MaxVal
        /// to 100.
        /// </summary>
        private float mMaxVal;
        private float mOffset; 

        private GroupBox uiTopControl;
        private TextBox maxValTextBox;
        private TextBox offsetTextBox;
        private IParameterizedBlockUIHost mInHost;

        static Logger logger = new Logger("FilterSimpleNormalize");
        private SnapInDescription mDescription = new SnapInDescription("FilterSimpleNormalize", "Just normalize everything to a maximal value", 1);
        public object filterSync = new object();

        public FilterSimpleNormalize()
        {
            mDescription.Icon = new System.Drawing.Bitmap(64, 64);
            BlockName = mDescription.DisplayName;

        }

        SnapInDescription IEMGSnapIn.Description
        {
            get { return mDescription; }
        }

        public float MaxVal
        {
            get
            {
                return mMaxVal;
            }

            set
            {
                mMaxVal = value;
            }
        }
        public float Offset
        {
            get
            {
                return mOffset;
            }

            set
            {
                mOffset = value;
            }
        }

        /// <summary>
        /// The order written here (MaxVal, then Offset) is the order SetParameters reads back; both
        /// lists must change together.
        /// </summary>
        public override ObjectList GetParameters()
        {
            ObjectList oList = new ObjectList();
            oList.Add(MaxVal);
            oList.Add(Offset);
            return oList;
        }

        /// <summary>
        /// Reads MaxVal, then Offset, as boxed floats. A boxed double or int at either position
        /// fails the cast, and an argument that is not an ObjectList leaves pList null.
        /// </summary>
        public override void SetParameters(object inTopObj)
        {
            base.SetParameters(inTopObj);

            ObjectList pList = inTopObj as ObjectList;
            MaxVal = (float)pList[0];
            Offset = (float)pList[1];
        }

        /// <summary>
        /// No handlers are attached here: InitializeComponent attaches textBox_Validated, and it
        /// runs only while uiTopControl is still null, so each box gets the handler once.
        /// </summary>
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

            maxValTextBox.Text = MaxVal.ToString();
            offsetTextBox.Text = Offset.ToString();
        }

        /// <summary>
        /// Parses the text box that was left; bad text flashes it and keeps the stored value.
        /// </summary>
        private void textBox_Validated(object sender, EventArgs e)
        {
            TextBox box = (TextBox)sender;
            try
            {
                float fTemp = float.Parse(box.Text);
                // Any box other than maxValTextBox is treated as the offset box; only these two
                // boxes are wired to this handler.
                if (box == maxValTextBox)
                {
                    MaxVal = fTemp;
                }
                else
                {
                    Offset = fTemp;
                }
                mInHost.SetDirty();
            }
            catch (Exception ex)
            {
                Sysout.FlashControl(box);
                Sysout.Get().DisplayUserMessage(Base.EMessageSeverity.kError, EDUMOptions.edumCOk, "Error: " + ex.Message + "\n\nYou must correct this error before moving on", "Data error in " + box.Tag + " parameter");
            }
        }

        public override void PrepForRun()
        {
            base.PrepForRun();
        }

        /// <summary>
        /// The base update runs first, and the sensor-based bounds are applied after it.
        /// </summary>
        public override void FilterUpdateCDSBounds()
        {
            base.FilterUpdateCDSBounds();
            SetOrPropagateMinMaxYValues();
        }

        /// <summary>
        /// For each mapped output channel that the filter did not create, fixes its local data
        /// source's Y range to the sensor's values at 0 and 100, using the first entry of
        /// OwnerCDPs. Channels without a local source are skipped.
        /// </summary>
        private void SetOrPropagateMinMaxYValues()
        {
            foreach (ChannelPair cp in ChannelMapping)
            {
                ChannelBase lChan = InternalChannelList[cp.mOutChanName];
                if (lChan.Creator != EChannelCreator.eccFilter)
                {
                    ChannelDataSource lCDS = lChan.LocalChannelDataSource;
                    if (lCDS != null)
                    {
                        lCDS.MinMaxCalculationType = EMinMaxCalculation.eStaticPropagate;
                        lCDS.MinY = (float)lChan.OwnerCDPs[0].Sensor.SensorToVoltage(0, lChan);
                        lCDS.MaxY = (float)lChan.OwnerCDPs[0].Sensor.SensorToVoltage(100, lChan);
                    }
                }
            }
        }
        /// <summary>
        /// For each mapping whose output channel was not created by the filter and whose origin
        /// source still uses eStaticPropagate, copies the calculation type and Y range back from
        /// the matching input channel's source. This is done before the base unhook, which comes
        /// last.
        /// </summary>
        public override void UnhookFromStack()
        {
            foreach (ChannelPair cp in ChannelMapping)
            {
                ChannelBase lOutChannel, lInChannel;
                lInChannel = this.InStream.InputBlock.InternalChannelList[cp.mInChanName];
                ChannelDataSource incds = lInChannel.ChannelDataSource;
                lOutChannel = this.InternalChannelList[cp.mOutChanName];
                ChannelDataSource cds = lOutChannel.OriginChannel.ChannelDataSource;
                if (lOutChannel.Creator != EChannelCreator.eccFilter && cds.MinMaxCalculationType == EMinMaxCalculation.eStaticPropagate)
                {
                    cds.MinMaxCalculationType = incds.MinMaxCalculationType;
                    cds.MinY = incds.MinY;
                    cds.MaxY = incds.MaxY;
                }
            }
            base.UnhookFromStack();
        }
        public override void MakeOneCDS(ChannelBase inChannel)
        {
            // A channel that fails either check gets no data source from this block.
            if (inChannel.OwnerBlockNeedsDriver && inChannel.Configured)
            {
                ChannelDataSource cds = new FilterCDS(this);
                cds.Name = inChannel.Name + " (data source)";
                cds.MinY = (float)inChannel.OwnerCDPs[0].Sensor.SensorToVoltage(0, inChannel);
                cds.MaxY = (float)inChannel.OwnerCDPs[0].Sensor.SensorToVoltage(100, inChannel);
                cds.MinMaxCalculationType = EMinMaxCalculation.eStaticPropagate;
                // The new source is both kept in InternalCDSList and attached to the channel as
                // its local source.
                InternalCDSList.Add(cds);
                inChannel.LocalChannelDataSource = cds;
                inChannel.SourceChannel = null;
            }
        }
        public override String AdjustUnit(String inOriginalUnit)
        {
            return "Percent";
        }
        public override String AdjustUnitShort(String inOriginalUnitShort)
        {
            return "%";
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

        public override void FilterData(float[] rawData, SignalCache.CacheEntry ceDest)
        {
            lock (filterSync)
            {
                ProcessBuffer(rawData, ceDest);
            }
        }
        protected void ProcessBuffer(float[] rawData, SignalCache.CacheEntry filteredCe)
        {
            for (int i = 0; i < rawData.Length; i++)
            {
                // For example, MaxVal 2, Offset 0.5 and an input of 1.5 give 100 × 1.0 / 2 = 50,
                // and an input equal to Offset gives 0. The loop runs over rawData.Length, so
                // filteredCe.Data must be at least that long.
                filteredCe.Data[i] = 100 * (rawData[i] - Offset)/MaxVal;
            }
        }

        /// <summary>
        /// Lays out two labelled text boxes with local labels. Each box's Tag names its parameter
        /// and supplies the title of its error message.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiTopControl = new System.Windows.Forms.GroupBox();
            this.maxValTextBox = new System.Windows.Forms.TextBox();
            this.offsetTextBox = new System.Windows.Forms.TextBox();
            Label label1 = new System.Windows.Forms.Label();
            Label label2 = new System.Windows.Forms.Label();
            // 
            // uiTopControl
            // 
            this.uiTopControl.Controls.Add(label1);
            this.uiTopControl.Controls.Add(this.maxValTextBox);
            this.uiTopControl.Controls.Add(label2);
            this.uiTopControl.Controls.Add(this.offsetTextBox);
            this.uiTopControl.Name = "uiTopControl";
            this.uiTopControl.Text = "Normalize";
            // 
            // label1, maxValTextBox
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(6, 32);
            label1.Text = "Maximal value";
            this.maxValTextBox.Location = new System.Drawing.Point(110, 29);
            this.maxValTextBox.Name = "maxValTextBox";
            this.maxValTextBox.Tag = "Maximal value";
            this.maxValTextBox.Validated += new System.EventHandler(this.textBox_Validated);
            // 
            // label2, offsetTextBox
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(6, 71);
            label2.Text = "Offset";
            this.offsetTextBox.Location = new System.Drawing.Point(110, 68);
            this.offsetTextBox.Name = "offsetTextBox";
            this.offsetTextBox.Tag = "Offset";
            this.offsetTextBox.Validated += new System.EventHandler(this.textBox_Validated);
        }
    }
}
