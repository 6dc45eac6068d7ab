using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Base;
using DF;
using SignalCache = DF.SignalCache;
using Utilities;

namespace EW4App
{
    /// <summary>
    /// FilterEventGenerator class is a class that contains logic to generate
    /// events based on certain criteria.
    /// </summary>
    [CompanyInfo(Name = "Evrelix, Inc.", Url = "www.Evrelix.com")]
    public class FilterEventGenerator : DF.DFFilterBase, IEMGSnapIn
    {
        #region Private Data Members

        /// <summary>
        /// Logger Object
        /// </summary>
        private static Utilities.Logger logger = new Utilities.Logger("FilterEventGenerator");

        /// <summary>
        /// Defines info about this class for serialization
        /// </summary>
        private SnapInDescription mDescription =
            new SnapInDescription("FilterEventGenerator", "Filter that generates events", 1);

        /// <summary>
        /// list of parameters for the filter
        /// </summary>
        private FilterEventGeneratorParamList mFilteredEventParams = new FilterEventGeneratorParamList();

        /// <summary>
        /// Indicator that we use AddEventsRaw instead of AddEvents
        /// </summary>
        private bool mAddEventsRaw = true;

        /// <summary>
        /// dummy param for testing DF - this is temporary...
        /// </summary>
        private string mDummyParam = "This is a test param for EventGenFilter";

        #endregion Private Data Members

        #region Private UI Fields

        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.ComboBox eventSelectorComboBox;
        private System.Windows.Forms.TextBox descriptionTextBox;
        private System.Windows.Forms.TabControl uiTopControl;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox v2TextBox;
        private System.Windows.Forms.TextBox v1TextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox descrEnterTextBox;
        private System.Windows.Forms.CheckBox hasDurationCheckBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox typeComboBox;
        private System.Windows.Forms.Button createEventButton;
        private IParameterizedBlockUIHost mInHost = null;

        #endregion Private UI Fields

        #region Public Constructor / Properties

        /// <summary>
        /// Initializes a new instance of the FilterEventGenerator class.
        /// </summary>
        public FilterEventGenerator()
        {
            mDescription.Icon = new Bitmap(64, 64);
            BlockName = mDescription.DisplayName;
        }

        /// <summary>
        /// Gets the description of the class
        /// </summary>
        SnapInDescription IEMGSnapIn.Description
        {
            get
            {
                return this.mDescription;
            }
        }

        /// <summary>
        /// Gets or sets the list of filter params
        /// </summary>
        public FilterEventGeneratorParamList FilteredEventParams
        {
            get
            {
                return mFilteredEventParams;
            }

            set
            {
                mFilteredEventParams = value;
            }
        }

        #endregion Public Constructor / Properties

        #region Public Behavior

        /// <summary>
        /// Method to get the parameters of the filter
        /// </summary>
        /// <returns>the params of the filter.</returns>
        public override ObjectList GetParameters()
        {
            ObjectList ret = new ObjectList();
            ret.Add(FilteredEventParams);
            ret.Add(mDummyParam);
            return ret;
        }

        /// <summary>
        /// Method to set the parameters of the filter
        /// </summary>
        /// <param name="inTopObj">The top params of the filter</param>
        public override void SetParameters(object inTopObj)
        {
            base.SetParameters(inTopObj);
            ObjectList inList = inTopObj as ObjectList;
            // The list is read by position, in the order GetParameters writes it: params first,
            // then the string.
            FilteredEventParams = inList[0] as FilterEventGeneratorParamList;
            mDummyParam = inList[1] as string;
        }

        #endregion Public Behavior

        #region Parameter Dialog box Handling

        /// <summary>
        /// Displays the UI to edit the parameters of the block.  While the UI is
        /// being display, make changes to the parameters.  When
        /// the block is unselected, the caller will make a call to SetParameters().
        /// </summary>
        /// <param name="inHost">the host display panel for the param UI</param>
        public override void DisplayParametersUI(IParameterizedBlockUIHost inHost)
        {
            mInHost = inHost;

            // The controls are built and the handler attached only the first time, so showing the
            // UI again doesn't wire the handler twice.
            if (this.uiTopControl == null)
            {
                InitializeComponent();
                eventSelectorComboBox.SelectedIndexChanged += new EventHandler(this.eventSelectorComboBox_SelectedIndexChanged);
            }
            mInHost.HostPanel.Controls.Clear();
            mInHost.HostPanel.Controls.Add(uiTopControl);
            uiTopControl.Dock = DockStyle.Fill;

            // Resetting the data source puts the type back on its first entry each time the UI is
            // shown.
            typeComboBox.DataSource = Enum.GetNames(typeof(EEventType));
            typeComboBox.SelectedIndex = 0;

            UpdateUIFromParameters();
        }

        /// <summary>
        /// when the params have been set in this object,
        /// update the param UI to reflect the current settings
        /// </summary>
        public override void UpdateUIFromParameters()
        {
            base.UpdateUIFromParameters();
            UpdateEDComboList();
            v1TextBox.Text = "0.0";
            v2TextBox.Text = "0.0";
        }

        /// <summary>
        /// Update the ED Combo Box with all the event definitions
        /// </summary>
        private void UpdateEDComboList()
        {
            this.eventSelectorComboBox.Items.Clear();
            this.eventSelectorComboBox.Items.Add("None");
            foreach (EventDefinition en in DFController.Get().EDList)
            {
                this.eventSelectorComboBox.Items.Add(en);
            }
            // With no params the selection is left as it is; otherwise the first param's
            // definition is selected when the controller still knows it, or else "None".
            if (this.FilteredEventParams.Count > 0)
            {
                EventDefinition ed = DFController.Get().MatchED(this.FilteredEventParams[0].EventDef);

                if (ed != null)
                {
                    this.eventSelectorComboBox.SelectedItem = ed;
                }
                else
                {
                    this.eventSelectorComboBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// method to handle changes in event definition list
        /// </summary>
        /// <param name="sender">combo box sending the event</param>
        /// <param name="e">event args</param>
        private void eventSelectorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = eventSelectorComboBox.SelectedIndex;
            // Choosing "None", or clearing the selection, leaves the current params unchanged.
            if (index <= 0)
            {
                return;
            }

            // The index is shifted by one because entry 0 is "None" and the rest follow EDList in
            // order.
            EventDefinition sourceED = DFController.Get().EDList[index - 1];
            this.descriptionTextBox.Text = sourceED.Description;
            this.descriptionTextBox.WordWrap = true;

            // Showing the panel selects the first param's definition again; those params keep
            // their connected channels.
            if (this.FilteredEventParams.Count > 0 && DFController.Get().MatchED(this.FilteredEventParams[0].EventDef) == sourceED)
            {
                return;
            }

            // Choosing another definition replaces every param with one that has no CDP, so it
            // binds to any connected channel.
            this.FilteredEventParams = new FilterEventGeneratorParamList();
            this.FilteredEventParams.Add(new FilterEventGeneratorParam(sourceED));
        }

        /// <summary>
        /// method to handle button to create a new event type
        /// </summary>
        /// <param name="sender">Button causing the click</param>
        /// <param name="e">Event parameters</param>
        private void createEventButton_Click(object sender, EventArgs e)
        {
            // The enum value is taken from the combo index; this relies on the combo listing
            // Enum.GetNames in declaration order with values counting up from zero.
            EEventType eventType = (EEventType)(typeComboBox.SelectedIndex);
            Control control = null;
            string name = "";
            string descr = "";
            float v1 = 0.0f;
            float v2 = 0.0f;

            try
            {
                // control always points at the field being checked, so the catch can flash the
                // input that failed.
                control = typeComboBox;
                if (eventType == EEventType.EEventType_None)
                {
                    throw new Exception("Please specify the event type");
                }

                eventType = (EEventType)(typeComboBox.SelectedIndex);

                control = nameTextBox;
                if (nameTextBox.Text == "")
                {
                    throw new Exception("Please specify a non-blank event name");
                }

                if (DFController.Get().EDList.Contains(nameTextBox.Text))
                {
                    throw new Exception("Name already used. Please specify a unique event name");
                }

                name = nameTextBox.Text;
                descr = descrEnterTextBox.Text;
                control = v1TextBox;
                // float.Parse throws on blank or malformed text, and the catch reports that like
                // any other validation error.
                v1 = float.Parse(v1TextBox.Text);
                control = v2TextBox;
                v2 = float.Parse(v2TextBox.Text);
                // Cleared after the last check so a later exception flashes no control.
                control = null;
            }
            catch (Exception ex)
            {
                if (control != null)
                {
                    Sysout.FlashControl(control);
                }

                Sysout.Get().DisplayUserMessage(
                    EMessageSeverity.kError,
                    EDUMOptions.edumCOk,
                    "Event definition error: " + ex.Message + "\n\nYou must correct this error before moving on",
                    "Data error event definition parameters");
                return;
            }

            // Ok to create new event
            EventDefinition newDef= new EventDefinition(eventType, hasDurationCheckBox.Checked, name, descr, v1, v2);

            // The definition goes to the controller and, if a test is open, to that test's
            // definition list as well.
            DFController.Get().AddUniqueEventDefinition(newDef);
            if (DFController.Get().CurrentTest != null)
            {
               DFController.Get().CurrentTest.TCD.EventDefinitionList.Add(newDef);
            }

            mInHost.SetDirty();
            this.UpdateEDComboList();
            this.uiTopControl.SelectTab(0);
            // The new definition was added last, so picking the last item selects it and through
            // the index handler makes it this block's only param.
            this.eventSelectorComboBox.SelectedIndex = this.eventSelectorComboBox.Items.Count - 1;
        }

        #endregion Parameter Dialog box Handling

        #region Connection Override

        /// <summary>
        /// Method to connect a channel to the current filter block.
        /// Called by DF Controller when a block has been selected as input to this block.
        /// </summary>
        /// <param name="inFromChan">ChannelBase to connect.</param>
        /// <param name="inCDP">ChannelDataPath that was selected</param>
        public override void ConnectInputChannel(DF.ChannelBase inFromChan, DF.ChannelDataPath inCDP)
        {
            base.ConnectInputChannel(inFromChan, inCDP);

            // we want to associate all the event definitions with the channels
            // Get the event params associated with the CDP or all params if the CDP is null
            foreach (FilterEventGeneratorParam fegp in this.FilteredEventParams)
            {
                // The output channel is the one mapped to this input, so each param monitors the
                // input and writes to its paired output.
                ChannelBase outChan = this.InternalChannelList[this.ChannelMapping.FindGivenLeft(inFromChan).mOutChanName];
                fegp.ConnectChansForCDP(inCDP, inFromChan, outChan);
            }
        }

        #endregion Connection Override

        #region DF Overrides

        /// <summary>
        /// Method to prepare data flow for running a test
        /// Called internally before a test begins.
        /// Called by controller when InitDF() is called.
        /// </summary>
        public override void PrepForRun()
        {
            base.PrepForRun();

            // make sure the ed defintions there
            foreach (FilterEventGeneratorParam fegp in this.FilteredEventParams)
            {
                // Definitions loaded with saved params are put back into the controller's list
                // before a run so they can be matched and displayed.
                if (!DFController.Get().EDList.Contains(fegp.EventDef))
                {
                    DFController.Get().EDList.Add(fegp.EventDef);
                }
            }

            if (OwnerStack == DFController.Get().DFOutputFilterStackBlock)
            {
                mAddEventsRaw = false;
            }
        }

        /// <summary>
        /// Method to start data flow for running a test.
        /// Called by controller when StartDF() is called.
        /// </summary>
        public override void StartDF()
        {
            base.StartDF();
        }

        /// <summary>
        /// Method to stop data flow for running a test.
        /// Called by controller when StopDF() is called.
        /// </summary>
        public override void StopDF()
        {
            base.StopDF();
        }

        /// <summary>
        /// Process the time availability
        /// </summary>
        /// <param name="sender">Who sent the time?</param>
        /// <param name="e">THe time available event args</param>
        protected override void ProcessTimeAvailable(ChannelDataSource sender, ChannelDataSource.TimeAvailableEventArgs e)
        {
            base.ProcessTimeAvailable(sender, e);
        }

        /// <summary>
        /// Respond to a DataReady event
        /// </summary>
        /// <param name="sender">originator of the event</param>
        /// <param name="e">The DataReady event args</param>
        protected override void ProcessDataReady(DF.ChannelDataSource sender, DF.SignalCache.DataUser.DataReadyEventArgs e)
        {
            DF.SignalCache.CacheEntry ce = null;

            ChannelPair cp = this.ChannelMapping.FindGivenCDS(sender);

            if (cp == null)
            {
                // When the sender isn't mapped as a data source, the pair is looked up by the
                // input channel instead; cp must be found one way or the other.
                cp = this.ChannelMapping.FindGivenLeft(e.mChannel);
            }

            ChannelBase filteredChannel = this.InternalChannelList[cp.mOutChanName];
            List<ChannelBase> outChans = new List<ChannelBase>();
            EventDefinitionList eds = new EventDefinitionList();
            FilterEventGeneratorParamList fegpList = new FilterEventGeneratorParamList();

            // get the list of event definitions that monitor this channel - put them in an event Definition array
            foreach (FilterEventGeneratorParam fegp in this.FilteredEventParams)
            {
                // Only params whose monitor channel is the one that produced the data take part in
                // this pass.
                if (fegp.MonitorChannel == e.mChannel)
                {
                    outChans.Add(fegp.OutputChannel);
                    eds.Add(fegp.EventDef);
                    fegpList.Add(fegp);
                }
            }

            FilterCDS filteredCDS = (FilterCDS)filteredChannel.LocalChannelDataSource;

            List<FilterCDS> filterCDSList = new List<FilterCDS>();
            foreach (ChannelBase cb in outChans)
            {
                filterCDSList.Add((FilterCDS)cb.LocalChannelDataSource);
            }

            ce = filteredCDS.FindCacheEntryAtTime(e.mT1, e.mZoomLevel);
            if (ce == null)
            {
                return;
            }

            // The LRU number takes the manager's next counter value, marking this entry as most
            // recently used.
            ce.mLRUNumber = this.CacheManager.mCacheEntryIndex++;

            // Is the cache entry already filled?
            if ((ce.IoPending == false) && (ce.Data != null))
            {
                ce.mLocked = false;

                // just be sure we handle the pass thru case
                foreach (SignalCache.DataUser du in filteredCDS.DataUsers)
                {
                    du.RaiseDataReady(ce);
                }

                return;
            }

            // see if data has already been allocated for this cache entry - if now reallocate it and set the sample count pieces
            if (ce.Data == null)
            {
                // Samples are counted from the entry's time span, one per sample time unit; for
                // example T1 = 1000 and T2 = 1500 gives 500 samples.
                ce.NumSamples = (int)(ce.T2 - ce.T1);
                ce.Data = new float[ce.NumSamples];
            }

            // We are good. The cache entry that we want to process is available now.
            SampleTime t1 = new SampleTime(ce.T1);
            SampleTime t2 = new SampleTime(ce.T2);
            SampleTime deltaHistory = new SampleTime(0);

            // get the maximum history requirement if compound event types is present
            foreach (EventDefinition ed in eds)
            {
                // The window is extended back by the largest history any monitored definition
                // needs, so one buffer serves all of them.
                deltaHistory = SampleTime.Max(deltaHistory, ed.RequiredDataHistory);
            }

            // - can't start in the past before the data we have for the original channel
            t1 -= deltaHistory;
            // History can't reach back before the controller's first available time, so the extra
            // window may be shorter than every definition asked for.
            t1 = SampleTime.Max(t1, DFController.Get().FirstAvailableTime);
            // deltaHistory is recomputed after clamping, so it holds the history actually
            // available. Example: ce.T1 = 1000, required history 300, first available time 800
            // gives t1 = 800 and deltaHistory = 200.
            deltaHistory = ce.T1 - t1;

            SampleTime startTime = new SampleTime(t1);
            // rawData spans the history-extended window, from the clamped t1 up to the cache
            // entry's end.
            float[] rawData = new float[(long)(t2 - t1)];
            SampleTime minT1 = new SampleTime(Int32.MaxValue);
            SampleTime maxT2 = new SampleTime(System.Int32.MinValue);
            int sizeCopied = 0;
            bool moreData = false;
            DF.SignalCache.CacheEntry sourceCe = null;

            // Loop through until we have all the underlying data we need for the filtering.
            // We may have to loop a couple of times to get the data.
            // Saves data copy which is important because filtering is in the critical path.
            do
            {
                moreData = sender.GetData(t1, t2, e.mZoomLevel, ref sourceCe);
                if (sourceCe == null || sourceCe.Data == null || sourceCe.IoPending == true)
                {
                    break;
                }

                minT1 = (sourceCe.T1 < minT1) ? sourceCe.T1 : minT1;
                maxT2 = (sourceCe.T2 > maxT2) ? sourceCe.T2 : maxT2;

                // The copy starts at t1's offset inside the source entry and runs to that entry's
                // end, so each round appends the next contiguous slice of rawData; sizeCopied
                // tracks where the next slice lands. Example: t1 = 100, source entry 80..150
                // copies 50 samples from source index 20 into rawData[0..49].
                Array.Copy(sourceCe.Data, (long)(t1 - sourceCe.T1), rawData, sizeCopied, (long)(sourceCe.T2 - t1));
                sizeCopied += (int)(sourceCe.T2 - t1);  // for next round
                // The next request starts where this source entry ended, and the end stays at the
                // cache entry's end, which rawData was sized to.
                t1 = sourceCe.T2;
            }
            while (moreData == true);

            // Now those more complicated calculations
            if (minT1 <= ce.T1 && maxT2 >= ce.T2)
            {
                // copy the filtered result into the output buffer
                // We are using length here rather than the consistently named NumSamples
                // because the arrays in CacheEntry.Data are padded for efficient block copies.
                System.Array.Copy(rawData, (long)deltaHistory, ce.Data, 0, rawData.Length - (long)deltaHistory);
                for (int i = 0; i < filterCDSList.Count; i++)
                {
                    // The lists filterCDSList, eds and fegpList were filled in the same loop, so
                    // index i refers to the same param in all three.
                    this.ProcessEvents(startTime, rawData, filterCDSList[i], eds[i], fegpList[i], deltaHistory);
                }

                ce.IoPending = false;

                foreach (SignalCache.DataUser da in filteredCDS.DataUsers)
                {
                    da.RaiseDataReady(ce);
                }

                for (int i = 0; i < outChans.Count; i++)
                {
                    foreach (SignalCache.DataUser da in filterCDSList[i].DataUsers)
                    {
                        // Users already notified through the filtered channel are skipped, so each
                        // data user gets one DataReady per entry.
                        if (!filteredCDS.DataUsers.Contains(da))
                        {
                            da.RaiseDataReady(outChans[i], ce.T1, ce.T2, ce.Zoom);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// method to process events on a channel of data
        /// </summary>
        /// <param name="startTime">start time of the buffer</param>
        /// <param name="rawData">the data</param>
        /// <param name="outputCDSEvents">output CDS</param>
        /// <param name="ed">EventDefinition</param>
        /// <param name="inFegp">FilteredEventGeneratorParam</param>
        /// <param name="offset">valid offset into data at which to start looking to avoid reporting same event twice</param>
        protected void ProcessEvents(SampleTime startTime, float[] rawData, FilterCDS outputCDSEvents, EventDefinition ed, FilterEventGeneratorParam inFegp, SampleTime offset)
        {
            // The definition supplies the detector, which is given the buffer, an index and that
            // sample's absolute time, and returns null when no event is at that index.
            EventDefinition.EventAtDelegate d = ed.GetEventAtDelegate();

            EventOccurrence eo = null;
            // Scanning starts at offset so the history prefix, already scanned with the previous
            // buffer, doesn't report the same event twice.
            for (int i = (int)offset; i < rawData.Length; i++)
            {
                eo = d(rawData, i, startTime + i);

                // only 1 copy shell be made at this stage.
                // No need to keep a local copy even of a reference
                if (eo != null)
                {
                    inFegp.RaiseEventHappened(eo);
                    // mAddEventsRaw becomes false in PrepForRun when this block sits in the
                    // controller's output filter stack; otherwise events go in through
                    // AddEventRaw.
                    if (this.mAddEventsRaw)
                    {
                        outputCDSEvents.AddEventRaw(eo);
                    }
                    else
                    {
                        outputCDSEvents.AddEvent(eo);
                    }
                }
            }
        }
        #endregion DF Overrides

        #region InitializeComponent

        private void InitializeComponent()
        {
            this.descriptionTextBox = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.eventSelectorComboBox = new System.Windows.Forms.ComboBox();
            this.uiTopControl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.createEventButton = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.v2TextBox = new System.Windows.Forms.TextBox();
            this.v1TextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.descrEnterTextBox = new System.Windows.Forms.TextBox();
            this.hasDurationCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.typeComboBox = new System.Windows.Forms.ComboBox();
            this.uiTopControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            this.descriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.descriptionTextBox.Location = new System.Drawing.Point(30, 112);
            this.descriptionTextBox.Multiline = true;
            this.descriptionTextBox.Name = "descriptionTextBox";
            this.descriptionTextBox.ReadOnly = true;
            this.descriptionTextBox.Size = new System.Drawing.Size(224, 56);
            this.descriptionTextBox.TabIndex = 2;
            this.descriptionTextBox.Text = "Filter description for selected filter";
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(30, 16);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(224, 35);
            this.textBox1.TabIndex = 1;
            this.textBox1.Text = "Select class of events to generate";
            this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.eventSelectorComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.eventSelectorComboBox.FormattingEnabled = true;
            this.eventSelectorComboBox.Location = new System.Drawing.Point(30, 65);
            this.eventSelectorComboBox.Name = "eventSelectorComboBox";
            this.eventSelectorComboBox.Size = new System.Drawing.Size(224, 24);
            this.eventSelectorComboBox.TabIndex = 0;
            this.uiTopControl.Controls.Add(this.tabPage1);
            this.uiTopControl.Controls.Add(this.tabPage2);
            this.uiTopControl.Location = new System.Drawing.Point(15, 26);
            this.uiTopControl.Name = "uiTopControl";
            this.uiTopControl.SelectedIndex = 0;
            this.uiTopControl.Size = new System.Drawing.Size(324, 250);
            this.uiTopControl.TabIndex = 2;
            this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage1.Controls.Add(this.descriptionTextBox);
            this.tabPage1.Controls.Add(this.textBox1);
            this.tabPage1.Controls.Add(this.eventSelectorComboBox);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(316, 195);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Predefined Events";
            this.tabPage2.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage2.Controls.Add(this.createEventButton);
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.v2TextBox);
            this.tabPage2.Controls.Add(this.v1TextBox);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Controls.Add(this.nameTextBox);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Controls.Add(this.descrEnterTextBox);
            this.tabPage2.Controls.Add(this.hasDurationCheckBox);
            this.tabPage2.Controls.Add(this.label1);
            this.tabPage2.Controls.Add(this.typeComboBox);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(316, 221);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Create custom Event";
            this.createEventButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.createEventButton.Location = new System.Drawing.Point(153, 161);
            this.createEventButton.Name = "createEventButton";
            this.createEventButton.Size = new System.Drawing.Size(148, 27);
            this.createEventButton.TabIndex = 6;
            this.createEventButton.Text = "Create Event";
            this.createEventButton.UseVisualStyleBackColor = true;
            this.createEventButton.Click += new System.EventHandler(this.createEventButton_Click);
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 124);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(25, 17);
            this.label5.TabIndex = 10;
            this.label5.Text = "V2";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 99);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(25, 17);
            this.label4.TabIndex = 9;
            this.label4.Text = "V1";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.v2TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.v2TextBox.Location = new System.Drawing.Point(110, 124);
            this.v2TextBox.Name = "v2TextBox";
            this.v2TextBox.Size = new System.Drawing.Size(71, 22);
            this.v2TextBox.TabIndex = 4;
            this.v1TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.v1TextBox.Location = new System.Drawing.Point(110, 96);
            this.v1TextBox.Name = "v1TextBox";
            this.v1TextBox.Size = new System.Drawing.Size(71, 22);
            this.v1TextBox.TabIndex = 3;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 40);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(45, 17);
            this.label3.TabIndex = 11;
            this.label3.Text = "Name";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.nameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.nameTextBox.Location = new System.Drawing.Point(108, 40);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(193, 22);
            this.nameTextBox.TabIndex = 1;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 68);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(79, 17);
            this.label2.TabIndex = 4;
            this.label2.Text = "Description";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.descrEnterTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.descrEnterTextBox.Location = new System.Drawing.Point(108, 68);
            this.descrEnterTextBox.Name = "descrEnterTextBox";
            this.descrEnterTextBox.Size = new System.Drawing.Size(193, 22);
            this.descrEnterTextBox.TabIndex = 2;
            this.hasDurationCheckBox.AutoSize = true;
            this.hasDurationCheckBox.Location = new System.Drawing.Point(9, 161);
            this.hasDurationCheckBox.Name = "hasDurationCheckBox";
            this.hasDurationCheckBox.Size = new System.Drawing.Size(113, 21);
            this.hasDurationCheckBox.TabIndex = 5;
            this.hasDurationCheckBox.Text = "Has Duration";
            this.hasDurationCheckBox.UseVisualStyleBackColor = true;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 17);
            this.label1.TabIndex = 8;
            this.label1.Text = "Type";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.typeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.typeComboBox.FormattingEnabled = true;
            this.typeComboBox.Location = new System.Drawing.Point(108, 10);
            this.typeComboBox.Name = "typeComboBox";
            this.typeComboBox.Size = new System.Drawing.Size(193, 24);
            this.typeComboBox.TabIndex = 0;
            this.Controls.Add(this.uiTopControl);
            this.Size = new System.Drawing.Size(398, 356);
            this.uiTopControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }

    /// <summary>
    /// Each element of the FilterEventGeneratorParamList collection defines
    /// an event definition together with the channels it monitors and outputs to.
    /// </summary>
    [Serializable]
    public class FilterEventGeneratorParam
    {
        #region Event Handling Helpers

        /// <summary>
        /// local event args
        /// </summary>
        public class DataEventHappenedEventArgs
        {
            public ChannelBase EventChan;
            public EventOccurrence EventOcc;
        }

        /// <summary>
        /// delegate for event happened
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        public delegate void DataEventHappenedEvent(object sender, DataEventHappenedEventArgs e);

        /// <summary>
        /// Local event used to signify event happened
        /// </summary>
        public event DataEventHappenedEvent DataEventHappened;

        /// <summary>
        /// Helper to raise the data event even, sending event happened on the MonitorChannel
        /// along with the supplied event occurrence object
        /// </summary>
        /// <param name="inEo">The event occurrence</param>
        public void RaiseEventHappened(EventOccurrence inEo)
        {
            // Nothing is raised when there are no subscribers.
            if (DataEventHappened != null)
            {
                DataEventHappenedEventArgs dev = new DataEventHappenedEventArgs();
                dev.EventChan = MonitorChannel;
                dev.EventOcc = inEo;
                DataEventHappened(this, dev);
            }
        }

        #endregion Event Handling Helpers

        #region Private Data Members

        /// <summary>
        /// Channel to monitor for events, if appropriate
        /// </summary>
        [NonSerialized]
        private ChannelBase mMonitorChannel;

        /// <summary>
        /// Channel to output any data events, if allowed
        /// </summary>
        [NonSerialized]
        private ChannelBase mOutputChannel;

        /// <summary>
        /// EventDefinition belonging to the param
        /// </summary>
        private EventDefinition mEventDef;

        /// <summary>
        /// CDP that this param is called for
        /// </summary>
        [NonSerialized]
        private ChannelDataPath mCDP;

        #endregion Private Data Members

        #region Public Constructor / Properties

        /// <summary>
        /// private constructor for for use with custom definitions
        /// </summary>
        /// <param name="inChan">ChannelBase to set as in = out channel</param>
        /// <param name="inED">event def</param>
        private FilterEventGeneratorParam(ChannelBase inChan, EventDefinition inED) : this(inChan, inChan, inED)
        {
        }

        /// <summary>
        /// constructor for for use with custom definitions
        /// </summary>
        /// <param name="inED">event def</param>
        public FilterEventGeneratorParam(EventDefinition inED)
        {
            this.CDP = null;
            this.EventDef = inED;
        }

        /// <summary>
        /// constructor for for use with custom definitions with the specified CDP
        /// </summary>
        /// <param name="inCDP">CDP parent</param>
        /// <param name="inED">event def</param>
        public FilterEventGeneratorParam(ChannelDataPath inCDP, EventDefinition inED)
        {
            this.CDP = inCDP;
            this.EventDef = inED;
        }

        /// <summary>
        /// Initializes a new instance of the FilterEventGeneratorParam class.
        /// </summary>
        /// <param name="inChanMonitor">Channel to monitor for events, if appropriate</param>
        /// <param name="inChanOut">Channel to output any data events, if allowed</param>
        /// <param name="inED">Event definition</param>
        private FilterEventGeneratorParam(ChannelBase inChanMonitor, ChannelBase inChanOut, EventDefinition inED)
        {
            MonitorChannel = inChanMonitor;
            OutputChannel = inChanOut;
            EventDef = inED;
        }

        /// <summary>
        /// Method to connect channels following a channel connection via DF
        /// </summary>
        /// <param name="inCDP">The cdp that was connected</param>
        /// <param name="inChan">new input chan</param>
        /// <param name="outChan">corresponding output channel</param>
        public void ConnectChansForCDP(ChannelDataPath inCDP, ChannelBase inChan, ChannelBase outChan)
        {
            // A param with no CDP accepts any connection; one with a CDP only rebinds for that
            // path.
            if (this.CDP == inCDP || this.CDP == null)
            {
                this.MonitorChannel = inChan;
                this.OutputChannel = outChan;
            }
        }

        /// <summary>
        /// Gets or sets the channel to monitor
        /// </summary>
        public ChannelBase MonitorChannel
        {
            get
            {
                return this.mMonitorChannel;
            }

            set
            {
                this.mMonitorChannel = value;
            }
        }

        /// <summary>
        /// Gets or sets the channel to output data events
        /// </summary>
        public ChannelBase OutputChannel
        {
            get
            {
                return this.mOutputChannel;
            }

            set
            {
                this.mOutputChannel = value;
            }
        }

        /// <summary>
        /// Gets or sets the event definition
        /// </summary>
        public EventDefinition EventDef
        {
            get
            {
                return this.mEventDef;
            }

            set
            {
                this.mEventDef = value;
            }
        }

        /// <summary>
        /// Gets or sets the parent cdp (doesn't really need to be serialized)
        /// </summary>
        public ChannelDataPath CDP
        {
            get
            {
                return this.mCDP;
            }

            set
            {
                this.mCDP = value;
            }
        }

        #endregion Public Constructor / Properties
    }

    /// <summary>
    /// Type-specific collection object.
    /// </summary>
    [Serializable]
    public class FilterEventGeneratorParamList : System.Collections.Generic.List<FilterEventGeneratorParam>
    {
    }
}
