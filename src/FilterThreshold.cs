/*
 * Turns each incoming sample into 1 or 0 depending on whether it exceeds a threshold, optionally
 * taking its absolute value first, and offers a WinForms panel for editing the four settings. The
 * settings are saved and restored as an ordered ObjectList and edited through checkbox, radio and
 * text-box handlers that mark the host dirty. FilterData runs each buffer under a lock through
 * ProcessBuffer, which applies the per-sample test. In range mode the threshold follows the
 * running minimum and maximum seen so far. DisplayParametersUI must run before any handler fires,
 * because the handlers use the host it stores.
 */
using Base;
using DF;
using SignalCache = DF.SignalCache;
using System;
using System.Drawing;
using System.ServiceModel;
using System.Windows.Forms;
using Utilities;

namespace EW4App
{
    [CompanyInfo(Name = "Example Instruments, Inc.", Url = "www.instruments.example")]
    public class FilterThreshold : DFFilterBase, IEMGSnapIn
    {
        public FilterThreshold()
        {
            mDescription.Icon = new Bitmap(64, 64);
            // Field initializers run before the constructor body, so mDescription already exists
            // here and BlockName becomes "Thresholding filter".
            BlockName = mDescription.DisplayName;
        }

        private SnapInDescription mDescription = new SnapInDescription("FilterThreshold", "Thresholding filter");
        #region IEMGSnapIn Members

        /// <summary>
        /// This is an explicit interface implementation, so it is reachable only through an
        /// IEMGSnapIn reference.
        /// </summary>
        SnapInDescription IEMGSnapIn.Description
        {
            get
            {
                return mDescription;
            }
        }
        #endregion

        private bool mRectify;
        public bool Rectify
        {
            get { return mRectify; }
            set { mRectify = value; }
        }

        /// <summary>
        /// This defaults to eABSOLUTE with mAbsoluteThreshold 0, so a new filter outputs 1 for
        /// every positive sample until it is configured.
        /// </summary>
        private EThresholdMethod mThresholdMethod;
        public EThresholdMethod ThresholdMethod
        {
            get { return mThresholdMethod; }
            set { mThresholdMethod = value; }
        }

        private double mRangePercent;
        public double RangePercent
        {
            get { return mRangePercent; }
            set { mRangePercent = value; }
        }

        private double mAbsoluteThreshold;
        public double AbsoluteThreshold
        {
            get { return mAbsoluteThreshold; }
            set { mAbsoluteThreshold = value; }
        }

        private GroupBox uiTopControl;
        private CheckBox rectifyCheckBox;
        private RadioButton absoluteRadioButton;
        private RadioButton rangeRadioButton;
        private TextBox absoluteTextBox;
        private TextBox rangeTextBox;
        private IParameterizedBlockUIHost mInHost;

        /// <summary>
        /// The order written here (Rectify, ThresholdMethod, RangePercent, AbsoluteThreshold) is the
        /// order SetParameters reads back; both lists must change together.
        /// </summary>
        public override ObjectList GetParameters()
        {
            ObjectList oList = new ObjectList();
            oList.Add(Rectify);
            oList.Add(ThresholdMethod);
            oList.Add(RangePercent);
            oList.Add(AbsoluteThreshold);
            return oList;
        }

        public override void SetParameters(object inTopObj)
        {
            base.SetParameters(inTopObj);

            // If the argument is not an ObjectList, pList is null and the indexing below throws.
            // An element of the wrong type makes its unboxing cast throw.
            ObjectList pList = inTopObj as ObjectList;
            Rectify = (bool)pList[0];
            ThresholdMethod = (EThresholdMethod)pList[1];
            RangePercent = (double)pList[2];
            AbsoluteThreshold = (double)pList[3];
        }

        public override void DisplayParametersUI(IParameterizedBlockUIHost inHost)
        {
            mInHost = inHost;
            // The controls are built once, on first display, and reused on later calls.
            if (uiTopControl == null)
            {
                InitializeComponent();
            }
            mInHost.HostPanel.Controls.Clear();
            mInHost.HostPanel.Controls.Add(uiTopControl);
            uiTopControl.Dock = DockStyle.Fill;

            // The choices are shown with their handlers off, so showing them marks nothing dirty.
            rectifyCheckBox.CheckedChanged -= choice_Changed;
            rangeRadioButton.CheckedChanged -= choice_Changed;
            rectifyCheckBox.Checked = Rectify;
            rangeRadioButton.Checked = ThresholdMethod == EThresholdMethod.eRANGE;
            // Setting range to false does not check absolute by itself, so absolute is set
            // explicitly to keep exactly one choice checked.
            absoluteRadioButton.Checked = !rangeRadioButton.Checked;
            rectifyCheckBox.CheckedChanged += choice_Changed;
            rangeRadioButton.CheckedChanged += choice_Changed;
            // The text boxes react only to Validated, so filling them here marks nothing dirty.
            absoluteTextBox.Text = AbsoluteThreshold.ToString();
            rangeTextBox.Text = RangePercent.ToString();
        }

        private void choice_Changed(object sender, EventArgs e)
        {
            Rectify = rectifyCheckBox.Checked;
            // Any state other than range being checked is taken as absolute. Clicking absolute
            // unchecks its sibling in the same group box, which fires range's handler.
            ThresholdMethod = rangeRadioButton.Checked ? EThresholdMethod.eRANGE : EThresholdMethod.eABSOLUTE;
            mInHost.SetDirty();
        }

        /// <summary>
        /// Parses the text box that was left; bad text flashes it and keeps the stored value.
        /// </summary>
        private void textBox_Validated(object sender, EventArgs e)
        {
            TextBox box = (TextBox)sender;
            try
            {
                // This uses the current culture and throws on text that is not a number, skipping
                // the assignments and SetDirty.
                double dTemp = double.Parse(box.Text);
                // Any box other than absoluteTextBox is treated as the range box.
                if (box == absoluteTextBox)
                {
                    AbsoluteThreshold = dTemp;
                }
                else
                {
                    RangePercent = dTemp;
                }
                mInHost.SetDirty();
            }
            catch (Exception ex)
            {
                Sysout.FlashControl(box);
                // The box's Tag, set in InitializeComponent, names the parameter in the message
                // title.
                Sysout.Get().DisplayUserMessage(EMessageSeverity.kError, EDUMOptions.edumCOk, "Error: " + ex.Message + "\n\nYou must correct this error before moving on", "Data error in " + box.Tag + " parameter");
            }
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
            base.ProcessTimeAvailable(sender, e);
        }

        public override string AdjustUnit(string inOriginalUnit)
        {
            // For example, "mV" becomes "Thresholded mV".
            return "Thresholded " + inOriginalUnit;
        }

        public enum EThresholdMethod
        {
            eABSOLUTE,
            eRANGE
        }
        #region channel management stuff

        public override void FilterData(float[] rawData, SignalCache.CacheEntry ceDest)
        {
            // filterSync is public, so outside code can take the same lock to keep settings from
            // changing mid-buffer.
            lock (filterSync)
            {
                ProcessBuffer(rawData, ceDest);
            }
        }

        // Static reference to the debug log file
        private static Logger logger = new Logger("FilterThreshold");

        public object filterSync = new object();

        #endregion

        /// <summary>
        /// A method to process a buffer of data
        /// </summary>
        /// <param name="rawData">The buffer of data to be processed</param>
        /// <param name="filteredCe">The compiled streamed data</param>
        protected void ProcessBuffer(float[] rawData, SignalCache.CacheEntry filteredCe)
        {
            // ceDest.Data must hold at least rawData.Length entries, or the write throws.
            for (int i = 0; i < rawData.Length; i++)
            {
                filteredCe.Data[i] = DoSingleThresholdComputation(rawData[i]);
            }
        }

        /// <summary>
        /// These start at the opposite extremes so the first sample sets both, and they carry over
        /// from one buffer to the next.
        /// </summary>
        private float mMinDataValue = float.MaxValue;
        private float mMaxDataValue = float.MinValue;
        private float DoSingleThresholdComputation(float inDataPoint)
        {
            if (Rectify)
            {
                // Rectifying comes before range tracking, so the range spans absolute values.
                inDataPoint = Math.Abs(inDataPoint);
            }

            if (ThresholdMethod == EThresholdMethod.eRANGE)
            {
                mMinDataValue = Math.Min(mMinDataValue, inDataPoint);
                mMaxDataValue = Math.Max(mMaxDataValue, inDataPoint);
            }

            double threshold;
            if (ThresholdMethod == EThresholdMethod.eRANGE)
            {
                // For example, min 0.2, max 1.0 and RangePercent 25 give 0.2 + 25 × 0.8 / 100 =
                // 0.4, so a sample of 0.5 yields 1. On the very first sample min equals max, so
                // the threshold equals the sample and the result is 0.
                threshold = mMinDataValue + RangePercent * (mMaxDataValue - mMinDataValue) / 100;
            }
            else
            {
                threshold = AbsoluteThreshold;
            }

            // The comparison is strict: a sample equal to the threshold gives 0.
            return ((inDataPoint > threshold) ? 1f : 0f);
        }

        /// <summary>
        /// Builds the group box and its children and wires only the text boxes' Validated handlers.
        /// The checkbox and radio handlers are attached in DisplayParametersUI.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiTopControl = new GroupBox();
            this.rectifyCheckBox = new CheckBox();
            this.absoluteRadioButton = new RadioButton();
            this.rangeRadioButton = new RadioButton();
            this.absoluteTextBox = new TextBox();
            this.rangeTextBox = new TextBox();
            // 
            // uiTopControl
            // 
            this.uiTopControl.Controls.Add(this.rectifyCheckBox);
            this.uiTopControl.Controls.Add(this.absoluteRadioButton);
            this.uiTopControl.Controls.Add(this.absoluteTextBox);
            this.uiTopControl.Controls.Add(this.rangeRadioButton);
            this.uiTopControl.Controls.Add(this.rangeTextBox);
            this.uiTopControl.Name = "uiTopControl";
            this.uiTopControl.Text = "Threshold";
            // 
            // rectifyCheckBox
            // 
            this.rectifyCheckBox.AutoSize = true;
            this.rectifyCheckBox.Location = new Point(6, 29);
            this.rectifyCheckBox.Name = "rectifyCheckBox";
            this.rectifyCheckBox.Text = "Rectify";
            // 
            // absoluteRadioButton, absoluteTextBox
            // 
            this.absoluteRadioButton.AutoSize = true;
            this.absoluteRadioButton.Location = new Point(6, 62);
            this.absoluteRadioButton.Name = "absoluteRadioButton";
            this.absoluteRadioButton.Text = "Absolute threshold";
            this.absoluteTextBox.Location = new Point(170, 60);
            this.absoluteTextBox.Name = "absoluteTextBox";
            this.absoluteTextBox.Tag = "Absolute threshold";
            this.absoluteTextBox.Validated += new EventHandler(this.textBox_Validated);
            // 
            // rangeRadioButton, rangeTextBox
            // 
            this.rangeRadioButton.AutoSize = true;
            this.rangeRadioButton.Location = new Point(6, 95);
            this.rangeRadioButton.Name = "rangeRadioButton";
            this.rangeRadioButton.Text = "Percent of range";
            this.rangeTextBox.Location = new Point(170, 93);
            this.rangeTextBox.Name = "rangeTextBox";
            this.rangeTextBox.Tag = "Range percent";
            this.rangeTextBox.Validated += new EventHandler(this.textBox_Validated);
        }
    }
}
