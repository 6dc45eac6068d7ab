using System.Diagnostics;

namespace Base
{
    /// <summary>
    /// An object that the application sequencer starts in three phases: phase 1 opens or creates
    /// what the object owns, phase 2 joins it to the others, phase 3 is free for late work.
    /// </summary>
    public interface IOwnedBySequencer
    {
        void InitPhase1(SequencerBase seq);
        void InitPhase2();
        void InitPhase3();
    }

    /// <summary>
    /// Runs the start-up phases. Derived sequencers call the base phase first, then their objects.
    /// </summary>
    public class SequencerBase
    {
        public virtual void InitPhase1()
        {
            StartPhase(1);
        }

        public virtual void InitPhase2()
        {
            StartPhase(2);
        }

        public virtual void InitPhase3()
        {
            StartPhase(3);
        }

        private void StartPhase(int inPhase)
        {
            Trace.WriteLine("Sequencer: phase " + inPhase);
        }
    }
}
