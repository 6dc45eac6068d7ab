/*
 * Applies a linear map, output = Offset + Scale × input, to each sample of a signal buffer, and
 * offers a small WinForms panel for editing the two factors. GetParameters and SetParameters carry
 * Scale and Offset as an ordered two-item list. DisplayParametersUI builds the panel once, loads
 * the current values into it and hooks the Validated handlers, which parse edits back into the
 * properties and mark the host dirty. FilterData serializes calls on filterSync and hands each
 * buffer to ProcessBuffer.
 */
using System;
using System.ComponentModel;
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
    public class FilterScaleOffset : DFFilterBase, IEMGSnapIn
    {
        private double mOffset;

        private GroupBox uiTopControl;
        private TextBox textBox1;
        private TextBox offsetTextBox;
        private Label label2;
        private TextBox scaleTextBox;
        private Label label1;
        private string mUnit;
        static Logger logger = new Logger("FilterScaleOffset");
        private IParameterizedBlockUIHost mInHost;
        private SnapInDescription mDescription = new SnapInDescription("FilterScaleOffset", "Scale/Offset filter", 1);
        private double mScale = 1;
        public object filterSync = new object();


        /// <summary>
        /// The description starts with a blank 64×64 icon, and its display name becomes the block
        /// name.
        /// </summary>
        public FilterScaleOffset()
        {
            mDescription.Icon = new System.Drawing.Bitmap(64, 64);
            BlockName = mDescription.DisplayName;
        }
        SnapInDescription IEMGSnapIn.Description
        {
            get { return mDescription; }
        }

        /// <summary>
        /// The scale gain factor
        /// </summary>
        public double Scale
        {
            get
            {
                return mScale;
            }

            set
            {
                mScale = value;
            }
        }
        /// <summary>
        /// The Offset factor
        /// </summary>
        public double Offset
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
        /// When set to a non-null string, AdjustUnit reports it in place of the incoming unit; null
        /// keeps the unit passed down.
        /// </summary>
        public string Unit
        {
            get { return mUnit; }
            set { mUnit = value; }
        }

        /// <summary>
        /// Scale goes first and Offset second; SetParameters reads them back by those positions, so
        /// the two lists must change together.
        /// </summary>
        public override ObjectList GetParameters()
        {
            ObjectList oList = new ObjectList();
            oList.Add(Scale);
            oList.Add(Offset);
            return oList;
        }

        /// <summary>
        /// Expects an ObjectList holding two boxed doubles. Any other argument leaves pList null
        /// and the indexing throws, and a boxed int or float at either position fails the cast.
        /// </summary>
        public override void SetParameters(object inTopObj)
        {
            base.SetParameters(inTopObj);

            ObjectList pList = inTopObj as ObjectList;

            Scale = (double)pList[0];
            Offset = (double)pList[1];
        }

        public override void DisplayParametersUI(IParameterizedBlockUIHost inHost)
        {

            mInHost = inHost;
            // The controls are created on the first call only; later calls reuse the same panel
            // and only refresh the text.
            if (uiTopControl == null)
            {
                InitializeComponent();
            }
            mInHost.HostPanel.Controls.Clear();
            mInHost.HostPanel.Controls.Add(uiTopControl);
            uiTopControl.Dock = DockStyle.Fill;

            scaleTextBox.Text = Scale.ToString();
            offsetTextBox.Text = Offset.ToString();

            // The handlers are removed before they are added, so reopening the panel never attaches
            // them twice.
            scaleTextBox.Validated -= scaleTextBox_Validated;
            offsetTextBox.Validated -= offsetTextBox_Validated;
            scaleTextBox.Validated += scaleTextBox_Validated;
            offsetTextBox.Validated += offsetTextBox_Validated;
        }

        private void offsetTextBox_Validated(object sender, EventArgs e)
        {
            // theIssue holds the control being parsed, so a failure flashes that box. A bad entry
            // leaves Offset unchanged and does not mark the host dirty.
            Control theIssue = null;
            try
            {
                theIssue = offsetTextBox;
                Offset = double.Parse(offsetTextBox.Text);
                mInHost.SetDirty();
                theIssue = null;
            }
            catch (Exception ex)
            {
                if (theIssue != null) Sysout.FlashControl(theIssue);
                Sysout.Get().DisplayUserMessage(Base.EMessageSeverity.kError, EDUMOptions.edumCOk, "Error: " + ex.Message + "\n\nYou must correct this error before moving on", "Data error in Offset parameter");
            }
        }

        /// <summary>
        /// Follows the offset handler: Scale changes and the host is marked dirty only when the
        /// text parses as a double, such as "2.5"; otherwise an error message is shown.
        /// </summary>
        private void scaleTextBox_Validated(object sender, EventArgs e)
        {
            Control theIssue = null;
            try
            {
                theIssue = scaleTextBox;
                Scale = double.Parse(scaleTextBox.Text);
                mInHost.SetDirty();
                theIssue = null;
            }
            catch (Exception ex)
            {
                if (theIssue != null) Sysout.FlashControl(theIssue);
                Sysout.Get().DisplayUserMessage(Base.EMessageSeverity.kError, EDUMOptions.edumCOk, "Error: " + ex.Message + "\n\nYou must correct this error before moving on", "Data error in Scale parameter");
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

        public override String AdjustUnit(String inOriginalUnit)
        {
            if (Unit != null)
            {
                return Unit;
            }
            return base.AdjustUnit(inOriginalUnit);
        }
        #endregion


        /// <summary>
        /// Calls on the same instance are serialized on filterSync, one buffer at a time.
        /// </summary>
        public override void FilterData(float[] rawData, SignalCache.CacheEntry ceDest)
        {
            lock (filterSync)
            {
                ProcessBuffer(rawData, ceDest);
            }
        }
        protected void ProcessBuffer(float[] rawData, SignalCache.CacheEntry filteredCe)
        {
            // The loop stops at the shorter of the two arrays, so extra input samples are dropped
            // and extra output slots are not written. For example, Scale 2, Offset 1 and an input
            // of 3 give 7.
            for (int i = 0; i < rawData.Length && i < filteredCe.Data.Length; i++)
            {
                filteredCe.Data[i] = (float)(Offset + Scale * rawData[i]);
            }
        }

        /// <summary>
        /// Builds the group box with a read-only caption, two labels and two text boxes;
        /// DisplayParametersUI places only uiTopControl in the host panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiTopControl = new System.Windows.Forms.GroupBox();
            this.offsetTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.scaleTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.uiTopControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiTopControl
            // 
            this.uiTopControl.Controls.Add(this.offsetTextBox);
            this.uiTopControl.Controls.Add(this.label2);
            this.uiTopControl.Controls.Add(this.scaleTextBox);
            this.uiTopControl.Controls.Add(this.label1);
            this.uiTopControl.Controls.Add(this.textBox1);
            this.uiTopControl.Location = new System.Drawing.Point(181, 90);
            this.uiTopControl.Name = "uiTopControl";
            this.uiTopControl.Size = new System.Drawing.Size(166, 174);
            this.uiTopControl.TabIndex = 2;
            this.uiTopControl.TabStop = false;
            this.uiTopControl.Text = "Scale Offset";
            // 
            // offsetTextBox
            // 
            this.offsetTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.offsetTextBox.Location = new System.Drawing.Point(85, 121);
            this.offsetTextBox.Name = "offsetTextBox";
            this.offsetTextBox.Size = new System.Drawing.Size(75, 22);
            this.offsetTextBox.TabIndex = 6;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 121);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(46, 17);
            this.label2.TabIndex = 5;
            this.label2.Text = "Offset";
            // 
            // scaleTextBox
            // 
            this.scaleTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.scaleTextBox.Location = new System.Drawing.Point(85, 82);
            this.scaleTextBox.Name = "scaleTextBox";
            this.scaleTextBox.Size = new System.Drawing.Size(75, 22);
            this.scaleTextBox.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 82);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 17);
            this.label1.TabIndex = 3;
            this.label1.Text = "Scale";
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(6, 32);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(154, 43);
            this.textBox1.TabIndex = 1;
            this.textBox1.Text = "Apply a scale and offset to the signal";
            this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // FilterScaleOffset
            // 
            this.Controls.Add(this.uiTopControl);
            this.uiTopControl.ResumeLayout(false);
            this.uiTopControl.PerformLayout();
            this.ResumeLayout(false);

        }

    }

}
