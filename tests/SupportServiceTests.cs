/*
 * These tests start the local SupportService.exe under mono for each test and check both what the
 * WCF client WebServiceSoapClient gets back and what the service writes to its console log. They
 * also check the CustomerSupport crash-report queue end to end. A report is written to a file,
 * sent by SendQueuedReports, and stays queued when sending fails. Each StandIn is a new process,
 * so its counters start again at #1 in every test. Tests that touch the queue delete the report
 * file first so that no report left by an earlier test is sent.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using DF;
using EW4App.ServiceReference1;
using Xunit;

namespace EW4App.Tests
{
    /// <summary>
    /// The program's support-service proxy and crash reports against the stand-in of
    /// stubs/SupportService, which each test starts beside the tests on the port of App.config.
    /// </summary>
    public class SupportServiceTests
    {
        /// <summary>
        /// The stand-in as a process (mono SupportService.exe), listening once constructed.
        /// </summary>
        private sealed class StandIn : IDisposable
        {
            private Process mProcess = new Process();
            private List<string> mLog = new List<string>();
            /// <summary>
            /// Set by the first non-null output line or by the process exiting, so the
            /// constructor's wait ends as soon as the service speaks or dies instead of always
            /// taking the full 30 seconds.
            /// </summary>
            private ManualResetEvent mStartedOrExited = new ManualResetEvent(false);

            public StandIn()
            {
                mProcess.StartInfo = new ProcessStartInfo("mono", "SupportService.exe");
                mProcess.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                mProcess.StartInfo.UseShellExecute = false;
                mProcess.StartInfo.RedirectStandardOutput = true;
                mProcess.StartInfo.RedirectStandardError = true;
                mProcess.OutputDataReceived += Logged;
                mProcess.ErrorDataReceived += Logged;
                mProcess.EnableRaisingEvents = true;
                mProcess.Exited += delegate { mStartedOrExited.Set(); };
                mProcess.Start();
                mProcess.BeginOutputReadLine();
                mProcess.BeginErrorReadLine();
                // Reaching the 30000 ms timeout, or the process having already exited, both count
                // as a failed start.
                bool started = mStartedOrExited.WaitOne(30000) && !mProcess.HasExited;
                // Only lines logged by the time the wait returned are seen here, so "listening"
                // must be among the first output the service writes.
                string log = Log();
                if (!started || !log.Contains("listening"))
                {
                    // The object is never handed to the caller's using block when the constructor
                    // throws, so the process has to be killed here before Assert.Fail throws.
                    Dispose();
                    Assert.Fail("the stand-in did not start: " + log);
                }
            }

            /// <summary>
            /// Kills the stand-in and returns everything it logged.
            /// </summary>
            public string Stop()
            {
                Dispose();
                return Log();
            }

            private void Logged(object inSender, DataReceivedEventArgs inLine)
            {
                // A null Data marks the end of that stream and is not a log line.
                if (inLine.Data != null)
                {
                    // The stdout and stderr handlers run on their own threads and can add lines at
                    // the same time as each other and as Log reads the list.
                    lock (mLog)
                    {
                        mLog.Add(inLine.Data);
                    }
                    mStartedOrExited.Set();
                }
            }

            private string Log()
            {
                lock (mLog)
                {
                    return string.Join("\n", mLog);
                }
            }

            /// <summary>
            /// A second call, such as the using block after Stop, finds HasExited true, skips Kill
            /// and only waits.
            /// </summary>
            public void Dispose()
            {
                if (!mProcess.HasExited)
                {
                    mProcess.Kill();
                }
                // With asynchronous reading, the parameterless WaitForExit also waits for the
                // redirected streams to be drained, so Log afterwards holds the final lines.
                mProcess.WaitForExit();
            }
        }

        private static string BesideTheTests(string inFile)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, inFile);
        }

        [Fact]
        public void AddUpdateRecordHandsOutASessionIdThatTheUpdateKeeps()
        {
            using (StandIn service = new StandIn())
            {
                WebServiceSoapClient client = new WebServiceSoapClient("WebServiceSoap");
                // A null session asks for a new id, which the log shows as an empty sessionID=
                // before the arrow.
                Guid session = client.AddUpdateRecord(SystemType.Trigno, "MA 1.5", 12345, null);
                // The same serial with the returned session is logged as an update, and the
                // service answers with the same id.
                Guid again = client.AddUpdateRecord(SystemType.Sensor, "SP 2.0", 12345, session);
                client.Close();
                string log = service.Stop();

                Assert.NotEqual(Guid.Empty, session);
                Assert.Equal(session, again);
                Assert.Contains("AddUpdateRecord type=Trigno firmware=MA 1.5 serial=12345 sessionID= -> " + session + " (added)", log);
                Assert.Contains("AddUpdateRecord type=Sensor firmware=SP 2.0 serial=12345 sessionID=" + session + " -> " + session + " (updated)", log);
            }
        }

        [Fact]
        public void GetCurrentEMGworksVersionAnswersTheVersionOfTheStandInsConfig()
        {
            // Opens SupportService.exe.config beside the tests, the same file the started service
            // reads its CurrentVersion from.
            Configuration config = ConfigurationManager.OpenExeConfiguration(BesideTheTests("SupportService.exe"));
            using (new StandIn())
            {
                WebServiceSoapClient client = new WebServiceSoapClient("WebServiceSoap");
                Assert.Equal(config.AppSettings.Settings["CurrentVersion"].Value, client.GetCurrentEMGworksVersion());
                client.Close();
            }
        }

        [Fact]
        public void ReportEW4UsageIsKeptAndLoggedByTheStandIn()
        {
            using (StandIn service = new StandIn())
            {
                WebServiceSoapClient client = new WebServiceSoapClient("WebServiceSoap");
                client.ReportEW4Usage(7, "tests run: 3");
                client.Close();
                // The #1 shows this is the first usage report this new process received.
                Assert.Contains("ReportEW4Usage #1 version=7 data=tests run: 3", service.Stop());
            }
        }

        [Fact]
        public void ReportSensorUsageIsKeptAndLoggedWithItsArrays()
        {
            using (StandIn service = new StandIn())
            {
                WebServiceSoapClient client = new WebServiceSoapClient("WebServiceSoap");
                // Each ArrayOfInt is logged space-separated in brackets, for example sid=[1001
                // 1002].
                client.ReportSensorUsage("BS-17", new ArrayOfInt { 1001, 1002 }, new ArrayOfInt { 1, 2 }, new ArrayOfInt { 5, 6 }, new ArrayOfInt { 60, 90 });
                client.Close();
                string log = service.Stop();
                Assert.Contains("ReportSensorUsage #1 baseID=BS-17 sid=[1001 1002] sensorNumber=[1 2] powerOnCount=[5 6] sensorUseTimeSeconds=[60 90]", log);
            }
        }

        [Fact]
        public void GetCalibrationCodeLooksTheSerialUpInTheStandInsData()
        {
            // Row 0 is skipped as a header; row 1 is split into serial in column 0 and code in
            // column 1.
            string[] known = File.ReadAllLines(BesideTheTests("CalibrationCodes.csv"))[1].Split(',');
            using (new StandIn())
            {
                WebServiceSoapClient client = new WebServiceSoapClient("WebServiceSoap");
                Assert.Equal(known[1], client.GetCalibrationCode(int.Parse(known[0])));
                // A serial that is not in the CSV gives null rather than a fault.
                Assert.Null(client.GetCalibrationCode(999999));
                client.Close();
            }
        }

        [Fact]
        public void ACrashInARunIsQueuedThenSentToTheStandInAndDeleted()
        {
            CustomerSupport.DeleteReportFile();
            // Runs a 600-row CSV input through the data flow with FilterAccInclination added;
            // Record.Exception captures whatever Play throws instead of failing the test.
            SensorBaseStation.BaseStation station = DataFlowTests.Connect(10, 300, DataFlowTests.Csv("A,B,C,D", 600, i => "0,0,1,1"));
            DataFlowTests.AddInput(new FilterAccInclination());
            Exception crash = Record.Exception(() => DataFlowTests.Play(station));
            // Stops the data flow before the crash handler runs so that no run is left active.
            DFController.Get().StopDF();
            // The private static Application_ThreadException handler is called by reflection with
            // the captured exception, the same way a thread exception would reach it; it writes
            // CrashReport.txt in the data folder.
            typeof(MainForm).Assembly.GetType("EW4App.EW4MainProgram").GetMethod("Application_ThreadException", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { null, new ThreadExceptionEventArgs(crash) });
            Assert.Contains("FilterAccInclination.ProcessMultiChansBuffer", File.ReadAllText(Path.Combine(Base.DB.Get().DataFolder, "CrashReport.txt")));

            using (StandIn service = new StandIn())
            {
                // True means a queued report was found and sent; it arrives as a usage report with
                // version 1 whose data begins with "Message: " and the exception message.
                Assert.True(CustomerSupport.SendQueuedReports());
                Assert.Contains("ReportEW4Usage #1 version=1 data=Message: " + crash.Message, service.Stop());
            }
            CustomerSupport.DeleteReportFile();
            // Once the file is deleted nothing is queued, so the send reports false.
            Assert.False(CustomerSupport.SendQueuedReports());
        }

        [Fact]
        public void NothingQueuedSendsNothing()
        {
            CustomerSupport.DeleteReportFile();
            using (StandIn service = new StandIn())
            {
                Assert.False(CustomerSupport.SendQueuedReports());
                Assert.DoesNotContain("ReportEW4Usage", service.Stop());
            }
        }

        [Fact]
        public void AFailedSendThrowsAndKeepsTheReportQueued()
        {
            CustomerSupport.DeleteReportFile();
            CustomerSupport.ReportCrash("Message: not sent");
            try
            {
                // No service is listening yet, so the send throws a CommunicationException and the
                // report file stays in place.
                Assert.ThrowsAny<CommunicationException>(() => CustomerSupport.SendQueuedReports());
                using (StandIn service = new StandIn())
                {
                    Assert.True(CustomerSupport.SendQueuedReports());
                    Assert.Contains("data=Message: not sent", service.Stop());
                }
            }
            finally
            {
                // Deletes the report even when an assertion fails, so the next test does not find
                // it queued.
                CustomerSupport.DeleteReportFile();
            }
        }
    }
}
