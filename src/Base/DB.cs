using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Base
{
    /// <summary>
    /// Saved tests, each a file in the data folder of App.config; file names sort oldest first.
    /// </summary>
    public class DB : IOwnedBySequencer
    {
        private const string kTestPattern = "Test_*.ew4";
        private static DB sInstance = new DB();
        private string mDataFolder;
        private string mTestFile;

        public static DB Get()
        {
            return sInstance;
        }

        /// <summary>
        /// The data folder of App.config, relative to the program's folder; made when missing.
        /// </summary>
        public string DataFolder
        {
            get
            {
                if (mDataFolder == null)
                {
                    mDataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DataFolder"]);
                    Directory.CreateDirectory(mDataFolder);
                }
                return mDataFolder;
            }
        }

        public void InitPhase1(SequencerBase seq)
        {
            Trace.WriteLine("DB: saved tests in " + DataFolder);
        }

        public void InitPhase2()
        {
        }

        public void InitPhase3()
        {
        }

        /// <summary>
        /// Reads the newest saved test, which later saves write over; null when there is none.
        /// </summary>
        public object OpenNewestTest()
        {
            string[] files = Directory.GetFiles(DataFolder, kTestPattern);
            if (files.Length == 0)
            {
                return null;
            }
            Array.Sort(files, StringComparer.Ordinal);
            mTestFile = files[files.Length - 1];
            using (FileStream fs = File.OpenRead(mTestFile))
            {
                return new BinaryFormatter().Deserialize(fs);
            }
        }

        /// <summary>
        /// Writes the test over the file it was opened from, or into a new file.
        /// </summary>
        public void SaveTest(object inTest)
        {
            if (mTestFile == null)
            {
                mTestFile = Path.Combine(DataFolder, "Test_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".ew4");
            }
            using (FileStream fs = File.Create(mTestFile))
            {
                new BinaryFormatter().Serialize(fs, inTest);
            }
        }
    }
}
