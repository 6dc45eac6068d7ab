// Stand-in for the third-party video toolkit (its capture and play controls and five video
// processors), which cannot be had here. The controls keep a chain of processors by name and the
// properties set on each, and write them to the trace when the capture or the play starts.
using System.Collections.Generic;
using System.Diagnostics;

namespace Interop.LTMMLib
{
    public class ProcessorChain
    {
        private List<object> mProcessors = new List<object>();

        /// <summary>
        /// Adds the processor of that name; its index in the chain, or -1 when there is none by that name.
        /// </summary>
        public int AddProcessor(string inName)
        {
            object processor;
            switch (inName)
            {
                case "LEAD Video AutoCont Filter": processor = new Interop.LMVAutoContLib.LMVAutoCont(); break;
                case "LEAD Video AutoInt Filter": processor = new Interop.LMVAutoIntLib.LMVAutoInt(); break;
                case "LEAD Video AutoLvl Filter": processor = new Interop.LMVAutoLvlLib.LMVAutoLvl(); break;
                case "LEAD Video Deinterlace Filter (2.0)": processor = new Interop.LMVDeinterlaceLib.LMVDeinterlace(); break;
                case "LEAD Video Edge Enhance Filter": processor = new Interop.LMVEgHncLib.LMVEdgEnh(); break;
                default: return -1;
            }
            mProcessors.Add(processor);
            return mProcessors.Count - 1;
        }

        /// <summary>
        /// Sub-object 512 + i is the processor at index i of the chain.
        /// </summary>
        public object GetSubObject(int inId)
        {
            int index = inId - 512;
            return (index >= 0 && index < mProcessors.Count) ? mProcessors[index] : null;
        }

        protected void Run(string inWhat)
        {
            foreach (object processor in mProcessors)
            {
                string line = inWhat + ": " + processor.GetType().Name;
                foreach (System.Reflection.PropertyInfo pi in processor.GetType().GetProperties())
                {
                    line += " " + pi.Name + "=" + pi.GetValue(processor, null);
                }
                Trace.WriteLine(line);
            }
        }
    }

    public class CaptureControl : ProcessorChain
    {
        public void StartCapture()
        {
            Run("Capture");
        }
    }

    public class PlayControl : ProcessorChain
    {
        public void Play()
        {
            Run("Play");
        }
    }
}

namespace Interop.LMVAutoContLib
{
    public class LMVAutoCont
    {
        public bool EnableAutoCont { get; set; }
    }
}

namespace Interop.LMVAutoIntLib
{
    public class LMVAutoInt
    {
        public bool EnableAutoInt { get; set; }
    }
}

namespace Interop.LMVAutoLvlLib
{
    public class LMVAutoLvl
    {
        public bool EnableAutoLvl { get; set; }
    }
}

namespace Interop.LMVDeinterlaceLib
{
    public class LMVDeinterlace
    {
        public bool Enabled { get; set; }

        public bool AutoDeinterlace { get; set; }
    }
}

namespace Interop.LMVEgHncLib
{
    public class LMVEdgEnh
    {
        public bool Enabled { get; set; }

        public bool EnableMultiplier { get; set; }

        public int Multiplier { get; set; }
    }
}
