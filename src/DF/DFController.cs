/*
 * Holds the shape of a saved test and the single controller that builds, changes, saves and runs
 * the filter chain. InitPhase1 reads App.config, builds the base station and wraps it in the input
 * block, then links every filter to it. Each filter's channels are made from the block before it,
 * so every change to a stack relinks the chain from the changed position to its end. OpenTest and
 * SaveTest turn stacks into block configurations and back, using PlugInManager to recreate filters
 * and DB to store them. A run goes InitDF, then StartDF, then StopDF.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using Base;
using SensorBaseStation;
using Utilities;

namespace DF
{
    /// <summary>
    /// A block of a saved test: its snap-in type and parameters.
    /// </summary>
    [Serializable]
    public class BlockConfiguration
    {
        /// <summary>
        /// The full type name, which AddBlocks passes to PlugInManager.CreateSnapIn to make the
        /// filter again.
        /// </summary>
        public string TypeName;
        /// <summary>
        /// What the filter's GetParameters returned; on opening it goes back through SetParameters.
        /// </summary>
        public ObjectList Parameters;
    }

    /// <summary>
    /// What a saved test holds: the blocks of each stack in order, and the event definitions.
    /// </summary>
    [Serializable]
    public class TestConfigurationData
    {
        /// <summary>
        /// Both stacks in chain order; SaveTest replaces these lists with fresh ones on each save.
        /// </summary>
        public List<BlockConfiguration> InputStack = new List<BlockConfiguration>();
        public List<BlockConfiguration> OutputStack = new List<BlockConfiguration>();
        public EventDefinitionList EventDefinitionList = new EventDefinitionList();
    }

    public class DFTest
    {
        public DFTest(TestConfigurationData inTCD)
        {
            TCD = inTCD;
        }

        public TestConfigurationData TCD { get; private set; }
    }

    /// <summary>
    /// Owns the chain: input block, input filter stack, output filter stack; runs it.
    /// </summary>
    public class DFController : IOwnedBySequencer
    {
        private const int kBlockSize = 20;
        private static DFController sInstance = new DFController();
        private DFFilterStackBlock mInputStack = new DFFilterStackBlock();
        private DFFilterStackBlock mOutputStack = new DFFilterStackBlock();
        private EventDefinitionList mEDList = new EventDefinitionList();
        private DFInputBlock mInputBlock;

        public static DFController Get()
        {
            return sInstance;
        }

        public double SampleRate
        {
            // Valid only once ConnectBaseStation has made the input block; before that mInputBlock
            // is null.
            get { return mInputBlock.SampleRate; }
        }

        public SampleTime FirstAvailableTime
        {
            // GetRawData clamps its history start here: a block at T1 = 10 that wants 30 samples
            // of history reads from 0, not from -20.
            get { return new SampleTime(0); }
        }

        public DFFilterStackBlock DFInputFilterStackBlock
        {
            get { return mInputStack; }
        }

        public DFFilterStackBlock DFOutputFilterStackBlock
        {
            get { return mOutputStack; }
        }

        public DFInputBlock InputBlock
        {
            get { return mInputBlock; }
        }

        public EventDefinitionList EDList
        {
            get { return mEDList; }
        }

        public DFTest CurrentTest { get; private set; }

        /// <summary>
        /// The filters of both stacks in chain order.
        /// </summary>
        public List<DFFilterBase> Chain
        {
            get
            {
                // A new list on each call, so OpenTest can remove filters from the stacks while it
                // loops over this copy.
                List<DFFilterBase> chain = new List<DFFilterBase>(mInputStack.Filters);
                chain.AddRange(mOutputStack.Filters);
                return chain;
            }
        }

        /// <summary>
        /// The block at the end of the chain, whose channels the plot shows.
        /// </summary>
        public IDFBlock LastBlock
        {
            get
            {
                List<DFFilterBase> chain = Chain;
                // With no filters in either stack, the plot shows the input block's channels.
                return chain.Count > 0 ? (IDFBlock)chain[chain.Count - 1] : mInputBlock;
            }
        }

        public void InitPhase1(SequencerBase seq)
        {
            string csvFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["BaseStationCsv"]);
            // Parsed with the invariant culture, so a point-decimal value reads the same in any
            // locale.
            double sampleRate = double.Parse(ConfigurationManager.AppSettings["SampleRate"], CultureInfo.InvariantCulture);
            int cameraCount = int.Parse(ConfigurationManager.AppSettings["CameraCount"]);
            ConnectBaseStation(new BaseStation(csvFile, sampleRate, cameraCount, kBlockSize));
        }

        public void InitPhase2()
        {
        }

        public void InitPhase3()
        {
        }

        public void ConnectBaseStation(BaseStation inStation)
        {
            mInputBlock = new DFInputBlock(inStation);
            // Relinking from 0 moves every existing filter onto the new input block's channels.
            Relink(0);
        }

        #region Configuring the chain

        public void AddFilter(DFFilterStackBlock inStack, DFFilterBase inFilter)
        {
            inFilter.OwnerStack = inStack;
            inStack.Filters.Add(inFilter);
            // IndexOf gives the new filter's chain position, and every filter after it is relinked
            // too. With input [A, B] and output [C], adding D to the input stack gives [A, B, D,
            // C], so Relink(2) hooks D to B and C to D.
            Relink(Chain.IndexOf(inFilter));
        }

        public void RemoveFilter(DFFilterBase inFilter)
        {
            // Taken before removal, so after it the index points at the filter that followed,
            // which is hooked to the one before; if the removed filter was last, nothing is
            // relinked.
            int index = Chain.IndexOf(inFilter);
            inFilter.UnhookFromStack();
            inFilter.OwnerStack.Filters.Remove(inFilter);
            inFilter.OwnerStack = null;
            Relink(index);
        }

        /// <summary>
        /// Hooks each filter from the given chain index on to the block before it.
        /// </summary>
        private void Relink(int inFrom)
        {
            List<DFFilterBase> chain = Chain;
            for (int i = inFrom; i < chain.Count; i++)
            {
                // HookTo only adds channels, pairs and listeners, so the old ones must be cleared
                // first or they would be doubled.
                chain[i].Disconnect();
                chain[i].HookTo(i == 0 ? mInputBlock : (IDFBlock)chain[i - 1]);
            }
        }

        #endregion

        #region Tests

        /// <summary>
        /// Replaces the chain with the blocks of the test, or with none for a new test.
        /// </summary>
        public void OpenTest(TestConfigurationData inTCD)
        {
            foreach (DFFilterBase filter in Chain)
            {
                RemoveFilter(filter);
            }
            // A null configuration opens an empty test.
            CurrentTest = new DFTest(inTCD ?? new TestConfigurationData());
            foreach (EventDefinition ed in CurrentTest.TCD.EventDefinitionList)
            {
                // Matching is by name, so a definition whose name is already listed keeps the
                // earlier object.
                AddUniqueEventDefinition(ed);
            }
            AddBlocks(mInputStack, CurrentTest.TCD.InputStack);
            AddBlocks(mOutputStack, CurrentTest.TCD.OutputStack);
        }

        private void AddBlocks(DFFilterStackBlock inStack, List<BlockConfiguration> inBlocks)
        {
            foreach (BlockConfiguration block in inBlocks)
            {
                DFFilterBase filter = PlugInManager.Get().CreateSnapIn(block.TypeName);
                // Parameters are set before AddFilter hooks the filter into the chain.
                filter.SetParameters(block.Parameters);
                AddFilter(inStack, filter);
            }
        }

        /// <summary>
        /// Writes the blocks of both stacks, with their parameters, into the test and saves it.
        /// </summary>
        public void SaveTest()
        {
            CurrentTest.TCD.InputStack = DescribeBlocks(mInputStack);
            CurrentTest.TCD.OutputStack = DescribeBlocks(mOutputStack);
            DB.Get().SaveTest(CurrentTest.TCD);
        }

        private static List<BlockConfiguration> DescribeBlocks(DFFilterStackBlock inStack)
        {
            List<BlockConfiguration> blocks = new List<BlockConfiguration>();
            foreach (DFFilterBase filter in inStack.Filters)
            {
                BlockConfiguration block = new BlockConfiguration();
                block.TypeName = filter.GetType().FullName;
                block.Parameters = filter.GetParameters();
                blocks.Add(block);
            }
            return blocks;
        }

        #endregion

        #region Running

        /// <summary>
        /// Links the chain anew, so that parameters set since (the event generator's events) bind to
        /// the channels, and prepares each filter for the run.
        /// </summary>
        public void InitDF()
        {
            Relink(0);
            // The input block's cache is emptied before the filters' own data sources are emptied
            // in PrepForRun.
            mInputBlock.ClearCache();
            AVController.Get().Reset();
            foreach (DFFilterBase filter in Chain)
            {
                filter.PrepForRun();
            }
        }

        public void StartDF()
        {
            foreach (DFFilterBase filter in Chain)
            {
                filter.StartDF();
            }
            AVController.Get().Start();
            // The station starts only after every filter and the AV controller have started, so
            // its first data meets started readers.
            mInputBlock.Station.Start();
        }

        public void StopDF()
        {
            // The station stops first, so no new data reaches filters after their StopDF.
            mInputBlock.Station.Stop();
            foreach (DFFilterBase filter in Chain)
            {
                filter.StopDF();
            }
        }

        #endregion

        #region Event definitions

        public EventDefinition MatchED(EventDefinition inED)
        {
            // Matches on name only; gives the first match, or null when none has that name.
            return mEDList.Find(ed => ed.Name == inED.Name);
        }

        public void AddUniqueEventDefinition(EventDefinition inED)
        {
            if (!mEDList.Contains(inED.Name))
            {
                mEDList.Add(inED);
            }
        }

        #endregion
    }
}
