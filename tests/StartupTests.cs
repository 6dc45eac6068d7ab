/*
 * Drives the whole program through its own window. Start runs the startup sequence once, guarded
 * by a static flag, then gives every test a freshly opened and saved test. Helpers find controls
 * by walking the control tree, click buttons by caption, select blocks in the stack lists so their
 * panels appear in HostPanel, and enter text by raising the field's Validated event. Answer closes
 * the modal box an action shows by polling open forms from a timer, so rejected input can be
 * asserted by the box's caption and text. Private fields of the plot, message box and filters are
 * read or set through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Base;
using DF;
using Utilities;
using Xunit;

namespace EW4App.Tests
{
    /// <summary>
    /// The program as Main starts it: splash, the sequencer's phases over the real objects, the main window.
    /// </summary>
    public class StartupTests
    {
        /// <summary>
        /// Set after the first start. Later calls skip the splash, the sequencer phases and showing
        /// the window, and reuse the form that MainForm.Get returns.
        /// </summary>
        private static bool sStarted;

        /// <summary>
        /// The message boxes that Answer has closed.
        /// </summary>
        private static int sBoxes;

        /// <summary>
        /// Starts the program once for all these tests; each test begins with a new empty test.
        /// </summary>
        private static MainForm Start()
        {
            if (!sStarted)
            {
                SplashScreen.ShowSplashScreen();
                // The sequencer type is looked up by name and built with a non-public constructor
                // allowed. Its three phases run in order before the main window starts its first
                // test.
                SequencerBase sequencer = (SequencerBase)Activator.CreateInstance(typeof(MainForm).Assembly.GetType("EW4App.AppSequencer"), true);
                sequencer.InitPhase1();
                sequencer.InitPhase2();
                sequencer.InitPhase3();
                SplashScreen.CloseForm();
                SplashScreen.CloseForm();
                MainForm.Get().StartUpFirstTest();
                MainForm.Get().Show();
                sStarted = true;
            }
            // Runs on every call: the controller is reset and a new test opened, then saved at
            // once. Pending window messages are processed so the panels and lists reflect the new
            // test before the test body runs.
            DFController.Get().InitPhase1(null);
            DFController.Get().OpenTest(null);
            Click("Save");
            Application.DoEvents();
            return MainForm.Get();
        }

        /// <summary>
        /// Walks depth first, yielding each matching child before anything inside it, so First
        /// picks the earliest match in that order. The parent itself is never yielded.
        /// </summary>
        private static IEnumerable<T> Find<T>(Control inParent) where T : Control
        {
            foreach (Control c in inParent.Controls)
            {
                if (c is T)
                {
                    yield return (T)c;
                }
                foreach (T inner in Find<T>(c))
                {
                    yield return inner;
                }
            }
        }

        private static void Click(string inButton)
        {
            // First throws when no button in the main window has that caption.
            Find<Button>(MainForm.Get()).First(b => b.Text == inButton).PerformClick();
        }

        /// <summary>
        /// The single list view has one item per snap-in, with its Tag holding the filter type. The
        /// selection is cleared first so only T's item is selected when the stack button is
        /// clicked. The block returned is the last T in the chain.
        /// </summary>
        private static T AddSnapIn<T>(string inButton) where T : DFFilterBase
        {
            ListView snapIns = Find<ListView>(MainForm.Get()).Single();
            snapIns.SelectedItems.Clear();
            snapIns.Items.Cast<ListViewItem>().Single(i => (Type)i.Tag == typeof(T)).Selected = true;
            Click(inButton);
            return (T)DFController.Get().Chain.Last(f => f is T);
        }

        private static void SelectBlock(DFFilterBase inBlock)
        {
            foreach (ListBox list in Find<ListBox>(MainForm.Get()))
            {
                // Lists that don't hold the block lose their selection, so only the list holding
                // it has one. The tests expect this to show that block's panel in HostPanel.
                list.SelectedItem = list.Items.Contains(inBlock) ? inBlock : null;
            }
        }

        private static T Field<T>(string inName) where T : Control
        {
            // Only the host panel is searched. Single throws when no control, or more than one,
            // has that name.
            return Find<T>(MainForm.Get().HostPanel).Single(c => c.Name == inName);
        }

        /// <summary>
        /// Runs the action, closing the message box it shows; returns that box's caption and text as
        /// "caption: text", or null when none was shown, and whether the field was flashed meanwhile.
        /// </summary>
        internal static string Answer(Action inAction, Control inField, out bool outFlashed)
        {
            // The field's colour before the action is the baseline, both for spotting a flash and
            // for knowing when the flash has ended.
            System.Drawing.Color normal = inField == null ? default(System.Drawing.Color) : inField.BackColor;
            bool flashed = false;
            // Overwritten on every tick that finds a modal form, so the last box seen is the one
            // returned. It stays null if no box appears.
            string message = null;
            // A Windows Forms timer ticks on the UI thread from whatever message loop is running,
            // including the loop of a modal box shown inside inAction. That is what lets this
            // handler run while inAction is blocked.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // Copied first because closing a form changes the open-forms collection while it
                // is being walked.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (form.Modal)
                    {
                        // Any tick that sees the colour away from the baseline marks the field as
                        // flashed.
                        flashed |= inField != null && inField.BackColor != normal;
                        // Mono's message box keeps its text in this field.
                        message = form.Text + ": " + form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                        // Closed once the field's flashing is over, as a user reading the message would.
                        if (inField == null || inField.BackColor == normal)
                        {
                            sBoxes++;
                            form.Close();
                        }
                    }
                }
            };
            timer.Start();
            inAction();
            // inAction has returned by here, so any box it showed has been closed; disposing stops
            // the polling.
            timer.Dispose();
            outFlashed = flashed;
            return message;
        }

        /// <summary>
        /// Enters text into the panel's field and leaves it; returns the message box shown, which is
        /// closed, and whether the field was flashed.
        /// </summary>
        private static string Enter(string inField, string inText, out bool outFlashed)
        {
            // Leaving the field is imitated by calling the protected OnValidated through
            // reflection, which raises Validated without moving focus. For example, entering "5"
            // as a simple mean's window size returns a box starting "Data error in filter window
            // parameter: ".
            TextBox box = Field<TextBox>(inField);
            box.Text = inText;
            return Answer(() => typeof(Control).GetMethod("OnValidated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty }), box, out outFlashed);
        }

        [Fact]
        public void StartListsEverySnapInOnceAndATestWithNoSavedFileStartsEmpty()
        {
            MainForm form = Start();
            // Saved test files are deleted first, so the EKG block added afterwards is never on
            // disk. An empty chain after StartUpFirstTest then shows that the current test was
            // replaced, not kept.
            foreach (string file in Directory.GetFiles(DB.Get().DataFolder, "Test_*.ew4"))
            {
                File.Delete(file);
            }
            AddSnapIn<FilterEKG>("Add to input stack");
            form.StartUpFirstTest();

            ListView snapIns = Find<ListView>(form).Single();
            // Every type in the program whose name starts with Filter and that derives from
            // DFFilterBase must appear exactly once in the list, matched by Tag. There are 20 such
            // types.
            Type[] filters = typeof(MainForm).Assembly.GetTypes().Where(t => t.Name.StartsWith("Filter") && t.IsSubclassOf(typeof(DFFilterBase))).ToArray();
            Assert.Equal(20, filters.Length);
            Assert.Equal(20, snapIns.Items.Count);
            foreach (Type filter in filters)
            {
                Assert.Single(snapIns.Items.Cast<ListViewItem>(), i => (Type)i.Tag == filter);
            }
            Assert.Contains(snapIns.Items.Cast<ListViewItem>(), i => i.Text == "FilterThreshold" && i.SubItems[1].Text == "Example Instruments, Inc.");
            Assert.Empty(DFController.Get().Chain);
            // A test started with no saved file is expected to have no blocks and six input
            // channels.
            Assert.Equal(6, DFController.Get().InputBlock.InternalChannelList.Count);
        }

        [Fact]
        public void ConfigureShowsThePanelRejectsBadValuesAndCommitsGoodOnes()
        {
            MainForm form = Start();
            FilterSimpleMean mean = AddSnapIn<FilterSimpleMean>("Add to input stack");
            FilterScaleOffset scale = AddSnapIn<FilterScaleOffset>("Add to output stack");
            Click("Save");

            SelectBlock(mean);
            Assert.Equal("Simple mean filter", form.HostPanel.Controls[0].Text);
            bool flashed;
            // A window of 5 is rejected with a box, leaving the width at 100 and the test clean. A
            // window of 50 is taken and marks the test dirty.
            Assert.StartsWith("Data error in filter window parameter: ", Enter("windowSizeTextBox", "5", out flashed));
            Assert.Equal(100, mean.WindowWidth);
            Assert.False(form.Dirty);
            Assert.Null(Enter("windowSizeTextBox", "50", out flashed));
            Assert.Equal(50, mean.WindowWidth);
            Assert.True(form.Dirty);

            SelectBlock(scale);
            Assert.Equal("Scale Offset", form.HostPanel.Controls[0].Text);
            // Text that isn't a number is rejected, the field flashes, and the scale keeps 1.0.
            Assert.StartsWith("Data error in Scale parameter: ", Enter("scaleTextBox", "two", out flashed));
            Assert.True(flashed);
            Assert.Equal(1.0, scale.Scale);
            Assert.Null(Enter("scaleTextBox", "3", out flashed));
            Assert.Equal(3.0, scale.Scale);

            // The scale block was selected last, so it is the one removed, and its panel goes with
            // it.
            Click("Remove block");
            Assert.Equal(new DFFilterBase[] { mean }, DFController.Get().Chain);
            Assert.Empty(form.HostPanel.Controls);
        }

        [Fact]
        public void APanelShownTwiceShowsOneErrorBoxForABadEntry()
        {
            Start();
            // The three blocks share one list, so each can be deselected by picking another and
            // then shown a second time.
            DFFilterBase[] filters = { AddSnapIn<FilterScaleOffset>("Add to input stack"), AddSnapIn<FilterSimpleMean>("Add to input stack"), AddSnapIn<FilterSlidingRMS>("Add to input stack") };
            foreach (DFFilterBase filter in filters)
            {
                SelectBlock(filter);
                SelectBlock(filters.First(f => f != filter));
                SelectBlock(filter);
                // Reset for each block, because a bad entry in a panel shown twice must give
                // exactly one box. The valid entry afterwards leaves the block with a good value
                // before the next block is tried.
                sBoxes = 0;
                bool flashed;
                string field = filter is FilterScaleOffset ? "scaleTextBox" : "windowSizeTextBox";
                Enter(field, "5x", out flashed);
                Assert.Equal(1, sBoxes);
                Enter(field, "50", out flashed);
            }
        }

        /// <summary>
        /// Saves the test and opens it again as the next start does; returns the block of the type.
        /// </summary>
        private static T SaveAndReopen<T>() where T : DFFilterBase
        {
            // Single requires the reopened chain to hold exactly one block. Selecting that block
            // fills its panel with the values read back.
            Click("Save");
            DFController.Get().OpenTest(null);
            MainForm.Get().StartUpFirstTest();
            T reopened = (T)DFController.Get().Chain.Single();
            SelectBlock(reopened);
            return reopened;
        }

        [Fact]
        public void SimpleNormalizeTakesItsMaximumAndOffsetFromItsPanelAndKeepsThemWithTheTest()
        {
            MainForm form = Start();
            SelectBlock(AddSnapIn<FilterSimpleNormalize>("Add to input stack"));
            Click("Save");
            bool flashed;
            // A rejected maximum flashes the field and leaves the freshly saved test clean; only
            // the accepted entries make it dirty.
            Assert.StartsWith("Data error in Maximal value parameter: ", Enter("maxValTextBox", "four", out flashed));
            Assert.True(flashed);
            Assert.False(form.Dirty);
            Assert.Null(Enter("maxValTextBox", "4", out flashed));
            Assert.Null(Enter("offsetTextBox", "-1", out flashed));
            Assert.True(form.Dirty);

            FilterSimpleNormalize reopened = SaveAndReopen<FilterSimpleNormalize>();
            // After reopening, both values and the panel's text come from the saved file.
            Assert.Equal(new[] { 4f, -1f }, new[] { reopened.MaxVal, reopened.Offset });
            Assert.Equal("4", Field<TextBox>("maxValTextBox").Text);
        }

        [Fact]
        public void ThresholdTakesItsSettingsFromItsPanelAndKeepsThemWithTheTest()
        {
            MainForm form = Start();
            SelectBlock(AddSnapIn<FilterThreshold>("Add to input stack"));
            Click("Save");
            // A new threshold block starts with the absolute method. The radio buttons and check
            // box are then set directly, which must be enough to mark the test dirty.
            Assert.True(Field<RadioButton>("absoluteRadioButton").Checked);
            Assert.False(form.Dirty);
            bool flashed;
            Assert.StartsWith("Data error in Range percent parameter: ", Enter("rangeTextBox", "half", out flashed));
            Assert.True(flashed);
            Assert.Null(Enter("rangeTextBox", "30", out flashed));
            Assert.Null(Enter("absoluteTextBox", "0.5", out flashed));
            Field<CheckBox>("rectifyCheckBox").Checked = true;
            Field<RadioButton>("rangeRadioButton").Checked = true;
            Assert.True(form.Dirty);

            FilterThreshold reopened = SaveAndReopen<FilterThreshold>();
            // Boxed values are compared, so the percent and the threshold must be doubles and the
            // method an enum value, as written.
            Assert.Equal(new object[] { true, FilterThreshold.EThresholdMethod.eRANGE, 30.0, 0.5 }, new object[] { reopened.Rectify, reopened.ThresholdMethod, reopened.RangePercent, reopened.AbsoluteThreshold });
            Assert.True(Field<RadioButton>("rangeRadioButton").Checked);
            Assert.True(Field<CheckBox>("rectifyCheckBox").Checked);
        }

        [Fact]
        public void RunStreamsTheCsvThroughBothStacksToThePlot()
        {
            MainForm form = Start();
            AddSnapIn<FilterScaleOffset>("Add to input stack");
            AddSnapIn<FilterAbsoluteValue>("Add to output stack");
            // The station is pumped by hand until it reports no more blocks, so all the CSV data
            // has flowed through both stacks before Stop.
            Click("Start");
            while (DFController.Get().InputBlock.Station.DeliverNextBlock())
            {
            }
            Click("Stop");

            Control plot = Find<Panel>(form).Single(p => p.GetType().Name == "PlotPanel");
            List<long> ends = (List<long>)plot.GetType().GetField("mEnds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plot);
            // The plot's private end list is expected to hold six entries, each 800.
            Assert.Equal(new long[] { 800, 800, 800, 800, 800, 800 }, ends);
            ChannelBase emg = DFController.Get().LastBlock.InternalChannelList["EMG 1"];
            // The absolute value block at the end of the chain must leave no negative sample in
            // the entry at time 799.
            Assert.True(emg.ChannelDataSource.FindCacheEntryAtTime(799).Data.All(v => v >= 0));
        }

        [Fact]
        public void SaveAndReopenKeepsTheBlocksAndTheirParameters()
        {
            Start();
            // Parameters are set through SetParameters and the properties rather than through the
            // panels, so only saving and loading is tested here.
            AddSnapIn<FilterSimpleMean>("Add to input stack").SetParameters(new ObjectList { 50 });
            FilterScaleOffset scale = AddSnapIn<FilterScaleOffset>("Add to output stack");
            scale.Scale = 2;
            scale.Offset = -1;
            Click("Save");

            DFController.Get().OpenTest(null);
            MainForm.Get().StartUpFirstTest();

            Assert.Equal(50, ((FilterSimpleMean)DFController.Get().DFInputFilterStackBlock.Filters.Single()).WindowWidth);
            FilterScaleOffset reopened = (FilterScaleOffset)DFController.Get().DFOutputFilterStackBlock.Filters.Single();
            Assert.Equal(2.0, reopened.Scale);
            Assert.Equal(-1.0, reopened.Offset);
            // The data folder is expected to hold a single saved test file, however many saves
            // have run.
            Assert.Single(Directory.GetFiles(DB.Get().DataFolder, "Test_*.ew4"));
        }

        [Fact]
        public void CreatingAnEventChecksEachFieldAndPickingADefinitionMakesItTheParameter()
        {
            MainForm form = Start();
            // Names carry a new Guid so they never clash with definitions left by earlier tests or
            // runs.
            EventDefinition taken = new EventDefinition(EEventType.EEventType_EnterBand, false, "Band " + Guid.NewGuid(), "In the band", 1, 2);
            DFController.Get().AddUniqueEventDefinition(taken);
            FilterEventGenerator generator = AddSnapIn<FilterEventGenerator>("Add to output stack");
            Click("Save");
            SelectBlock(generator);
            Field<TabControl>("uiTopControl").SelectedIndex = 1;
            Button create = Field<Button>("createEventButton");
            string name = "Rise " + Guid.NewGuid();
            bool flashed;
            // Each row gives the type index, the name, the value text, the field that must flash,
            // and text the box must contain. Each row leaves one thing wrong: no type, a blank
            // name, a name already taken, or a value that isn't a number.
            foreach (string[] check in new[]
            {
                new[] { "0", name, "1", "typeComboBox", "Please specify the event type" },
                new[] { "1", "", "1", "nameTextBox", "Please specify a non-blank event name" },
                new[] { "1", taken.Name, "1", "nameTextBox", "Name already used" },
                new[] { "1", name, "one", "v1TextBox", "Event definition error: " },
            })
            {
                Field<ComboBox>("typeComboBox").SelectedIndex = int.Parse(check[0]);
                Field<TextBox>("nameTextBox").Text = check[1];
                Field<TextBox>("v1TextBox").Text = check[2];
                Assert.Contains(check[4], Answer(create.PerformClick, Field<Control>(check[3]), out flashed));
                Assert.True(flashed, check[3]);
            }
            // Failed creates must not mark the test dirty.
            Assert.False(form.Dirty);

            Field<TextBox>("v1TextBox").Text = "1.5";
            Field<TextBox>("descrEnterTextBox").Text = "Rises through 1.5";
            // With every field valid no box appears. Type index 1 yields a rising-crossing
            // definition, which becomes the list's last entry, is added to the current test, is
            // selected in the panel and becomes the generator's single parameter.
            Assert.Null(Answer(create.PerformClick, null, out flashed));
            EventDefinition created = DFController.Get().EDList.Last();
            Assert.Equal(new object[] { name, EEventType.EEventType_RisingCrossing, 1.5f }, new object[] { created.Name, created.Type, created.V1 });
            Assert.Contains(created, DFController.Get().CurrentTest.TCD.EventDefinitionList);
            Assert.Same(created, Field<ComboBox>("eventSelectorComboBox").SelectedItem);
            Assert.Same(created, generator.FilteredEventParams.Single().EventDef);
            Assert.True(form.Dirty);

            // Picking another definition shows its description and replaces the generator's
            // parameter.
            Field<ComboBox>("eventSelectorComboBox").SelectedItem = taken;
            Assert.Equal("In the band", Field<TextBox>("descriptionTextBox").Text);
            Assert.Same(taken, generator.FilteredEventParams.Single().EventDef);
        }

        [Fact]
        public void ASavedTestReopensWithItsEventDefinitions()
        {
            Start();
            EventDefinition drop = new EventDefinition(EEventType.EEventType_FallingCrossing, true, "Drop " + Guid.NewGuid(), "Falls through 0", 0, 0);
            // Added straight to the test's definition list and given to the generator as its
            // parameter, then saved.
            DFController.Get().CurrentTest.TCD.EventDefinitionList.Add(drop);
            AddSnapIn<FilterEventGenerator>("Add to input stack").FilteredEventParams.Add(new FilterEventGeneratorParam(drop));
            Click("Save");

            MainForm.Get().StartUpFirstTest();
            FilterEventGenerator reopened = (FilterEventGenerator)DFController.Get().Chain.Single();
            // The reopened definition is a new object, found by MatchED, and the reopened
            // generator points at that same object rather than at the one saved.
            EventDefinition back = DFController.Get().MatchED(drop);
            Assert.NotSame(drop, back);
            Assert.Same(back, reopened.FilteredEventParams.Single().EventDef);
            Assert.Equal(new object[] { EEventType.EEventType_FallingCrossing, true, "Falls through 0" }, new object[] { back.Type, back.HasDuration, back.Description });
            SelectBlock(reopened);
            Assert.Same(back, Field<ComboBox>("eventSelectorComboBox").SelectedItem);
        }

        [Fact]
        public void ShowingTheEventPanelDuringARunKeepsFindingTheEvents()
        {
            Start();
            EventDefinition tilt = new EventDefinition(EEventType.EEventType_FallingCrossing, false, "Tilt " + Guid.NewGuid(), "", 0.5f, 0);
            DFController.Get().AddUniqueEventDefinition(tilt);
            FilterEventGenerator generator = AddSnapIn<FilterEventGenerator>("Add to output stack");
            generator.FilteredEventParams.Add(new FilterEventGeneratorParam(tilt));
            Click("Start");
            // One block is delivered before the panel is shown and the rest after it. Showing the
            // panel mid-run must not stop events being found: a single event at time 534 on the
            // ACC Z channel.
            DFController.Get().InputBlock.Station.DeliverNextBlock();
            SelectBlock(generator);
            while (DFController.Get().InputBlock.Station.DeliverNextBlock())
            {
            }
            Click("Stop");

            FilterCDS accZ = (FilterCDS)DFController.Get().LastBlock.InternalChannelList["ACC Z"].ChannelDataSource;
            Assert.Equal(534L, (long)accZ.Events.Single().Time);
        }

        /// <summary>
        /// A test on a base station with one camera, the video filter added to the stack and shown
        /// with its check boxes cleared.
        /// </summary>
        private static T ShowVideoFilter<T>(string inButton) where T : DFFilterBase
        {
            Start();
            DataFlowTests.Connect(10, 2, "A [mV]\n1\n2\n", 1);
            T filter = AddSnapIn<T>(inButton);
            SelectBlock(filter);
            // Every check box in the panel is cleared so that the run starts with the processor
            // disabled.
            Check(false);
            return filter;
        }

        private static void Check(bool inChecked)
        {
            foreach (CheckBox box in Find<CheckBox>(MainForm.Get().HostPanel))
            {
                box.CheckState = inChecked ? CheckState.Checked : CheckState.Unchecked;
            }
        }

        private static object Processor(bool inCapture)
        {
            AVInputBlockChannel camera = (AVInputBlockChannel)DFController.Get().InputBlock.InternalChannelList["Camera 1"];
            // The capture control serves input-stack filters and the play control output-stack
            // ones. A null result means no processor is attached there.
            return inCapture ? AVController.Get().GetCaptureForChannel(camera).Capture.GetSubObject(512)
                : AVController.Get().GetPlayerForChannel(camera).Player.GetSubObject(512);
        }

        /// <summary>
        /// Starts the video filter from its panel with Enable cleared; the processor on the camera's capture
        /// control (input stack) or play control (output stack) is disabled, then enabled once Enable is set.
        /// </summary>
        private static void AssertEnableReachesTheProcessor<T, TProcessor>(string inButton, Func<TProcessor, bool> inEnabled) where T : DFFilterBase
        {
            ShowVideoFilter<T>(inButton);
            Click("Start");
            // The stack is told apart by the button caption, and the other control must have no
            // processor at all.
            bool capture = inButton == "Add to input stack";
            TProcessor processor = (TProcessor)Processor(capture);
            Assert.False(inEnabled(processor));
            Check(true);
            Assert.True(inEnabled(processor));
            Assert.Null(Processor(!capture));
            Click("Stop");
        }

        [Fact]
        public void AutoContrastInTheInputStackSetsTheCapturesProcessor()
        {
            // Each of these three tests names the filter, its processor type and the flag that
            // Enable must drive.
            AssertEnableReachesTheProcessor<FilterAutoContrast, Interop.LMVAutoContLib.LMVAutoCont>("Add to input stack", p => p.EnableAutoCont);
        }

        [Fact]
        public void AutoIntensityInTheOutputStackSetsThePlayersProcessor()
        {
            AssertEnableReachesTheProcessor<FilterAutoIntensity, Interop.LMVAutoIntLib.LMVAutoInt>("Add to output stack", p => p.EnableAutoInt);
        }

        [Fact]
        public void AutoLevelInTheInputStackSetsTheCapturesProcessor()
        {
            AssertEnableReachesTheProcessor<FilterAutoLevel, Interop.LMVAutoLvlLib.LMVAutoLvl>("Add to input stack", p => p.EnableAutoLvl);
        }

        [Fact]
        public void DeinterlaceInTheOutputStackSetsThePlayersProcessorAndTheFramesReachThePlot()
        {
            ShowVideoFilter<FilterDeinterlace>("Add to output stack");
            Click("Start");
            Interop.LMVDeinterlaceLib.LMVDeinterlace processor = (Interop.LMVDeinterlaceLib.LMVDeinterlace)Processor(false);
            // Both the enabled flag and the automatic flag follow the check boxes.
            Assert.Equal(new[] { false, false }, new[] { processor.Enabled, processor.AutoDeinterlace });
            Check(true);
            Assert.Equal(new[] { true, true }, new[] { processor.Enabled, processor.AutoDeinterlace });

            // After one delivered block, the plot's second frame list holds the single entry 0, 2,
            // and the first list stays empty.
            DFController.Get().InputBlock.Station.DeliverNextBlock();
            Click("Stop");
            Control plot = Find<Panel>(MainForm.Get()).Single(p => p.GetType().Name == "PlotPanel");
            List<List<long[]>> frames = (List<List<long[]>>)plot.GetType().GetField("mFrames", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plot);
            Assert.Empty(frames[0]);
            Assert.Equal(new long[] { 0, 2 }, frames[1].Single());
        }

        [Fact]
        public void EdgeEnhanceInTheInputStackSetsTheCapturesProcessorAndItsMultiplier()
        {
            ShowVideoFilter<FilterEdgeEnhance>("Add to input stack");
            // A multiplier typed before Start reaches the processor when the run starts, and one
            // typed during the run reaches it at once.
            Field<TextBox>("txtMultiplier").Text = "200";
            Click("Start");
            Interop.LMVEgHncLib.LMVEdgEnh processor = (Interop.LMVEgHncLib.LMVEdgEnh)Processor(true);
            Assert.Equal(new object[] { false, false, 200 }, new object[] { processor.Enabled, processor.EnableMultiplier, processor.Multiplier });
            Check(true);
            Field<TextBox>("txtMultiplier").Text = "500";
            Assert.Equal(new object[] { true, true, 500 }, new object[] { processor.Enabled, processor.EnableMultiplier, processor.Multiplier });
            Click("Stop");
        }

        [Fact]
        public void AVideoProcessorTheToolkitLacksGivesTheUnableToLoadMessage()
        {
            FilterAutoLevel filter = ShowVideoFilter<FilterAutoLevel>("Add to output stack");
            object description = typeof(FilterAutoLevel).GetField("mDescription", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(filter);
            // The filter's private description is given a long name the toolkit has no processor
            // for. Start then shows the unable-to-load box, no filter instance is kept and the
            // play control has no processor.
            description.GetType().GetField("mLongName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(description, "No such processor");
            bool flashed;
            Assert.Equal("EW4App: Unable to load output AutoLevel filter.", Answer(() => Click("Start"), null, out flashed));
            Click("Stop");
            Assert.Null(filter.FilterInstance);
            Assert.Null(Processor(false));
        }
    }
}
