// Stand-in for the wireless sensor base station (a device, which cannot be had here). It reports
// the channels of a CSV file (header: channel names with the unit in brackets, e.g. "ACC X [g]";
// one row per sample) with gain 1, the sample rate and camera count it is given, and, while
// started, delivers the file's samples once through in blocks of a fixed size on a WinForms timer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace SensorBaseStation
{
    public class BaseStation
    {
        public class ChannelInfo
        {
            public string Name;
            public string Unit;
            public double Gain;
        }

        public class SamplesEventArgs : EventArgs
        {
            /// <summary>
            /// The index of the first sample, counted from the start of the run.
            /// </summary>
            public long FirstSample;

            /// <summary>
            /// One array of samples per channel.
            /// </summary>
            public float[][] Samples;
        }

        public event EventHandler<SamplesEventArgs> SamplesReady;

        private List<ChannelInfo> mChannels = new List<ChannelInfo>();
        private List<float[]> mRows = new List<float[]>();
        private int mBlockSize;
        private int mNextRow;
        private Timer mTimer = new Timer();

        public BaseStation(string inCsvFile, double inSampleRate, int inCameraCount, int inBlockSize)
        {
            SampleRate = inSampleRate;
            CameraCount = inCameraCount;
            mBlockSize = inBlockSize;
            string[] lines = File.ReadAllLines(inCsvFile);
            foreach (string column in lines[0].Split(','))
            {
                ChannelInfo info = new ChannelInfo();
                int bracket = column.IndexOf('[');
                info.Name = (bracket < 0 ? column : column.Substring(0, bracket)).Trim();
                info.Unit = bracket < 0 ? "" : column.Substring(bracket + 1).TrimEnd(' ', ']');
                info.Gain = 1.0;
                mChannels.Add(info);
            }
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0)
                {
                    continue;
                }
                string[] cells = lines[i].Split(',');
                float[] row = new float[mChannels.Count];
                for (int c = 0; c < row.Length; c++)
                {
                    row[c] = float.Parse(cells[c], CultureInfo.InvariantCulture);
                }
                mRows.Add(row);
            }
            mTimer.Interval = Math.Max(1, (int)(1000 * inBlockSize / inSampleRate));
            mTimer.Tick += delegate { DeliverNextBlock(); };
        }

        public double SampleRate { get; private set; }

        public int CameraCount { get; private set; }

        public List<ChannelInfo> Channels
        {
            get { return mChannels; }
        }

        public void Start()
        {
            mNextRow = 0;
            mTimer.Start();
        }

        public void Stop()
        {
            mTimer.Stop();
        }

        /// <summary>
        /// Delivers the next block of samples; false, and stopped, at the end of the file.
        /// </summary>
        public bool DeliverNextBlock()
        {
            int count = Math.Min(mBlockSize, mRows.Count - mNextRow);
            if (count <= 0)
            {
                Stop();
                return false;
            }
            SamplesEventArgs e = new SamplesEventArgs();
            e.FirstSample = mNextRow;
            e.Samples = new float[mChannels.Count][];
            for (int c = 0; c < mChannels.Count; c++)
            {
                e.Samples[c] = new float[count];
                for (int i = 0; i < count; i++)
                {
                    e.Samples[c][i] = mRows[mNextRow + i][c];
                }
            }
            mNextRow += count;
            if (SamplesReady != null)
            {
                SamplesReady(this, e);
            }
            return true;
        }
    }
}
