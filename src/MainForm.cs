using System.Windows.Forms;
using Base;

namespace EW4App
{
    public class MainForm : Form, IOwnedBySequencer
    {
        private static MainForm sInstance = new MainForm();
        public static MainForm Get() { return sInstance; }
        public void InitPhase1(SequencerBase seq) { }
        public void InitPhase2() { }
        public void InitPhase3() { }
        public void StartUpFirstTest() { }
    }
}
