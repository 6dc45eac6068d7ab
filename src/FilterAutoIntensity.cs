/*
 * Wraps an external auto-intensity video filter control as a filter block for video channels, with
 * one setting: an enable flag. The flag is held in mEnableFilter. It round-trips as a one-item
 * list through GetParameters and SetParameters, is edited by a single checkbox placed in the host
 * panel, and is copied to the live filter object once one exists. PrepForRun creates that object:
 * it adds the filter to each video channel's capture or player graph, finds it by graph index and
 * pushes the stored flag. Data-ready events are forwarded to listening data users without change.
 */
using System;



using System.Drawing;
using System.Windows.Forms;

using DF;
using DF.SignalCache;

using Utilities;

using Base;

// Add a reference to the autointensity type library (created by importing
// the lmvautoint.ocx ActiveX control through the Add Reference dialog).
using Interop.LMVAutoIntLib;

namespace EW4App
{
    //***
    [CompanyInfo(Name = "Evrelix, Inc.", Url = "www.Evrelix.example")]
    public class FilterAutoIntensity : DFFilterBase, IEMGSnapIn
    {
        //***
        // for the IEMGSnapIn interface...
        private SnapInDescription mDescription = new SnapInDescription("AutoIntensity Filter","LEAD Video AutoInt Filter",1);

        /// <summary>
        /// Returns the one description object, whose icon the constructor fills in.
        /// </summary>
        Base.SnapInDescription IEMGSnapIn.Description
        {
            get
            {
                return this.mDescription;
            }
        }

        /// <summary>
        /// Requires video channels and takes the block name from the description's display name;
        /// the icon is a blank 64 by 64 bitmap.
        /// </summary>
        public FilterAutoIntensity()
        {
            this.mDescription.Icon = new Bitmap(64, 64);

            this.ReqChannelType = EDFChannelDataType.VIDEO;
            this.BlockName = this.mDescription.DisplayName;
        }

        //***
        // Filter specific methods/properties...
        private int mFilterIndex = 0;
        /// <summary>
        /// Reflects the index AddFilter returned for the last channel PrepForRun handled, -1 after
        /// a failed add; PrepForRun replaces any value set here.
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
        /// Null until PrepForRun locates the filter; with several video channels only the last
        /// channel's instance is kept.
        /// </summary>
        private LMVAutoInt mFilterInstance;
        public LMVAutoInt FilterInstance
        {
            get
            {
                return this.mFilterInstance;
            }
        }

        /// <summary>
        /// Starts true, so the filter runs unless switched off.
        /// </summary>
        private bool mEnableFilter = true;
        public bool EnableFilter
        {
            get
            {
                return this.mEnableFilter;
            }
            // Without an instance the flag is just stored, and SetFilterParameters applies it
            // during PrepForRun; with one, EnableAutoInt is updated immediately.
            set
            {
                this.mEnableFilter = value;
                if(this.mFilterInstance != null)
                    this.mFilterInstance.EnableAutoInt = value;
            }
        }

        //***
        //      For batch retrieval and setting of filter parameters
        public override Utilities.ObjectList GetParameters()
        {
            // A single entry, the enable flag at index 0; SetParameters reads the same position.
            Utilities.ObjectList returnList = new Utilities.ObjectList();

            returnList.Add(this.EnableFilter);

            return returnList;
        }

        //***
        public override void SetParameters(object inTopObj)
        {
            base.SetParameters(inTopObj);

            // Expects an ObjectList holding a bool at index 0; assigning through EnableFilter
            // keeps any live instance in step.
            Utilities.ObjectList paramList = inTopObj as ObjectList;
            this.EnableFilter = (bool)paramList[0];
        }

        //***
        private static Logger logger = new Logger("FilterAutoIntensity");

        //***
        private IParameterizedBlockUIHost mInHost;

        /// <summary>
        /// Created on the first DisplayParametersUI call by InitializeComponent and kept for later
        /// calls.
        /// </summary>
        GroupBox uiTopControl = null;
        CheckBox chkEnable;

        public override void DisplayParametersUI(IParameterizedBlockUIHost inHost)
        {
            this.mInHost = inHost;

            //***
            if(this.uiTopControl == null)
                this.InitializeComponent();

            // Emptying the host panel first makes this group box the only control shown there.
            this.mInHost.HostPanel.Controls.Clear();
            this.mInHost.HostPanel.Controls.Add(this.uiTopControl);
            this.uiTopControl.Dock = DockStyle.Fill;

            // A differing value fires the checkbox's change handler, which stores the same flag
            // back through EnableFilter.
            this.chkEnable.Checked = this.EnableFilter;
        }

        #region **********************    IDFFilter and IDFInternals methods...
            
        /// <summary>
        /// Inserts the filter into the capture graph when this block sits on the input stack,
        /// otherwise into the player graph, then pushes the stored settings. Each video channel
        /// gets them as its filter is added; the index and instance kept are the last channel's.
        /// </summary>
        public override void PrepForRun()
        {
            // Chooses the capture graph when this block belongs to the controller's input filter
            // stack, and the player graph for any other owner.
            bool filterInput = (this.OwnerStack == DFController.Get().DFInputFilterStackBlock);

            //***
            foreach(ChannelBase channel in this.InternalChannels(EDFChannelDataType.VIDEO))
            {
                // The origin of every video channel has to be an AVInputBlockChannel or the cast
                // throws.
                AVInputBlockChannel origChan = (AVInputBlockChannel) channel.OriginChannel;

                if(filterInput)
                {
                    DFAVCapture avHandler = AVController.Get().GetCaptureForChannel(origChan);

                    // A -1 here means the add failed: an error message is shown and the previous
                    // mFilterInstance is left in place.
                    this.mFilterIndex = avHandler.AddFilter(mDescription.LongName);
                    if(this.mFilterIndex == -1)
                    {
                        Sysout.Get().DisplayUserMessage(EMessageSeverity.kError, "Unable to load input AutoIntensity filter.");
                    }
                    else
                    {
                        // The filter instance is reached at sub-object 512 plus the index returned
                        // by AddFilter, so index 2 maps to 514.
                        this.mFilterInstance = avHandler.Capture.GetSubObject(512 + this.mFilterIndex) as LMVAutoInt;
                    }
                }
                else
                {
                    DFAVPlayer avHandler = AVController.Get().GetPlayerForChannel(origChan);

                    this.mFilterIndex = avHandler.AddFilter(mDescription.LongName);
                    if(this.mFilterIndex == -1)
                    {
                        Sysout.Get().DisplayUserMessage(EMessageSeverity.kError, "Unable to load output AutoIntensity filter.");
                    }
                    else
                    {
                        // The player side reaches its instance through the same 512 offset as the
                        // capture side.
                        this.mFilterInstance = avHandler.Player.GetSubObject(512 + this.mFilterIndex) as LMVAutoInt;
                    }
                }

                // Called per channel right after its add, so every instance found receives the
                // flag before the reference moves to the next channel.
                this.SetFilterParameters();
            }

            //***
            base.PrepForRun();
        }

        /// <summary>
        /// Returns early when no instance has been found yet.
        /// </summary>
        private void SetFilterParameters()
        {
            if(this.mFilterInstance == null)
                return;

            this.mFilterInstance.EnableAutoInt = this.EnableFilter;
        }

        /// <summary>
        /// These overrides only defer to the base class.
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
        /// Skips the base call; each listening data user of the sender gets data ready again with
        /// the original channel, time span and zoom level.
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
            this.chkEnable = new System.Windows.Forms.CheckBox();
            this.uiTopControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiTopControl
            // 
            this.uiTopControl.Controls.Add(this.chkEnable);
            this.uiTopControl.Location = new System.Drawing.Point(74, 56);
            this.uiTopControl.Name = "uiTopControl";
            this.uiTopControl.Size = new System.Drawing.Size(169, 70);
            this.uiTopControl.TabIndex = 0;
            this.uiTopControl.TabStop = false;
            this.uiTopControl.Text = "Auto Intensity filter";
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
            // FilterAutoIntensity
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.uiTopControl);
            this.uiTopControl.ResumeLayout(false);
            this.uiTopControl.PerformLayout();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Handles every check-state change, including those DisplayParametersUI triggers, and
        /// passes the value through EnableFilter to reach a live filter.
        /// </summary>
        private void chkEnable_CheckStateChanged(object sender, EventArgs e)
        {
            this.EnableFilter = this.chkEnable.Checked;
        }
        #endregion
    }//class
}//namespace
