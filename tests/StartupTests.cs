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
        private static bool sStarted;

        /// <summary>
        /// Starts the program once for all these tests; each test begins with a new empty test.
        /// </summary>
        private static MainForm Start()
        {
            if (!sStarted)
            {
                SplashScreen.ShowSplashScreen();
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
            DFController.Get().InitPhase1(null);
            DFController.Get().OpenTest(null);
            Click("Save");
            Application.DoEvents();
            return MainForm.Get();
        }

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
            Find<Button>(MainForm.Get()).First(b => b.Text == inButton).PerformClick();
        }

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
                list.SelectedItem = list.Items.Contains(inBlock) ? inBlock : null;
            }
        }

        /// <summary>
        /// Enters text into the panel's field and leaves it; returns the caption of the message box
        /// shown, which is closed, and whether the field was flashed.
        /// </summary>
        private static string Enter(string inField, string inText, out bool outFlashed)
        {
            TextBox box = Find<TextBox>(MainForm.Get().HostPanel).Single(t => t.Name == inField);
            System.Drawing.Color normal = box.BackColor;
            bool flashed = false;
            string caption = null;
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (form.Modal)
                    {
                        flashed = box.BackColor != normal;
                        caption = form.Text;
                        form.Close();
                    }
                }
            };
            timer.Start();
            box.Text = inText;
            typeof(Control).GetMethod("OnValidated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
            timer.Dispose();
            outFlashed = flashed;
            return caption;
        }

        [Fact]
        public void StartListsEverySnapInOnceAndATestWithNoSavedFileStartsEmpty()
        {
            MainForm form = Start();
            foreach (string file in Directory.GetFiles(DB.Get().DataFolder, "Test_*.ew4"))
            {
                File.Delete(file);
            }
            AddSnapIn<FilterEKG>("Add to input stack");
            form.StartUpFirstTest();

            ListView snapIns = Find<ListView>(form).Single();
            Type[] filters = typeof(MainForm).Assembly.GetTypes().Where(t => t.Name.StartsWith("Filter") && t.IsSubclassOf(typeof(DFFilterBase))).ToArray();
            Assert.Equal(20, filters.Length);
            Assert.Equal(20, snapIns.Items.Count);
            foreach (Type filter in filters)
            {
                Assert.Single(snapIns.Items.Cast<ListViewItem>(), i => (Type)i.Tag == filter);
            }
            Assert.Contains(snapIns.Items.Cast<ListViewItem>(), i => i.Text == "FilterThreshold" && i.SubItems[1].Text == "Example Instruments, Inc.");
            Assert.Empty(DFController.Get().Chain);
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
            Assert.Equal("Data error in filter window parameter", Enter("windowSizeTextBox", "5", out flashed));
            Assert.Equal(100, mean.WindowWidth);
            Assert.False(form.Dirty);
            Assert.Null(Enter("windowSizeTextBox", "50", out flashed));
            Assert.Equal(50, mean.WindowWidth);
            Assert.True(form.Dirty);

            SelectBlock(scale);
            Assert.Equal("Scale Offset", form.HostPanel.Controls[0].Text);
            Assert.Equal("Data error in Scale parameter", Enter("scaleTextBox", "two", out flashed));
            Assert.True(flashed);
            Assert.Equal(1.0, scale.Scale);
            Assert.Null(Enter("scaleTextBox", "3", out flashed));
            Assert.Equal(3.0, scale.Scale);

            Click("Remove block");
            Assert.Equal(new DFFilterBase[] { mean }, DFController.Get().Chain);
            Assert.Empty(form.HostPanel.Controls);
        }

        [Fact]
        public void RunStreamsTheCsvThroughBothStacksToThePlot()
        {
            MainForm form = Start();
            AddSnapIn<FilterScaleOffset>("Add to input stack");
            AddSnapIn<FilterAbsoluteValue>("Add to output stack");
            Click("Start");
            while (DFController.Get().InputBlock.Station.DeliverNextBlock())
            {
            }
            Click("Stop");

            Control plot = Find<Panel>(form).Single(p => p.GetType().Name == "PlotPanel");
            List<long> ends = (List<long>)plot.GetType().GetField("mEnds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plot);
            Assert.Equal(new long[] { 800, 800, 800, 800, 800, 800 }, ends);
            ChannelBase emg = DFController.Get().LastBlock.InternalChannelList["EMG 1"];
            Assert.True(emg.ChannelDataSource.FindCacheEntryAtTime(799).Data.All(v => v >= 0));
        }

        [Fact]
        public void SaveAndReopenKeepsTheBlocksAndTheirParameters()
        {
            Start();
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
            Assert.Single(Directory.GetFiles(DB.Get().DataFolder, "Test_*.ew4"));
        }
}
}
