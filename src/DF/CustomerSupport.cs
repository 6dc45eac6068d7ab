using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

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
            // Under Mono the call can wait on this thread's Windows Forms context (the splash screen
            // made one), which is not pumped while it blocks; so it runs without one.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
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
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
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
