/*
 * Exposes a video edge-enhance filter as a configurable block that keeps its settings in three
 * fields and applies them to native filter objects when playback is prepared. PrepForRun checks
 * whether the block sits in the input filter stack. If it does, it adds the filter to each video
 * channel's capture, and otherwise to each channel's player. It then looks up the created
 * sub-object and pushes the stored settings into it. The property setters and the UI handlers
 * update the stored values and, once an instance exists, also update that live instance.
 */
using System;
using Base;
using System.Windows.Forms;
using System.Drawing;
using Interop.LMVAutoIntLib;
using Interop.LMVEgHncLib;
using Interop.LTMMLib;
using Utilities;
using DF;
using SignalCache = DF.SignalCache;

namespace EW4App
{
    [CompanyInfoAttribute(Name = "Evrelix, Inc.", Url = "www.Evrelix.com")]
    public class FilterEdgeEnhance : DFFilterBase, IEMGSnapIn
    {
        /// <summary>
        /// Overwritten by each successful AddFilter call in PrepForRun, so after a multi-channel
        /// run it holds the index from the last channel that loaded the filter.
        /// </summary>
        private int mFilterIndex = 0;
        private LMVEdgEnh mFilterInstance = null;
        
        /// <summary>
        /// LongName is the name passed to AddFilter. DisplayName becomes the block's name.
        /// </summary>
        private SnapInDescription mDescription = new SnapInDescription("Edge Enhance Filter", "LEAD Video Edge Enhance Filter", 1);

        private bool mEnableFilter = true;
        private bool mEnableMultiplier = true;
        
        public FilterEdgeEnhance()
        {
            this.mDescription.Icon = new Bitmap(64, 64);

            this.ReqChannelType = EDFChannelDataType.VIDEO;
            this.BlockName = mDescription.DisplayName;
        }

        // Based on output/input choice, add filter to one or other filter stack at time of playback

        SnapInDescription IEMGSnapIn.Description
        {
            get { return this.mDescription; }
        }

        public int FilterIndex
        {
            get { return mFilterIndex; }
            set { mFilterIndex = value; }
        }

        public LMVEdgEnh FilterInstance
        {
            get { return mFilterInstance; }
        }

        /// <summary>
        /// Before PrepForRun has created an instance, the setter only records the value.
        /// SetFilterParameters applies it later.
        /// </summary>
        public bool EnableFilter
        {
            get { return mEnableFilter; }
            set
            {
                mEnableFilter = value;
                if (mFilterInstance != null)
                    mFilterInstance.Enabled = value;
            }
        }

        public bool EnableMultiplier
        {
            get { return mEnableMultiplier; }
            set
            {
                mEnableMultiplier = value;
                if (mFilterInstance != null)
                    mFilterInstance.EnableMultiplier = value;
            }
        }

        public int MultiplierValue
        {
            get { return mMultiplierValue; }
            set
            {
                mMultiplierValue = value;
                if (mFilterInstance != null)
                    mFilterInstance.Multiplier = value;
            }
        }
        /// <summary>
        /// Order matters: SetParameters reads index 0 as the enable flag, 1 as the multiplier flag
        /// and 2 as the multiplier value.
        /// </summary>
        public override ObjectList GetParameters()
        {
            ObjectList retVal = new ObjectList();
            retVal.Add(this.EnableFilter);
            retVal.Add(this.EnableMultiplier);
            retVal.Add(this.MultiplierValue);
            return retVal;
        }

        public override void SetParameters(object inTopObj)
        {
            base.SetParameters(inTopObj);

            // A non-ObjectList argument makes topObjs null, so the indexing below throws. Wrong
            // element types throw InvalidCastException on the casts.
            ObjectList topObjs = inTopObj as ObjectList;
            this.EnableFilter = (bool)topObjs[0];
            this.EnableMultiplier = (bool)topObjs[1];
            this.MultiplierValue = (int)topObjs[2];
        }

        #region UI Controls

        private GroupBox uiTopControl;
        private CheckBox chkEnable;
        private CheckBox chkEnableMultiplier;
        private Label label1;
        private TextBox txtMultiplier;
        private int mMultiplierValue;

        private IParameterizedBlockUIHost mInHost = null;

        #endregion

        /// <summary>
        /// The controls are built only on the first call and reused on later ones. Assigning
        /// Checked and Text below fires the change handlers, which write the same values back
        /// through the properties.
        /// </summary>
        public override void DisplayParametersUI(IParameterizedBlockUIHost inHost)
        {
            mInHost = inHost;

            if (uiTopControl == null)
                InitializeComponent();

            mInHost.HostPanel.Controls.Clear();
            mInHost.HostPanel.Controls.Add(uiTopControl);
            uiTopControl.Dock = DockStyle.Fill;

            chkEnable.Checked = this.EnableFilter;
            chkEnableMultiplier.Checked = this.EnableMultiplier;
            txtMultiplier.Text = this.MultiplierValue.ToString();
        }

        public override void PrepForRun()
        {
            // Reference comparison with the controller's input stack. Any other owner stack is
            // treated as output and uses the channel's player.
            bool forInput = (this.OwnerStack == DFController.Get().DFInputFilterStackBlock);

            foreach (ChannelBase channel in this.InternalChannels(EDFChannelDataType.VIDEO))
            {
                // The cast throws if the channel's origin is not an AVInputBlockChannel.
                AVInputBlockChannel inChan = (AVInputBlockChannel)channel.OriginChannel;

                if (forInput)
                {
                    DFAVCapture cap = AVController.Get().GetCaptureForChannel(inChan);
                    this.mFilterIndex = cap.AddFilter(mDescription.LongName);
                    // -1 signals that the filter could not be added. The channel is skipped, so
                    // mFilterInstance keeps whatever a previous channel set and
                    // SetFilterParameters is not called for this one.
                    if (this.mFilterIndex == -1)
                    {
                        Sysout.Get().DisplayUserMessage(EMessageSeverity.kError, "Unable to load input deinterlace filter.");
                        continue;
                    }
                    // The sub-object id is the filter index offset by 512; for example, index 2
                    // gives 514. The as-cast yields null if the object is not an LMVEdgEnh.
                    this.mFilterInstance = cap.Capture.GetSubObject(512 + this.mFilterIndex) as LMVEdgEnh;
                }
                else
                {
                    DFAVPlayer play = AVController.Get().GetPlayerForChannel(inChan);
                    this.mFilterIndex = play.AddFilter(mDescription.LongName);
                    if (this.mFilterIndex == -1)
                    {
                        Sysout.Get().DisplayUserMessage(EMessageSeverity.kError, "Unable to load output deinterlace filter.");
                        continue;
                    }
                    this.mFilterInstance = play.Player.GetSubObject(512 + this.mFilterIndex) as LMVEdgEnh;
                }

                // Stored settings are pushed to each channel's new instance, so every camera's
                // filter starts with the user's values.
                this.SetFilterParameters();
            }
            
            base.PrepForRun();
        }

        /// <summary>
        /// Does nothing until PrepForRun has obtained an instance.
        /// </summary>
        private void SetFilterParameters()
        {
            if (mFilterInstance == null)
                return;

            mFilterInstance.Enabled = this.EnableFilter;
            mFilterInstance.EnableMultiplier = this.EnableMultiplier;
            mFilterInstance.Multiplier = this.MultiplierValue;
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
        /// Frames are not altered here. Each data user that has listeners is re-raised with the
        /// same channel, time range and zoom level, and data users without listeners are skipped.
        /// </summary>
        protected override void ProcessDataReady(ChannelDataSource sender, SignalCache.DataUser.DataReadyEventArgs e)
        {
            foreach (SignalCache.DataUser du in sender.DataUsers)
            {
                if (du.HasListeners())
                    du.RaiseDataReady(e.mChannel, e.mT1, e.mT2, e.mZoomLevel);
            }
        }

        #region UI initialization

        /// <summary>
        /// Adding uiTopControl to this block's own Controls is temporary. DisplayParametersUI moves
        /// it into the host panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiTopControl = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtMultiplier = new System.Windows.Forms.TextBox();
            this.chkEnableMultiplier = new System.Windows.Forms.CheckBox();
            this.chkEnable = new System.Windows.Forms.CheckBox();
            this.uiTopControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiTopControl
            // 
            this.uiTopControl.Controls.Add(this.label1);
            this.uiTopControl.Controls.Add(this.txtMultiplier);
            this.uiTopControl.Controls.Add(this.chkEnableMultiplier);
            this.uiTopControl.Controls.Add(this.chkEnable);
            this.uiTopControl.Location = new System.Drawing.Point(74, 56);
            this.uiTopControl.Name = "uiTopControl";
            this.uiTopControl.Size = new System.Drawing.Size(253, 123);
            this.uiTopControl.TabIndex = 0;
            this.uiTopControl.TabStop = false;
            this.uiTopControl.Text = "Edge Enhance filter";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 77);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(135, 17);
            this.label1.TabIndex = 3;
            this.label1.Text = "Multiplier (50-1000):";
            // 
            // txtMultiplier
            // 
            this.txtMultiplier.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.txtMultiplier.Location = new System.Drawing.Point(155, 77);
            this.txtMultiplier.Name = "txtMultiplier";
            this.txtMultiplier.Size = new System.Drawing.Size(81, 22);
            this.txtMultiplier.TabIndex = 2;
            this.txtMultiplier.TextChanged += new System.EventHandler(this.txtMultiplier_TextChanged);
            // 
            // chkEnableMultiplier
            // 
            this.chkEnableMultiplier.AutoSize = true;
            this.chkEnableMultiplier.Location = new System.Drawing.Point(20, 49);
            this.chkEnableMultiplier.Name = "chkEnableMultiplier";
            this.chkEnableMultiplier.Size = new System.Drawing.Size(134, 21);
            this.chkEnableMultiplier.TabIndex = 1;
            this.chkEnableMultiplier.Text = "Enable Multiplier";
            this.chkEnableMultiplier.UseVisualStyleBackColor = true;
            this.chkEnableMultiplier.CheckedChanged += new System.EventHandler(this.chkEnableMultiplier_CheckedChanged);
            // 
            // chkEnable
            // 
            this.chkEnable.AutoSize = true;
            this.chkEnable.Location = new System.Drawing.Point(20, 25);
            this.chkEnable.Name = "chkEnable";
            this.chkEnable.Size = new System.Drawing.Size(74, 21);
            this.chkEnable.TabIndex = 0;
            this.chkEnable.Text = "Enable";
            this.chkEnable.UseVisualStyleBackColor = true;
            this.chkEnable.CheckStateChanged += new System.EventHandler(this.chkEnable_CheckStateChanged);
            // 
            // FilterEdgeEnhance
            // 
            this.Controls.Add(this.uiTopControl);
            this.uiTopControl.ResumeLayout(false);
            this.uiTopControl.PerformLayout();
            this.ResumeLayout(false);
        }

        private void chkEnable_CheckStateChanged(object sender, EventArgs e)
        {
            this.EnableFilter = chkEnable.Checked;
        }

        private void chkEnableMultiplier_CheckedChanged(object sender, EventArgs e)
        {
            this.EnableMultiplier = chkEnableMultiplier.Checked;
        }

        /// <summary>
        /// Text that does not parse as an int is ignored, so the previous value stays. Parsed
        /// values are applied without checking the 50-1000 range shown on the label.
        /// </summary>
        private void txtMultiplier_TextChanged(object sender, EventArgs e)
        {
            int value;
            if (int.TryParse(txtMultiplier.Text, out value))
                this.MultiplierValue = value;
        }

        #endregion

        #region Debug

        static Logger logger = new Logger("FilterEdgeEnhance");
        
        #endregion
    }
}
