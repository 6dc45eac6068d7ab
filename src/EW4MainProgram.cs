namespace EW4App
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;
    using UIHelpers;
    using Utilities;

    internal static class EW4MainProgram
    {
        /// <summary>
        /// Held in a static field for the whole run so the named semaphore keeps existing while
        /// this copy is alive; later starts find it and step aside.
        /// </summary>
        private static Semaphore systemSem;

        private static AppSequencer appSequencer;

        [STAThread]
        private static void Main()
        {
            try
            {
                // Both handlers are hooked before any other start-up step so that failures during
                // start-up are also reported.
                Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                Application.EnableVisualStyles();

                string semName = "EW4App";
                try
                {
                    // Only the error decides the branch: if the open succeeds, the returned handle
                    // is dropped and systemSem stays null, which marks this process as a second
                    // copy.
                    Semaphore.OpenExisting(semName);
                }
                catch
                {
                    // If the semaphore could not be opened,
                    // that means the system is not yet running so
                    // we should create a semaphore to define
                    // that the system is running.
                    systemSem = new Semaphore(1, 1, semName);
                }

                // Null here means the named semaphore already existed, so another copy holds it.
                if (systemSem == null)
                {
                    // Two instances can run at shutdown, which
                    // can be ugly.  Show a message in that case.
                    Process thisProc = Process.GetCurrentProcess();
                    foreach (Process prc in Process.GetProcessesByName(thisProc.ProcessName))
                    {
                        // Skips this process, which has the same name, so only another copy is
                        // brought forward and this one exits.
                        if (prc.Id != thisProc.Id)
                        {
                            // Bring the running program to the front, and
                            // make it flash, then exit this process.
                            Utilities.ShowWindow(prc.MainWindowHandle, 3);
                            Utilities.SetForegroundWindow(prc.MainWindowHandle);
                            Utilities.FlashWindow(prc.MainWindowHandle);
                            return;
                        }
                    }

                    // Reached when the semaphore exists but no other process by this name is
                    // found, for example while the earlier copy is closing.
                    MessageBox.Show(
                        "Another instance of 4.3.2 is already running, but could not be restored.",
                        "4.3.2 Already Running",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    return;
                }

                Application.SetCompatibleTextRenderingDefault(false);

                SplashScreen.ShowSplashScreen();

                // attempt to send any queued crash reports from last time
                bool crash = false;
                // A failure while sending queued reports is only traced, so start-up still goes
                // on.
                try
                {
                    crash = DF.CustomerSupport.SendQueuedReports();
                }
                catch (Exception e1)
                {
                    Trace.WriteLine("EMGWORKS: Error submitting queued crash reports: " + (e1.InnerException ?? e1).ToString());
                }

                appSequencer = new AppSequencer();
                Stopwatch stopWatch = Stopwatch.StartNew();
                // The phases run in this order inside one timed block, so the logged time covers
                // all three.
                appSequencer.InitPhase1();
                appSequencer.InitPhase2();
                appSequencer.InitPhase3();
                stopWatch.Stop();
                Trace.WriteLine("Application initialization sequenced in " + stopWatch.ElapsedMilliseconds + " ms");

                // delete the report file if the app did not crash before but did after the previous crash report file was queued for submit
                if (crash)
                {
                    // Runs only after all three init phases finish; if one throws, the outer catch
                    // reports the crash and the file stays.
                    DF.CustomerSupport.DeleteReportFile();
                }
                // close the splash screen if it hasn't
                SplashScreen.CloseForm();
                // The same MainForm.Get() object is passed to Application.Run, which blocks until
                // that form closes.
                MainForm.Get().StartUpFirstTest();
                Application.Run(MainForm.Get());
            }
            catch (Exception e)
            {
                // critical error - log this and exit
                DF.CustomerSupport.ReportCrash(
                    "Message: " + e.Message.ToString() + Environment.NewLine
                        + "Stack trace: " + e.StackTrace + Environment.NewLine
                        + "Inner exception: "
                        + (e.InnerException == null ? "none" : e.InnerException.ToString()));
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // log this for crash report tracking
            Exception ex = e.ExceptionObject as Exception;
            // ExceptionObject may be a non-Exception object, so that case logs only the event
            // arguments.
            if (ex != null)
            {
                DF.CustomerSupport.ReportCrash(
                    "Message: " + ex.Message.ToString() + Environment.NewLine
                        + "Stack trace: " + ex.StackTrace + Environment.NewLine
                        + "Inner exception: "
                        + (ex.InnerException == null ? "none" : ex.InnerException.ToString()));
            }
            else
            {
                DF.CustomerSupport.ReportCrash(
                    "Message: " + e.ToString());
            }
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // log this for crash report tracking
            Exception ex = e.Exception;
            DF.CustomerSupport.ReportCrash(
                "Message: " + ex.Message.ToString() + Environment.NewLine
                    + "Stack trace: " + ex.StackTrace + Environment.NewLine
                    + "Inner exception: "
                    + (ex.InnerException == null ? "none" : ex.InnerException.ToString()));
        }
    }
}
