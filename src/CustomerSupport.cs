using System;
using System.Diagnostics;
using System.IO;

namespace DF
{
    /// <summary>
    /// Crash reports. A report is appended to the crash report file in the data folder; that
    /// file is the queue, which the next start sends to the support service.
    /// </summary>
    public static class CustomerSupport
    {
        private const string ReportFileName = "CrashReport.txt";

        /// <summary>
        /// Sends the queued report text, if any, through the "WebServiceSoap" endpoint.
        /// Returns false when no report is queued. Exceptions reach the caller.
        /// </summary>
        public static bool SendQueuedReports()
        {
            string path = ReportFilePath();
            if (!File.Exists(path))
            {
                return false;
            }
            string text = File.ReadAllText(path);
            var client = new EW4App.ServiceReference1.WebServiceSoapClient("WebServiceSoap");
            try
            {
                client.ReportEW4Usage(1, text);
                client.Close();
            }
            catch
            {
                client.Abort();
                throw;
            }
            return true;
        }

        public static void DeleteReportFile()
        {
            string path = ReportFilePath();
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static void ReportCrash(string text)
        {
            Trace.WriteLine("Crash report: " + text);
            File.AppendAllText(ReportFilePath(), text + Environment.NewLine);
        }

        private static string ReportFilePath()
        {
            return Path.Combine(Base.DB.Get().DataFolder, ReportFileName);
        }
    }
}
