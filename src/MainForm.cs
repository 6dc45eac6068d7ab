/*
 * Runs the editor window. The user picks snap-ins, adds them to or removes them from the
 * controller's input and output filter stacks, edits the selected block, and starts or stops a
 * run. The sequencer builds the layout in InitPhase1 and fills the snap-in list in InitPhase2.
 * Selection lives in mSelected: a block's parameters are committed back to it whenever it loses
 * selection, is removed, or the test is saved. The nested plot listens to the data sources of the
 * last block's channels and keeps a rolling window of samples and camera spans for each channel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Base;
using DF;
using DF.SignalCache;

namespace EW4App
{
    /// <summary>
    /// The main window: the snap-in list, the two filter stacks, the selected block's parameters and the plot.
    /// </summary>
    public class MainForm : Form, IOwnedBySequencer, IParameterizedBlockUIHost
    {
        private static MainForm sInstance;
        private ListView mSnapInList;
        private ListBox mInputList;
        private ListBox mOutputList;
        private Panel mHostPanel;
        private PlotPanel mPlot;
        private DFFilterBase mSelected;
        /// <summary>
        /// Set while code changes list contents or selection itself, so the change handler ignores
        /// the events this raises.
        /// </summary>
        private bool mUpdating;
        /// <summary>
        /// Set by any stack edit and cleared only by Save. It adds the star to the title.
        /// </summary>
        private bool mDirty;

        public static MainForm Get()
        {
            // Created on first use. After that, every caller shares the one window.
            if (sInstance == null)
            {
                sInstance = new MainForm();
            }
            return sInstance;
        }

        public Control HostPanel
        {
            get { return mHostPanel; }
        }

        public bool Dirty
        {
            get { return mDirty; }
        }

        public void SetDirty()
        {
            mDirty = true;
            UpdateTitle();
        }

        public void InitPhase1(SequencerBase seq)
        {
            Size = new Size(1200, 850);
            mPlot = new PlotPanel();
            mPlot.Dock = DockStyle.Fill;
            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            top.Height = 370;
            mSnapInList = new ListView();
            mSnapInList.View = View.Details;
            mSnapInList.FullRowSelect = true;
            mSnapInList.MultiSelect = false;
            mSnapInList.HideSelection = false;
            mSnapInList.Columns.Add("Snap-in", 190);
            mSnapInList.Columns.Add("Company", 170);
            mSnapInList.Dock = DockStyle.Left;
            mSnapInList.Width = 385;
            mInputList = MakeStackList();
            mOutputList = MakeStackList();
            mHostPanel = new Panel();
            mHostPanel.Dock = DockStyle.Fill;
            // The last control added is docked first, so each group is added after the ones inside it.
            top.Controls.Add(MakeGroup("Block parameters", mHostPanel, DockStyle.Fill));
            top.Controls.Add(MakeGroup("Output stack", mOutputList, DockStyle.Left));
            top.Controls.Add(MakeGroup("Input stack", mInputList, DockStyle.Left));
            top.Controls.Add(mSnapInList);
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Top;
            buttons.Height = 36;
            // The controller is looked up at click time, so the click uses whatever stack it holds
            // then.
            AddButton(buttons, "Add to input stack", delegate { AddSelectedSnapIn(DFController.Get().DFInputFilterStackBlock); });
            AddButton(buttons, "Add to output stack", delegate { AddSelectedSnapIn(DFController.Get().DFOutputFilterStackBlock); });
            AddButton(buttons, "Remove block", delegate { RemoveSelectedBlock(); });
            AddButton(buttons, "Start", delegate { StartRun(); });
            AddButton(buttons, "Stop", delegate { DFController.Get().StopDF(); });
            AddButton(buttons, "Save", delegate { Save(); });
            Controls.Add(mPlot);
            Controls.Add(top);
            Controls.Add(buttons);
            UpdateTitle();
        }

        public void InitPhase2()
        {
            // The list stays empty unless PlugInManager.InitPhase1 has already filled its table.
            // Items are sorted by display name with ordinal comparison, not culture rules.
            List<ListViewItem> items = new List<ListViewItem>();
            foreach (KeyValuePair<Type, SnapInDescription> snapIn in PlugInManager.Get().SnapIns)
            {
                ListViewItem item = new ListViewItem(new string[] { snapIn.Value.DisplayName, PlugInManager.CompanyOf(snapIn.Key) });
                // The type is kept on the item so that a later add can create a snap-in from it.
                item.Tag = snapIn.Key;
                items.Add(item);
            }
            items.Sort((a, b) => string.CompareOrdinal(a.Text, b.Text));
            mSnapInList.Items.AddRange(items.ToArray());
        }

        public void InitPhase3()
        {
        }

        public void StartUpFirstTest()
        {
            DFController.Get().OpenTest(DB.Get().OpenNewestTest() as TestConfigurationData);
            RefreshStacks();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The run is stopped before the window closes.
            DFController.Get().StopDF();
            base.OnFormClosing(e);
        }

        private ListBox MakeStackList()
        {
            ListBox list = new ListBox();
            list.Dock = DockStyle.Fill;
            list.IntegralHeight = false;
            list.FormattingEnabled = true;
            // Items are the blocks themselves, so selection maps straight back to a block, while
            // the list shows BlockName.
            list.Format += delegate(object sender, ListControlConvertEventArgs e) { e.Value = ((DFFilterBase)e.ListItem).BlockName; };
            list.SelectedIndexChanged += OnStackSelectionChanged;
            return list;
        }

        private static GroupBox MakeGroup(string inText, Control inContent, DockStyle inDock)
        {
            GroupBox group = new GroupBox();
            group.Text = inText;
            group.Dock = inDock;
            group.Width = 200;
            group.Controls.Add(inContent);
            return group;
        }

        private static void AddButton(Control inParent, string inText, EventHandler inClick)
        {
            Button button = new Button();
            button.Text = inText;
            button.AutoSize = true;
            button.Click += inClick;
            inParent.Controls.Add(button);
        }

        private void UpdateTitle()
        {
            Text = "EW4App" + (mDirty ? " *" : "");
        }

        private void OnStackSelectionChanged(object sender, EventArgs e)
        {
            // Skipped while RefreshStacks refills the lists or while the other list is being
            // cleared. Otherwise those changes would reselect or deselect a block on their own.
            if (mUpdating)
            {
                return;
            }
            ListBox list = (ListBox)sender;
            ListBox other = (list == mInputList) ? mOutputList : mInputList;
            // Only one block across both stacks can be selected. Selecting in one list clears the
            // other without triggering a second SelectBlock(null).
            if (list.SelectedItem != null && other.SelectedItem != null)
            {
                mUpdating = true;
                other.ClearSelected();
                mUpdating = false;
            }
            SelectBlock(list.SelectedItem as DFFilterBase);
        }

        /// <summary>
        /// Commits the parameters of the block selected before, then shows the new block's panel.
        /// </summary>
        private void SelectBlock(DFFilterBase inBlock)
        {
            // Reselecting the same block would commit its parameters again and rebuild its panel,
            // so nothing happens instead.
            if (inBlock == mSelected)
            {
                return;
            }
            if (mSelected != null)
            {
                // The block's values are read back from its panel and written into it before the
                // panel's controls are thrown away.
                mSelected.SetParameters(mSelected.GetParameters());
                mHostPanel.Controls.Clear();
            }
            mSelected = inBlock;
            if (mSelected != null)
            {
                // The form passes itself as host, so the block's controls can go into the host
                // panel that was just cleared.
                mSelected.DisplayParametersUI(this);
            }
        }

        /// <summary>
        /// Lists the blocks of both stacks again, keeps the selection, and points the plot at the chain's end.
        /// </summary>
        private void RefreshStacks()
        {
            // Clearing and refilling the items raises selection changes. The flag keeps them from
            // committing or clearing the current block.
            mUpdating = true;
            FillStackList(mInputList, DFController.Get().DFInputFilterStackBlock);
            FillStackList(mOutputList, DFController.Get().DFOutputFilterStackBlock);
            mUpdating = false;
            // The plot is reattached after every stack change, because the end of the chain, and
            // so the channels it should listen to, can change.
            mPlot.Connect(DFController.Get().LastBlock.InternalChannelList);
        }

        private void FillStackList(ListBox inList, DFFilterStackBlock inStack)
        {
            inList.Items.Clear();
            inList.Items.AddRange(inStack.Filters.ToArray());
            // Selection is restored only in the stack that still contains the block. A removed
            // block, or one in the other stack, stays unselected here.
            if (mSelected != null && inStack.Filters.Contains(mSelected))
            {
                inList.SelectedItem = mSelected;
            }
        }

        private void AddSelectedSnapIn(DFFilterStackBlock inStack)
        {
            if (mSnapInList.SelectedItems.Count == 0)
            {
                return;
            }
            Type type = (Type)mSnapInList.SelectedItems[0].Tag;
            // CreateSnapIn matches by full name against the registered types, so the type from the
            // list item always resolves.
            DFFilterBase filter = PlugInManager.Get().CreateSnapIn(type.FullName);
            DFController.Get().AddFilter(inStack, filter);
            RefreshStacks();
            SetDirty();
        }

        private void RemoveSelectedBlock()
        {
            // The block is held locally because SelectBlock(null) sets mSelected to null. That
            // call also commits the block's parameters and clears its panel before the block
            // leaves the chain.
            DFFilterBase block = mSelected;
            if (block == null)
            {
                return;
            }
            SelectBlock(null);
            DFController.Get().RemoveFilter(block);
            RefreshStacks();
            SetDirty();
        }

        private void StartRun()
        {
            // InitDF runs first, so Connect reads LastBlock and the sample rate after it. The
            // plot's listeners are attached before StartDF is called.
            DFController.Get().InitDF();
            mPlot.Connect(DFController.Get().LastBlock.InternalChannelList);
            DFController.Get().StartDF();
        }

        private void Save()
        {
            if (mSelected != null)
            {
                // Edits still in the open panel are committed so the saved test includes them.
                mSelected.SetParameters(mSelected.GetParameters());
            }
            DFController.Get().SaveTest();
            mDirty = false;
            UpdateTitle();
        }

        /// <summary>
        /// Draws the newest seconds of each channel in its own strip: a signal with the events of its data source,
        /// a camera as the spans whose frames arrived.
        /// </summary>
        private class PlotPanel : Panel
        {
            /// <summary>
            /// mWindow is this many seconds of samples. At 1000 Hz the window is 5000 samples.
            /// </summary>
            private const double kSeconds = 5;
            private List<ChannelBase> mChannels = new List<ChannelBase>();
            /// <summary>
            /// Per channel, these hold the newest samples (mData), the T2 of the last accepted
            /// entry (mEnds), the [T1, T2] spans of entries without samples (mFrames), and the
            /// listener attached to its source (mUsers).
            /// </summary>
            private List<List<float>> mData = new List<List<float>>();
            private List<long> mEnds = new List<long>();
            private List<List<long[]>> mFrames = new List<List<long[]>>();
            private List<DataUser> mUsers = new List<DataUser>();
            private int mWindow = 1;

            public PlotPanel()
            {
                DoubleBuffered = true;
                ResizeRedraw = true;
                BackColor = Color.White;
            }

            /// <summary>
            /// Listens to the channels given, after leaving the data sources listened to before.
            /// </summary>
            public void Connect(ChannelList inChannels)
            {
                foreach (DataUser du in mUsers)
                {
                    // Listeners from the last Connect are detached from their sources first, so
                    // older channels stop calling into the plot.
                    du.Source.DataUsers.Remove(du);
                }
                mUsers.Clear();
                mChannels.Clear();
                mData.Clear();
                mEnds.Clear();
                mFrames.Clear();
                // At least 1, so the horizontal scale in OnPaint never divides by zero.
                mWindow = Math.Max(1, (int)(kSeconds * DFController.Get().SampleRate));
                foreach (ChannelBase chan in inChannels)
                {
                    if (chan.ChannelDataSource == null)
                    {
                        // Channels without a data source get no strip, so strip indices count only
                        // the channels kept.
                        continue;
                    }
                    int index = mChannels.Count;
                    mChannels.Add(chan);
                    mData.Add(new List<float>());
                    mEnds.Add(0);
                    mFrames.Add(new List<long[]>());
                    // The index is declared inside the loop, so each handler captures its own
                    // strip number.
                    mUsers.Add(chan.ChannelDataSource.AddListener((sender, e) => OnDataReady(index, sender, e)));
                }
                Invalidate();
            }

            private void OnDataReady(int inIndex, ChannelDataSource sender, DataUser.DataReadyEventArgs e)
            {
                CacheEntry ce = sender.FindCacheEntryAtTime((long)e.mT1);
                // Entries that are missing, still being computed, or ending at or before the last
                // accepted end are dropped. This ignores repeated or older blocks.
                if (ce == null || ce.IoPending || (long)ce.T2 <= mEnds[inIndex])
                {
                    return;
                }
                if (ce.Data == null)
                {
                    // An entry without samples is a camera frame, recorded as its span. Spans
                    // ending more than a window before the newest end are then dropped: with a
                    // window of 5000 and T2 12000, spans ending before 7000 go.
                    mFrames[inIndex].Add(new long[] { (long)ce.T1, (long)ce.T2 });
                    mFrames[inIndex].RemoveAll(span => span[1] < (long)ce.T2 - mWindow);
                }
                else
                {
                    List<float> data = mData[inIndex];
                    data.AddRange(ce.Data);
                    // The oldest samples are trimmed so at most one window is kept. The samples
                    // are treated as ending at the entry's T2.
                    if (data.Count > mWindow)
                    {
                        data.RemoveRange(0, data.Count - mWindow);
                    }
                }
                mEnds[inIndex] = (long)ce.T2;
                Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                if (mChannels.Count == 0)
                {
                    return;
                }
                Graphics g = e.Graphics;
                // Every strip shares one time axis that ends at the newest end across all
                // channels. With a window of 5000, a newest end of 3000 gives left 0, while 12000
                // gives left 7000.
                long left = Math.Max(mWindow, mEnds.Max()) - mWindow;
                float stripHeight = (float)ClientSize.Height / mChannels.Count;
                float xScale = (float)ClientSize.Width / mWindow;
                for (int i = 0; i < mChannels.Count; i++)
                {
                    ChannelDataSource cds = mChannels[i].ChannelDataSource;
                    List<float> data = mData[i];
                    float top = i * stripHeight;
                    float min = cds.MinY;
                    float max = cds.MaxY;
                    // Sources whose range is static and propagated use their own MinY and MaxY.
                    // Any other source is scaled to the samples currently buffered.
                    if (cds.MinMaxCalculationType != EMinMaxCalculation.eStaticPropagate)
                    {
                        min = data.Count > 0 ? data.Min() : 0;
                        max = data.Count > 0 ? data.Max() : 0;
                    }
                    // A flat range is widened by half a unit each way, so 2..2 becomes 1.5..2.5
                    // and the scale below never divides by zero.
                    if (max - min < 1e-6f)
                    {
                        min -= 0.5f;
                        max += 0.5f;
                    }
                    g.DrawLine(Pens.LightGray, 0, top, ClientSize.Width, top);
                    // Drawing is clipped to this strip, so events, spans and lines outside it are
                    // not shown.
                    g.SetClip(new RectangleF(0, top, ClientSize.Width, stripHeight));
                    FilterCDS fcds = cds as FilterCDS;
                    if (fcds != null)
                    {
                        // Only filter data sources carry events, and each event is drawn as a red
                        // line at its start.
                        foreach (EventOccurrence ev in fcds.Events)
                        {
                            float x = ((long)ev.Time - left) * xScale;
                            g.DrawLine(Pens.Red, x, top, x, top + stripHeight);
                        }
                    }
                    foreach (long[] span in mFrames[i])
                    {
                        g.FillRectangle(Brushes.LightSteelBlue, (span[0] - left) * xScale, top + 2, (span[1] - span[0]) * xScale - 1, stripHeight - 4);
                    }
                    // DrawLines needs at least two points.
                    if (data.Count > 1)
                    {
                        PointF[] points = new PointF[data.Count];
                        // The buffered samples end at this channel's last T2, so the first one
                        // sits that many samples earlier. The value max maps to 2 pixels below the
                        // strip's top and min to 2 pixels above its bottom.
                        long first = mEnds[i] - data.Count;
                        for (int k = 0; k < data.Count; k++)
                        {
                            points[k] = new PointF((first + k - left) * xScale,
                                top + 2 + (stripHeight - 4) * (max - data[k]) / (max - min));
                        }
                        g.DrawLines(Pens.Blue, points);
                    }
                    // Video channels have no unit or value range, so only their name is shown.
                    string label = (mChannels[i].DataType == EDFChannelDataType.VIDEO) ? mChannels[i].Name : mChannels[i].Name + " [" + mChannels[i].Unit + "]  " + min.ToString("G3") + " .. " + max.ToString("G3");
                    g.DrawString(label, Font, Brushes.Black, 2, top + 2);
                    g.ResetClip();
                }
            }
        }
    }
}
