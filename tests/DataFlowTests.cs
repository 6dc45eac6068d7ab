/*
 * Runs each filter through the data flow the way the program assembles it. Connect writes the CSV
 * to a temporary file, builds a base station on it, opens an empty test through the shared
 * DFController and connects the station. Filters then go on the input stack through AddInput, or
 * on the output stack through AddFilter. Play starts the flow and pulls every block through
 * DeliverNextBlock on the calling thread, after which Output reads the last block's channel back
 * from its cache. Expected values are worked out from the CSV rows, sample rate and block size.
 */
using System;
using System.IO;
using System.Linq;
using DF;
using DF.SignalCache;
using SensorBaseStation;
using Utilities;
using Xunit;

namespace EW4App.Tests
{
    /// <summary>
    /// Each filter run as the program joins it: base station stand-in, input block, stack, output data source.
    /// </summary>
    public class DataFlowTests
    {
        /// <summary>
        /// An empty test on a base station that plays the given CSV in blocks of inBlockSize samples.
        /// </summary>
        internal static BaseStation Connect(double inRate, int inBlockSize, string inCsv, int inCameras = 0)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, inCsv);
            // The header's column names become the channel names ("A", "X1"), and inCameras adds
            // the channels read as "Camera 1", "Camera 2" and so on.
            BaseStation station = new BaseStation(file, inRate, inCameras, inBlockSize);
            DFController.Get().OpenTest(null);
            DFController.Get().ConnectBaseStation(station);
            return station;
        }

        internal static string Csv(string inHeader, int inRows, Func<int, string> inRow)
        {
            // The result is a header line and then inRows lines from inRow(i), i counting from 0;
            // for example, Csv("A [mV]", 3, i => i.ToString()) gives "A [mV]\n0\n1\n2\n".
            string csv = inHeader + "\n";
            for (int i = 0; i < inRows; i++)
            {
                csv += inRow(i) + "\n";
            }
            return csv;
        }

        internal static void Play(BaseStation inStation)
        {
            DFController.Get().InitDF();
            DFController.Get().StartDF();
            // DeliverNextBlock returns false once no rows remain, so 4 rows in blocks of 2 give
            // two blocks and then false; StopDF runs only after every block has reached
            // SamplesReady.
            while (inStation.DeliverNextBlock())
            {
            }
            DFController.Get().StopDF();
        }

        internal static T AddInput<T>(T inFilter) where T : DFFilterBase
        {
            // The same filter comes back typed as T, so a test can set its parameters after adding
            // it and before Play.
            DFController.Get().AddFilter(DFController.Get().DFInputFilterStackBlock, inFilter);
            return inFilter;
        }

        internal static ChannelBase End(string inChannel)
        {
            // The last block is the end of the chain after every added filter, or the input block
            // itself when the chain has no filter.
            return DFController.Get().LastBlock.InternalChannelList[inChannel];
        }

        internal static float[] Output(string inChannel, int inCount)
        {
            ChannelDataSource cds = End(inChannel).ChannelDataSource;
            float[] result = new float[inCount];
            for (int t = 0; t < inCount; t++)
            {
                // Each time t is looked up on its own; the entry must be loaded, and the sample
                // sits at offset t - T1 within it. An entry starting at T1 = 3 holds t = 4 at
                // Data[1].
                CacheEntry ce = cds.FindCacheEntryAtTime(t);
                Assert.False(ce.IoPending);
                result[t] = ce.Data[t - (long)ce.T1];
            }
            return result;
        }

        private static void AssertNear(float[] inExpected, float[] inActual)
        {
            Assert.Equal(inExpected.Length, inActual.Length);
            for (int i = 0; i < inExpected.Length; i++)
            {
                // The tolerance is absolute, and the message names the first sample that differs.
                Assert.True(Math.Abs(inExpected[i] - inActual[i]) < 1e-3, "sample " + i + ": expected " + inExpected[i] + ", got " + inActual[i]);
            }
        }

        [Fact]
        public void AbsoluteValueRectifies()
        {
            // Four rows in blocks of two make two blocks; the unit in the header's brackets is
            // still mV after rectifying.
            BaseStation station = Connect(10, 2, "A [mV]\n-1\n2\n-3\n4\n");
            AddInput(new FilterAbsoluteValue());
            Play(station);

            AssertNear(new float[] { 1, 2, 3, 4 }, Output("A", 4));
            Assert.Equal("mV", End("A").Unit);
        }

        [Fact]
        public void DebugDumpPassesTheSamplesThroughUnchanged()
        {
            // Three rows in blocks of two leave a last block of a single sample, which must pass
            // through as well.
            BaseStation station = Connect(10, 2, "A [mV]\n1\n2\n3\n");
            AddInput(new FilterDebugDump());
            Play(station);

            AssertNear(new float[] { 1, 2, 3 }, Output("A", 3));
        }

        [Fact]
        public void ScaleOffsetScalesShiftsAndSetsTheUnit()
        {
            BaseStation station = Connect(10, 2, "A [mV]\n1\n2\n3\n");
            FilterScaleOffset filter = new FilterScaleOffset();
            filter.Scale = 2;
            filter.Offset = 1;
            filter.Unit = "V";
            AddInput(filter);
            Play(station);

            // 2 * x + 1 turns 1, 2, 3 into 3, 5, 7, and the filter's Unit replaces mV.
            AssertNear(new float[] { 3, 5, 7 }, Output("A", 3));
            Assert.Equal("V", End("A").Unit);
        }

        [Fact]
        public void ThresholdComparesTheRectifiedSample()
        {
            BaseStation station = Connect(10, 2, "A [mV]\n1\n2\n-3\n1.5\n");
            FilterThreshold filter = AddInput(new FilterThreshold());
            filter.AbsoluteThreshold = 1.5;
            filter.Rectify = true;
            Play(station);

            // Rectified, the samples are 1, 2, 3 and 1.5; 1.5 equals the threshold and gives 0, so
            // only samples strictly above it give 1, and -3 gives 1 only through rectifying.
            AssertNear(new float[] { 0, 1, 1, 0 }, Output("A", 4));
            Assert.Equal("Thresholded mV", End("A").Unit);
        }

        [Fact]
        public void SimpleNormalizeGivesPercentOfMaxWithAFixedRange()
        {
            BaseStation station = Connect(10, 2, "A [mV]\n1\n2\n4\n");
            FilterSimpleNormalize filter = AddInput(new FilterSimpleNormalize());
            filter.MaxVal = 4;
            Play(station);

            // 100 * x / MaxVal: 1, 2 and 4 over 4 give 25, 50 and 100, and the range is fixed at 0
            // to 100.
            AssertNear(new float[] { 25, 50, 100 }, Output("A", 3));
            ChannelDataSource cds = End("A").ChannelDataSource;
            Assert.Equal(EMinMaxCalculation.eStaticPropagate, cds.MinMaxCalculationType);
            Assert.Equal(0f, cds.MinY);
            Assert.Equal(100f, cds.MaxY);
            Assert.Equal("Percent", End("A").Unit);
            Assert.Equal("%", End("A").UnitShort);
        }

        [Fact]
        public void SimpleMeanAveragesTheWindowBeforeEachSampleAcrossBlocks()
        {
            BaseStation station = Connect(10, 3, "A [mV]\n1\n2\n3\n4\n5\n6\n");
            // The one parameter is the window, 2. The output at t is the mean of samples t - 2 and
            // t - 1, so t = 2 gives (1 + 2) / 2 = 1.5, and the first two outputs, without a full
            // window, are 0.
            AddInput(new FilterSimpleMean()).SetParameters(new ObjectList { 2 });
            Play(station);

            // The second block's first mean, (2 + 3) / 2, comes from the history of the first block.
            AssertNear(new float[] { 0, 0, 1.5f, 2.5f, 3.5f, 4.5f }, Output("A", 6));
        }

        [Fact]
        public void SlidingRMSCarriesItsSlewLimitFromThePreviousBlock()
        {
            BaseStation station = Connect(1, 3, "A [mV]\n3\n3\n3\n3\n3\n3\n");
            // With every sample 3, the RMS of a window of two is already 3 at t = 2, so the climb
            // 1, 2, 3 comes only from the per-step limit.
            AddInput(new FilterSlidingRMS()).SetParameters(new ObjectList { 2, true, 0 });
            Play(station);

            // At 1 sample per second each step is limited to 1: 0 -> 1, then 1 -> 2 from the previous block.
            AssertNear(new float[] { 0, 0, 1, 2, 3, 3 }, Output("A", 6));
        }

        [Fact]
        public void SlidingACRMSTakesTheHistoryMeanOffTheRMS()
        {
            BaseStation station = Connect(10, 3, "A [mV]\n1\n1\n1\n3\n3\n3\n");
            // In the first block nothing is taken off: t = 2 gives the RMS of (1, 1), which is 1.
            AddInput(new FilterSlidingACRMS()).SetParameters(new ObjectList { 2, false, 0 });
            Play(station);

            // Second block: history 1 1 has mean 1; windows (1,1), (1,3), (3,3) give 1-1, sqrt(5)-1, 3-1.
            AssertNear(new float[] { 0, 0, 1, 0, (float)Math.Sqrt(5) - 1, 2 }, Output("A", 6));
        }

        [Fact]
        public void MultiChanRMSGivesEveryChannelTheMeanOfTheChannelsRMS()
        {
            BaseStation station = Connect(10, 2, Csv("A [mV],B [mV]", 4, i => (i + 1) + "," + 2 * (i + 1)));
            // In blocks of two, both outputs with a full window, t = 2 and t = 3, lie in the
            // second block and take samples from the first; A and B must come out the same.
            AddInput(new FilterMultiChanRMS()).SetParameters(new ObjectList { 2, false });
            Play(station);

            // Windows (1, 2) and (2, 4), then (2, 3) and (4, 6): the mean of the two RMS values.
            float[] expected = { 0, 0, (float)(Math.Sqrt(2.5) + Math.Sqrt(10)) / 2, (float)(Math.Sqrt(6.5) + Math.Sqrt(26)) / 2 };
            AssertNear(expected, Output("A", 4));
            AssertNear(expected, Output("B", 4));
        }

        [Fact]
        public void IntegratorCarriesTheSumFromBlockToBlock()
        {
            BaseStation station = Connect(2, 2, Csv("A [mV]", 6, i => "1"));
            AddInput(new FilterIntegrator());
            Play(station);

            // At 2 samples per second each sample of 1 adds 1 / 2 = 0.5, so six samples over three
            // blocks end at 3; the unit gains " * s".
            AssertNear(new float[] { 0.5f, 1, 1.5f, 2, 2.5f, 3 }, Output("A", 6));
            Assert.Equal("mV * s", End("A").Unit);
        }

        [Fact]
        public void IntegratorBehindAMultiChannelFilterKeepsEachChannelsSum()
        {
            BaseStation station = Connect(100, 300, Csv("X [g],Y [g],Z [g]", 1200, i => "1,1,1"));
            AddInput(new FilterAccInclination());
            // The input stack turns the three g channels into angles, and the integrator on the
            // output stack sums each angle at 1 / 100 s a sample: 900 samples make nine seconds.
            DFController.Get().AddFilter(DFController.Get().DFOutputFilterStackBlock, new FilterIntegrator());
            Play(station);

            // The angles start at sample 300: nine seconds of 35.264 and of 54.736 degrees.
            Assert.Equal(9 * 35.264f, Output("X", 1200)[1199], 1);
            Assert.Equal(9 * 35.264f, Output("Y", 1200)[1199], 1);
            Assert.Equal(9 * 54.736f, Output("Z", 1200)[1199], 1);
        }

        [Fact]
        public void EKGGivesBeatsPerMinute()
        {
            // One beat a second at 100 samples per second: an R wave, then an S wave.
            float[] beat = { 0.3f, 0.8f, 1.0f, 0.8f, 0.3f, -0.2f, -0.4f, -0.2f };
            // Every 100 samples the eight-sample beat repeats, with 0 in between; the invariant
            // culture writes the decimal point the base station parses.
            BaseStation station = Connect(100, 100, Csv("EKG [mV]", 800, i => (i % 100 < beat.Length ? beat[i % 100] : 0f).ToString(System.Globalization.CultureInfo.InvariantCulture)));
            AddInput(new FilterEKG());
            Play(station);

            float[] bpm = Output("EKG", 800);
            // At sample 100 no rate is out yet; by the end, 100 samples a beat at 100 per second
            // give 6000 / 100 = 60.
            Assert.Equal(0f, bpm[100]);
            Assert.Equal(60f, bpm[799]);
            Assert.Equal("bpm", End("EKG").UnitShort);
            Assert.Equal(500f, End("EKG").ChannelDataSource.MaxY);
        }

        [Fact]
        public void EKGKeepsEachChannelsRate()
        {
            float[] beat = { 0.3f, 0.8f, 1.0f, 0.8f, 0.3f, -0.2f, -0.4f, -0.2f };
            Func<int, int, float> wave = (i, period) => i % period < beat.Length ? beat[i % period] : 0f;
            // A beats every 80 samples and B every 120, so 6000 / 80 = 75 and 6000 / 120 = 50.
            BaseStation station = Connect(100, 100, Csv("A [mV],B [mV]", 1600, i => wave(i, 80) + "," + wave(i, 120)));
            AddInput(new FilterEKG());
            Play(station);

            // 75 and 50 beats a minute; a window with too few beats keeps the channel's own last rate.
            Assert.All(Output("A", 1600).Skip(800), bpm => Assert.Equal(75f, bpm));
            Assert.All(Output("B", 1600).Skip(800), bpm => Assert.Equal(50f, bpm));
        }

        [Fact]
        public void AccImpactRemovesAStillSignalAndShowsAnImpact()
        {
            // Both channels hold -1 g, and Impact jumps to 5 at sample 450, in the second block;
            // the constant part must stay under 1e-4 at every sample, the first block included.
            BaseStation station = Connect(100, 300, Csv("Still [g],Impact [g]", 600, i => "-1," + (i == 450 ? "5" : "-1")));
            AddInput(new FilterAccImpact());
            Play(station);

            float[] still = Output("Still", 600);
            float[] impact = Output("Impact", 600);
            float largest = 0;
            for (int t = 0; t < 600; t++)
            {
                Assert.True(Math.Abs(still[t]) < 1e-4, "still at " + t);
                largest = Math.Max(largest, Math.Abs(impact[t]));
            }
            Assert.True(largest > 0.01, "the impact shows");
            Assert.Equal("abs(g)", End("Still").Unit);
        }

        [Fact]
        public void ImOrientationTurnsXYZIntoDegrees()
        {
            BaseStation station = Connect(100, 300, Csv("X [g],Y [g],Z [g]", 600, i => "1,1,1"));
            AddInput(new FilterImOrientation());
            Play(station);

            // atan(1 / sqrt(2)) and atan(sqrt(2)) in degrees, once 255 samples of history exist.
            Assert.Equal(0f, Output("X", 600)[299]);
            Assert.Equal(35.264f, Output("X", 600)[599], 3);
            Assert.Equal(35.264f, Output("Y", 600)[300], 3);
            Assert.Equal(54.736f, Output("Z", 600)[450], 3);
            Assert.Equal("degrees", End("X").Unit);
            Assert.Equal(90f, End("Z").ChannelDataSource.MaxY);
        }

        [Fact]
        public void AccInclinationTurnsEachGroupOfThreeChannelsIntoDegrees()
        {
            // Group one points equally along all three axes and group two along Z only, so X2 and
            // Z2 are 0 where X1 and Z1 give 35.264 and 54.736.
            BaseStation station = Connect(100, 300, Csv("X1 [g],Y1 [g],Z1 [g],X2 [g],Y2 [g],Z2 [g]", 600, i => "1,1,1,0,0,1"));
            AddInput(new FilterAccInclination());
            Play(station);

            Assert.Equal(35.264f, Output("X1", 600)[400], 3);
            Assert.Equal(54.736f, Output("Z1", 600)[400], 3);
            Assert.Equal(0f, Output("X2", 600)[400], 3);
            Assert.Equal(0f, Output("Z2", 600)[400], 3);
            Assert.Equal(-90f, End("X2").ChannelDataSource.MinY);
        }

        /// <summary>
        /// Asks for a fixed history and keeps each raw block it is given.
        /// </summary>
        private class HistoryProbe : DFFilterBase
        {
            public System.Collections.Generic.List<float[]> Raw = new System.Collections.Generic.List<float[]>();

            public override SampleTime GetDesiredHistoryTimeInt(ChannelBase inChannel, SampleTime inT1, int inZoomLevel)
            {
                // This is five samples before the first time of each block.
                return new SampleTime(5);
            }

            public override void FilterData(float[] rawData, CacheEntry ceDest)
            {
                // The raw array holds the history followed by the block, so its length shows how
                // much history was supplied.
                Raw.Add(rawData);
                base.FilterData(rawData, ceDest);
            }
        }

        [Fact]
        public void HistorySpansEarlierBlocksAndIsClampedAtTheFirstTime()
        {
            BaseStation station = Connect(10, 3, Csv("A [mV]", 9, i => i.ToString()));
            HistoryProbe probe = AddInput(new HistoryProbe());
            Play(station);

            // Blocks 0-2, 3-5 and 6-8 ask for history from -5, -2 and 1; the first two start at 0
            // instead, so only the third gets all five samples.
            Assert.Equal(new float[] { 0, 1, 2 }, probe.Raw[0]);
            Assert.Equal(new float[] { 0, 1, 2, 3, 4, 5 }, probe.Raw[1]);
            Assert.Equal(new float[] { 1, 2, 3, 4, 5, 6, 7, 8 }, probe.Raw[2]);
            AssertNear(new float[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, Output("A", 9));
        }

        [Fact]
        public void FiltersInARowFeedEachOtherAcrossTheStacks()
        {
            BaseStation station = Connect(10, 2, "A [mV]\n1\n2\n3\n4\n");
            FilterScaleOffset scale = new FilterScaleOffset();
            scale.Scale = 2;
            scale.Offset = -5;
            scale.Unit = "V";
            AddInput(scale);
            DFController.Get().AddFilter(DFController.Get().DFOutputFilterStackBlock, new FilterAbsoluteValue());
            // Although it is added after the scale, the filter is on the input stack, so it still
            // runs before the output stack's absolute value.
            AddInput(new FilterDebugDump());
            Play(station);

            // 1 2 3 4 -> -3 -1 1 3 -> unchanged -> rectified.
            AssertNear(new float[] { 3, 1, 1, 3 }, Output("A", 4));
            // The V set by the scale survives the absolute value.
            Assert.Equal("V", End("A").Unit);
        }

        [Fact]
        public void ChannelsOfAnotherTypePassThroughAndTheCameraGetsTheVideoFilter()
        {
            BaseStation station = Connect(10, 2, "A [mV]\n1\n-2\n", 1);
            FilterAutoContrast video = AddInput(new FilterAutoContrast());
            ChannelBase input = DFController.Get().InputBlock.InternalChannelList["A"];
            Play(station);

            // A video filter leaves a data channel alone: the end shares the input's data source
            // object, so -2 comes out as it went in.
            Assert.Same(input.ChannelDataSource, End("A").ChannelDataSource);
            Assert.Equal(EChannelCreator.eCCInputFilterThroughAlways, End("A").Creator);
            AssertNear(new float[] { 1, -2 }, Output("A", 2));
            Assert.True(video.FilterInstance.EnableAutoCont);
            // Sub-object 512 is the first processor in the camera's capture chain, so the filter's
            // own instance is the one placed there.
            Assert.Same(video.FilterInstance, AVController.Get().GetCaptureForChannel((AVInputBlockChannel)End("Camera 1").OriginChannel).Capture.GetSubObject(512));
        }

        [Fact]
        public void EveryCamerasVideoProcessorsGetTheFiltersSettings()
        {
            BaseStation station = Connect(10, 2, "A [mV]\n1\n", 2);
            // Each camera's capture must hold at least five processors, since GetSubObject returns
            // null past the end of the chain and the property check on null would throw.
            DFFilterBase[] filters = { new FilterAutoContrast(), new FilterAutoIntensity(), new FilterAutoLevel(), new FilterDeinterlace(), new FilterEdgeEnhance() };
            foreach (DFFilterBase filter in filters)
            {
                AddInput(filter);
            }
            Play(station);

            foreach (string camera in new[] { "Camera 1", "Camera 2" })
            {
                Interop.LTMMLib.CaptureControl capture = AVController.Get().GetCaptureForChannel((AVInputBlockChannel)End(camera).OriginChannel).Capture;
                for (int i = 0; i < filters.Length; i++)
                {
                    // Every switch of the five filters is on by default, and off in the toolkit's processors.
                    object processor = capture.GetSubObject(512 + i);
                    // Only bool properties are checked, so the edge enhancer's Multiplier is not.
                    Assert.All(processor.GetType().GetProperties().Where(pi => pi.PropertyType == typeof(bool)), pi => Assert.True((bool)pi.GetValue(processor, null), camera + " " + pi.Name));
                }
            }
        }

        [Fact]
        public void RangesPropagateDownTheChainAndRemovalRestoresTheUpstreamRange()
        {
            // No samples are played; ranges and links are checked from the filters' setup alone.
            Connect(10, 2, "A [mV]\n1\n");
            ChannelDataSource origin = DFController.Get().InputBlock.InternalChannelList["A"].ChannelDataSource;
            // A static input range of -5 to 5; EKG raises the top to 500, and the normalize filter
            // after it sets 100.
            origin.MinMaxCalculationType = EMinMaxCalculation.eStaticPropagate;
            origin.MinY = -5;
            origin.MaxY = 5;
            FilterEKG ekg = AddInput(new FilterEKG());
            FilterSimpleNormalize normalize = AddInput(new FilterSimpleNormalize());
            FilterAbsoluteValue abs = AddInput(new FilterAbsoluteValue());

            Assert.Equal(500f, ekg.InternalChannelList["A"].ChannelDataSource.MaxY);
            Assert.Equal(100f, End("A").ChannelDataSource.MaxY);

            DFController.Get().RemoveFilter(normalize);
            Assert.Equal(500f, origin.MaxY);
            // With the normalize filter removed, the absolute value reads straight from the EKG
            // block, and the end takes the EKG's range and unit again.
            Assert.Same(ekg, abs.InStream.InputBlock);
            Assert.Equal(500f, End("A").ChannelDataSource.MaxY);
            Assert.Equal("beats/min", End("A").Unit);

            DFController.Get().RemoveFilter(abs);
            DFController.Get().RemoveFilter(ekg);
            // With the remaining filters gone the chain is the input block alone, and nothing
            // still reads the input's data source.
            Assert.Same(DFController.Get().InputBlock, DFController.Get().LastBlock);
            Assert.Empty(origin.DataUsers);
        }

        [Fact]
        public void EventGeneratorMarksEachRisingCrossingOnce()
        {
            BaseStation station = Connect(10, 3, "A [mV]\n0\n2\n0\n0\n2\n2\n0\n");
            EventDefinition rising = new EventDefinition(EEventType.EEventType_RisingCrossing, true, "Up", "Crosses 1 upwards", 1, 0);
            FilterEventGenerator generator = new FilterEventGenerator();
            generator.FilteredEventParams.Add(new FilterEventGeneratorParam(rising));
            DFController.Get().AddFilter(DFController.Get().DFOutputFilterStackBlock, generator);
            int raised = 0;
            // The handler is attached after the generator joins the chain and counts each
            // occurrence raised.
            generator.FilteredEventParams[0].DataEventHappened += (sender, e) => raised++;
            Play(station);

            FilterCDS cds = (FilterCDS)End("A").ChannelDataSource;
            // The signal rises through 1 at t = 1 and t = 4; the durations count samples above 1,
            // one and two, and the second ends at t = 6, in the third block.
            Assert.Equal(2, cds.Events.Count);
            Assert.Equal(1L, (long)cds.Events[0].Time);
            Assert.Equal(1L, (long)cds.Events[0].Duration);
            Assert.Equal(4L, (long)cds.Events[1].Time);
            Assert.Equal(2L, (long)cds.Events[1].Duration);
            Assert.Equal(2, raised);
            // The generator only marks events; the samples pass through unchanged.
            AssertNear(new float[] { 0, 2, 0, 0, 2, 2, 0 }, Output("A", 7));
        }

        [Fact]
        public void EventGeneratorFindsEventsWithACameraInTheChain()
        {
            BaseStation station = Connect(10, 3, "A [mV]\n0\n2\n0\n", 1);
            FilterEventGenerator generator = new FilterEventGenerator();
            generator.FilteredEventParams.Add(new FilterEventGeneratorParam(new EventDefinition(EEventType.EEventType_RisingCrossing, false, "Up", "", 1, 0)));
            DFController.Get().AddFilter(DFController.Get().DFOutputFilterStackBlock, generator);
            Play(station);

            // Single() also requires that no second occurrence was found.
            Assert.Equal(1L, (long)((FilterCDS)End("A").ChannelDataSource).Events.Single().Time);
            Assert.Equal(EChannelCreator.eCCInputFilterThroughAlways, End("Camera 1").Creator);
        }

        [Fact]
        public void EachEventTypeFindsACrossingAtABlockEdgeOnceInTheInputStack()
        {
            BaseStation station = Connect(10, 3, "A [mV]\n0\n0\n0\n2\n2\n2\n0\n0\n0\n");
            FilterEventGenerator generator = AddInput(new FilterEventGenerator());
            generator.FilteredEventParams.Add(new FilterEventGeneratorParam(new EventDefinition(EEventType.EEventType_RisingCrossing, true, "Up", "", 1, 0)));
            generator.FilteredEventParams.Add(new FilterEventGeneratorParam(new EventDefinition(EEventType.EEventType_FallingCrossing, false, "Down", "", 1, 0)));
            generator.FilteredEventParams.Add(new FilterEventGeneratorParam(new EventDefinition(EEventType.EEventType_EnterBand, false, "Band", "", 1.5f, 2.5f)));
            Play(station);

            string[] found = ((FilterCDS)End("A").ChannelDataSource).Events.Select(eo => eo.Definition.Name + "@" + (long)eo.Time + "+" + (long)eo.Duration).ToArray();
            // Both crossings fall on the first sample of a block, 3 and 6, and each appears once;
            // Up and Band share t = 3 and keep the order in which their definitions were added.
            Assert.Equal(new[] { "Up@3+3", "Band@3+0", "Down@6+0" }, found);
        }

        [Fact]
        public void AddEventKeepsTimeOrderAndSkipsARepeatedOccurrence()
        {
            EventDefinition up = new EventDefinition(EEventType.EEventType_RisingCrossing, false, "Up", "", 1, 0);
            EventDefinition down = new EventDefinition(EEventType.EEventType_FallingCrossing, false, "Down", "", 1, 0);
            // The FilterCDS is built straight on a filter, with no test or station, so AddEvent is
            // checked on its own.
            FilterCDS cds = new FilterCDS(new FilterAbsoluteValue());
            cds.AddEvent(new EventOccurrence(up, new SampleTime(5L), new SampleTime(0L)));
            cds.AddEvent(new EventOccurrence(up, new SampleTime(2L), new SampleTime(0L)));
            cds.AddEvent(new EventOccurrence(up, new SampleTime(5L), new SampleTime(0L)));
            cds.AddEvent(new EventOccurrence(down, new SampleTime(5L), new SampleTime(0L)));

            // Up@2, added second, moves ahead of Up@5, and the exact repeat of Up@5 is dropped,
            // while Down@5 at the same time is kept after it.
            Assert.Equal(new[] { "Up@2", "Up@5", "Down@5" }, cds.Events.Select(eo => eo.Definition.Name + "@" + (long)eo.Time).ToArray());
        }
    }
}
