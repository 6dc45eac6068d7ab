/*
 * Wraps an external video deinterlace filter control as a filter block for video channels, with
 * two settings: an enable flag and an automatic-deinterlace flag. Both settings live in fields and
 * are saved and restored as a two-item list, in the fixed order enable then auto, by GetParameters
 * and SetParameters. Each is bound to its own checkbox in the host panel and copied onto the live
 * filter object once one exists. PrepForRun adds the filter to each video channel's capture or
 * player graph, fetches the object by graph index and pushes both settings. Data-ready events are
 * forwarded unchanged to listening data users.
 */
using System;



using System.Drawing;
using System.Windows.Forms;

using DF;
using DF.SignalCache;

using Utilities;

using Base;

// Add a reference to the deinterlace type library (created by importing
// the lmvdint.ocx ActiveX control through the Add Reference dialog).
using Interop.LMVDeinterlaceLib;

namespace EW4App
{
    //***
    [CompanyInfo(Name = "Evrelix, Inc.", Url = "www.Evrelix.example")]
    public class FilterDeinterlace : DFFilterBase, IEMGSnapIn
    {
        //***
        // for the IEMGSnapIn interface...
        private SnapInDescription mDescription = new SnapInDescription("Video Deinterlace Filter","LEAD Video Deinterlace Filter (2.0)",1);

        /// <summary>
        /// Returns the one description object, carrying the icon the constructor sets.
        /// </summary>
        Base.SnapInDescription IEMGSnapIn.Description
        {
            get
            {
                return this.mDescription;
            }
        }

        /// <summary>
        /// Limits the block to video channels and names it from the description's display name; the
        /// icon is a blank 64 by 64 bitmap.
        /// </summary>
        public FilterDeinterlace()
        {
            this.mDescription.Icon = new Bitmap(64, 64);

            this.ReqChannelType = EDFChannelDataType.VIDEO;
            this.BlockName = this.mDescription.DisplayName;
        }

        //***
        // Filter specific methods/properties...
        private int mFilterIndex = 0;
        /// <summary>
        /// Holds the last channel's AddFilter result from PrepForRun, or -1 when that add failed;
        /// PrepForRun overwrites values set here.
        /// </summary>
        public int FilterIndex
        {
            get
            {
                return this.mFilterIndex;
            }
            set
            {
                this.mFilterIndex = value;
            }
        }

        /// <summary>
        /// Null until PrepForRun finds the filter; with several video channels only the last
        /// channel's instance is kept.
        /// </summary>
        private LMVDeinterlace mFilterInstance;
        public LMVDeinterlace FilterInstance
        {
            get
            {
                return this.mFilterInstance;
            }
        }

        /// <summary>
        /// Defaults to true; maps onto the instance's Enabled property.
        /// </summary>
        private bool mEnableFilter = true;
        public bool EnableFilter
        {
            get
            {
                return this.mEnableFilter;
            }
            // Without an instance the value is only stored until SetFilterParameters runs in
            // PrepForRun; with one it applies at once.
            set
            {
                this.mEnableFilter = value;
                if(this.mFilterInstance != null)
                    this.mFilterInstance.Enabled = value;
            }
        }

        /// <summary>
        /// Also defaults to true, and like EnableFilter it reaches a live instance immediately or
        /// waits for SetFilterParameters.
        /// </summary>
        private bool mAutoDeinterlace = true;
        public bool AutoDeinterlace
        {
            get
            {
                return this.mAutoDeinterlace;
            }
            set
            {
                this.mAutoDeinterlace = value;
                if(this.mFilterInstance != null)
                    this.mFilterInstance.AutoDeinterlace = value;
            }
        }

        //***
        //      For batch retrieval and setting of filter parameters
        public override Utilities.ObjectList GetParameters()
        {
            // Order is the contract: index 0 is the enable flag and index 1 the auto flag, the
            // positions SetParameters reads.
            Utilities.ObjectList returnList = new Utilities.ObjectList();

            returnList.Add(this.EnableFilter);
            returnList.Add(this.AutoDeinterlace);

            return returnList;
        }

        //***
        public override void SetParameters(object inTopObj)
        {
            base.SetParameters(inTopObj);

            // Needs an ObjectList with bools at both indices; a one-item list fails when index 1
            // is read. Both writes go through the properties, so a live filter follows them.
            Utilities.ObjectList paramList = inTopObj as ObjectList;
            this.EnableFilter = (bool)paramList[0];
            this.AutoDeinterlace = (bool)paramList[1];
        }

        //***
        private static Logger logger = new Logger("FilterDeinterlace");

        //***
        private IParameterizedBlockUIHost mInHost;

        /// <summary>
        /// Created on the first DisplayParametersUI call by InitializeComponent and reused after
        /// that.
        /// </summary>
        GroupBox uiTopControl = null;
        CheckBox chkEnable;
        CheckBox chkAutoDeinterlace;

        public override void DisplayParametersUI(IParameterizedBlockUIHost inHost)
        {
            this.mInHost = inHost;

            //***
            if(this.uiTopControl == null)
                this.InitializeComponent();

            // Clearing first leaves the group box as the panel's only control.
            this.mInHost.HostPanel.Controls.Clear();
            this.mInHost.HostPanel.Controls.Add(this.uiTopControl);
            this.uiTopControl.Dock = DockStyle.Fill;

            // Each assignment that changes a box fires its handler, which stores the same value
            // back through the matching property.
            this.chkEnable.Checked = this.EnableFilter;
            this.chkAutoDeinterlace.Checked = this.AutoDeinterlace;
        }

        #region **********************    IDFFilter and IDFInternals methods...
            
        /// <summary>
        /// Inserts the filter into the capture graph when this block sits on the input stack,
        /// otherwise into the player graph, then pushes both stored settings. Each video channel
        /// gets them as its filter is added; the index and instance kept are the last channel's.
        /// </summary>
        public override void PrepForRun()
        {
            // Input filter stack ownership selects the capture graph; any other owner uses the
            // channel's player.
            bool filterInput = (this.OwnerStack == DFController.Get().DFInputFilterStackBlock);

            //***
            foreach(ChannelBase channel in this.InternalChannels(EDFChannelDataType.VIDEO))
            {
                // Every video channel's origin must be an AVInputBlockChannel or the cast throws.
                AVInputBlockChannel origChan = (AVInputBlockChannel) channel.OriginChannel;

                if(filterInput)
                {
                    DFAVCapture avHandler = AVController.Get().GetCaptureForChannel(origChan);

                    // On -1 the user sees an error and mFilterInstance keeps its earlier value.
                    this.mFilterIndex = avHandler.AddFilter(mDescription.LongName);
                    if(this.mFilterIndex == -1)
                    {
                        Sysout.Get().DisplayUserMessage(EMessageSeverity.kError, "Unable to load input deinterlace filter.");
                    }
                    else
                    {
                        // The filter instance is reached at sub-object 512 plus the index returned
                        // by AddFilter, so index 2 maps to 514.
                        this.mFilterInstance = avHandler.Capture.GetSubObject(512 + this.mFilterIndex) as LMVDeinterlace;
                    }
                }
                else
                {
                    DFAVPlayer avHandler = AVController.Get().GetPlayerForChannel(origChan);

                    this.mFilterIndex = avHandler.AddFilter(mDescription.LongName);
                    if(this.mFilterIndex == -1)
                    {
                        Sysout.Get().DisplayUserMessage(EMessageSeverity.kError, "Unable to load output deinterlace filter.");
                    }
                    else
                    {
                        // The player side uses the same 512 offset as the capture side.
                        this.mFilterInstance = avHandler.Player.GetSubObject(512 + this.mFilterIndex) as LMVDeinterlace;
                    }
                }

                // Runs right after each channel's add, so each instance found gets both settings
                // before the reference moves on.
                this.SetFilterParameters();
            }

            //***
            base.PrepForRun();
        }

        /// <summary>
        /// Returns early with no instance; otherwise it sets Enabled and then AutoDeinterlace from
        /// the stored flags.
        /// </summary>
        private void SetFilterParameters()
        {
            if(this.mFilterInstance == null)
                return;

            this.mFilterInstance.Enabled = this.EnableFilter;
            this.mFilterInstance.AutoDeinterlace = this.AutoDeinterlace;
        }

        /// <summary>
        /// Start, stop and time notifications only defer to the base class.
        /// </summary>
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
        /// Skips the base call; each listening data user of the sender is re-notified with the same
        /// channel, time span and zoom level.
        /// </summary>
        protected override void ProcessDataReady(ChannelDataSource sender, DataUser.DataReadyEventArgs e)
        {
            foreach(DataUser dataUser in sender.DataUsers)
            {
                if(dataUser.HasListeners())
                    dataUser.RaiseDataReady(e.mChannel, e.mT1, e.mT2, e.mZoomLevel);
            }
        }
        #endregion

        #region **********************   designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiTopControl = new System.Windows.Forms.GroupBox();
            this.chkAutoDeinterlace = new System.Windows.Forms.CheckBox();
            this.chkEnable = new System.Windows.Forms.CheckBox();
            this.uiTopControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiTopControl
            // 
            this.uiTopControl.Controls.Add(this.chkAutoDeinterlace);
            this.uiTopControl.Controls.Add(this.chkEnable);
            this.uiTopControl.Location = new System.Drawing.Point(74, 56);
            this.uiTopControl.Name = "uiTopControl";
            this.uiTopControl.Size = new System.Drawing.Size(169, 92);
            this.uiTopControl.TabIndex = 0;
            this.uiTopControl.TabStop = false;
            this.uiTopControl.Text = "Deinterlace filter";
            // 
            // chkAutoDeinterlace
            // 
            this.chkAutoDeinterlace.AutoSize = true;
            this.chkAutoDeinterlace.Location = new System.Drawing.Point(20, 49);
            this.chkAutoDeinterlace.Name = "chkAutoDeinterlace";
            this.chkAutoDeinterlace.Size = new System.Drawing.Size(103, 17);
            this.chkAutoDeinterlace.TabIndex = 1;
            this.chkAutoDeinterlace.Text = "Auto deinterlace";
            this.chkAutoDeinterlace.UseVisualStyleBackColor = true;
            this.chkAutoDeinterlace.CheckedChanged += new System.EventHandler(this.chkAutoDeinterlace_CheckedChanged);
            // 
            // chkEnable
            // 
            this.chkEnable.AutoSize = true;
            this.chkEnable.Location = new System.Drawing.Point(20, 25);
            this.chkEnable.Name = "chkEnable";
            this.chkEnable.Size = new System.Drawing.Size(59, 17);
            this.chkEnable.TabIndex = 0;
            this.chkEnable.Text = "Enable";
            this.chkEnable.UseVisualStyleBackColor = true;
            this.chkEnable.CheckStateChanged += new System.EventHandler(this.chkEnable_CheckStateChanged);
            // 
            // FilterDeinterlace
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.uiTopControl);
            this.uiTopControl.ResumeLayout(false);
            this.uiTopControl.PerformLayout();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Routes every check-state change, including those from DisplayParametersUI, through
        /// EnableFilter.
        /// </summary>
        private void chkEnable_CheckStateChanged(object sender, EventArgs e)
        {
            this.EnableFilter = this.chkEnable.Checked;
        }
        /// <summary>
        /// Wired to CheckedChanged rather than CheckStateChanged; for a two-state checkbox both
        /// fire when Checked changes, and the value flows through AutoDeinterlace to any live
        /// filter.
        /// </summary>
        private void chkAutoDeinterlace_CheckedChanged(object sender, EventArgs e)
        {
            this.AutoDeinterlace = this.chkAutoDeinterlace.Checked;
        }
        #endregion
    }//class
}//namespace
