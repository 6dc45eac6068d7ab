/*
 * Runs three initialization phases for the application: each phase runs on the base sequencer
 * first, then on the database, main form, plug-in manager and controller objects in array order.
 */
using System.Windows.Forms;
using UIHelpers;

namespace EW4App
{
    class AppSequencer : Base.SequencerBase
    {
        static Utilities.Logger logger = new Utilities.Logger("AppSequencer");

        /// <summary>
        /// Each phase visits these owners in this order, and only InitPhase1 hands them the
        /// sequencer itself.
        /// </summary>
        Base.IOwnedBySequencer[] seqs =
            new Base.IOwnedBySequencer[]
            {
                Base.DB.Get(),
                MainForm.Get(),
                DF.PlugInManager.Get(),
                DF.DFController.Get()
            };

        public AppSequencer()
        {
        }

        public override void InitPhase1()
        {
            base.InitPhase1();

            foreach (Base.IOwnedBySequencer iobs in seqs)
            {
                iobs.InitPhase1(this);
            }
        }

        public override void InitPhase2()
        {
            base.InitPhase2();

            foreach (Base.IOwnedBySequencer iobs in seqs)
            {
                iobs.InitPhase2();
            }
        }

        public override void InitPhase3()
        {
            base.InitPhase3();

            foreach (Base.IOwnedBySequencer iobs in seqs)
            {
                iobs.InitPhase3();
            }
        }
    }
}
