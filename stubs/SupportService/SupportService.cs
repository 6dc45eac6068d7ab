// Stand-in for the vendor's support web service (WebService.asmx, which cannot be had here). It
// answers the five operations that the program's proxy (src/ServiceReference1/Reference.cs) calls,
// as SOAP 1.1 over HTTP on 127.0.0.1 at the port of its App.config, from its own data: a record
// store in memory that hands out session ids, the current version from its App.config, the usage
// reports it has been sent (kept in memory), and calibration codes from a CSV file of sensor serial
// and code. Each call is logged to stdout with its arguments. It runs until it is killed.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace SupportService
{
    /// <summary>
    /// The service: one HTTP listener whose calls are answered one at a time, in order.
    /// </summary>
    public static class Program
    {
        private static readonly XNamespace kSoap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace kService = "http://data.sensorvendor.example/";
        private static readonly XNamespace kData = "http://data.evrelix.example/";

        private static Dictionary<Guid, string> sRecords = new Dictionary<Guid, string>();
        private static List<string> sUsageReports = new List<string>();
        private static Dictionary<int, string> sCalibrationCodes = new Dictionary<int, string>();
        private static string sCurrentVersion;

        /// <summary>
        /// Reads the settings and the calibration codes, logs the address it listens on, then
        /// answers calls until the process is killed.
        /// </summary>
        public static void Main()
        {
            string port = ConfigurationManager.AppSettings["Port"];
            sCurrentVersion = ConfigurationManager.AppSettings["CurrentVersion"];
            LoadCalibrationCodes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["CalibrationCodes"]));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Log("SupportService listening on http://127.0.0.1:" + port + "/ (" + sCalibrationCodes.Count + " calibration codes)");
            while (true)
            {
                HttpListenerContext call = listener.GetContext();
                try
                {
                    Answer(call);
                }
                catch (Exception e)
                {
                    Log("Call failed: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Reads the request envelope, dispatches on the element in its body and writes the response
        /// envelope; an unknown operation or a malformed request gets a SOAP fault.
        /// </summary>
        private static void Answer(HttpListenerContext inCall)
        {
            XElement result;
            int status = 200;
            try
            {
                XElement body = XDocument.Load(inCall.Request.InputStream).Root.Element(kSoap + "Body");
                result = Dispatch(body.Elements().First());
            }
            catch (Exception e)
            {
                Log("Fault: " + e.Message);
                status = 500;
                result = new XElement(kSoap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", e.Message));
            }
            XElement envelope = new XElement(kSoap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", kSoap), new XElement(kSoap + "Body", result));
            byte[] reply = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            inCall.Response.StatusCode = status;
            inCall.Response.ContentType = "text/xml; charset=utf-8";
            inCall.Response.ContentLength64 = reply.Length;
            inCall.Response.OutputStream.Write(reply, 0, reply.Length);
            inCall.Response.Close();
        }

        private static XElement Dispatch(XElement inRequest)
        {
            string operation = inRequest.Name.LocalName;
            switch (operation)
            {
                case "AddUpdateRecord":
                    return Reply(operation, AddUpdateRecord(inRequest).ToString());
                case "GetCurrentEMGworksVersion":
                    Log(operation + " -> " + sCurrentVersion);
                    return Reply(operation, sCurrentVersion);
                case "ReportEW4Usage":
                    KeepUsageReport(operation, "version=" + Arg(inRequest, "version") + " data=" + Arg(inRequest, "data").TrimEnd());
                    return Reply(operation, null);
                case "ReportSensorUsage":
                    string sensors = " sid=" + Ints(inRequest, "sid") + " sensorNumber=" + Ints(inRequest, "sensorNumber")
                        + " powerOnCount=" + Ints(inRequest, "powerOnCount") + " sensorUseTimeSeconds=" + Ints(inRequest, "sensorUseTimeSeconds");
                    KeepUsageReport(operation, "baseID=" + Arg(inRequest, "baseID") + sensors);
                    return Reply(operation, null);
                case "GetCalibrationCode":
                    int sid = int.Parse(Arg(inRequest, "sid"));
                    string code;
                    sCalibrationCodes.TryGetValue(sid, out code);
                    Log(operation + " sid=" + sid + " -> " + (code ?? "(none)"));
                    return Reply(operation, code);
                default:
                    throw new InvalidOperationException("Unknown operation " + inRequest.Name);
            }
        }

        /// <summary>
        /// Stores the record under the session id it names when that is known, else under a new one,
        /// and returns the id.
        /// </summary>
        private static Guid AddUpdateRecord(XElement inRequest)
        {
            string record = "type=" + Arg(inRequest, "type") + " firmware=" + Arg(inRequest, "firmware") + " serial=" + Arg(inRequest, "serial");
            string session = Arg(inRequest, "sessionID");
            Guid id;
            bool known = Guid.TryParse(session, out id) && sRecords.ContainsKey(id);
            if (!known)
            {
                id = Guid.NewGuid();
            }
            sRecords[id] = record;
            Log("AddUpdateRecord " + record + " sessionID=" + session + " -> " + id + (known ? " (updated)" : " (added)"));
            return id;
        }

        private static void KeepUsageReport(string inOperation, string inReport)
        {
            sUsageReports.Add(inOperation + " " + inReport);
            Log(inOperation + " #" + sUsageReports.Count + " " + inReport);
        }

        /// <summary>
        /// The response element of the operation, with its result when there is one.
        /// </summary>
        private static XElement Reply(string inOperation, string inResult)
        {
            XElement response = new XElement(kService + (inOperation + "Response"));
            if (inResult != null)
            {
                response.Add(new XElement(kData + (inOperation + "Result"), inResult));
            }
            return response;
        }

        /// <summary>
        /// The text of the named parameter; empty when it is missing or nil.
        /// </summary>
        private static string Arg(XElement inRequest, string inName)
        {
            XElement arg = inRequest.Elements().FirstOrDefault(e => e.Name.LocalName == inName);
            return arg == null ? "" : arg.Value;
        }

        /// <summary>
        /// The items of the named array parameter, e.g. "[1 2 3]".
        /// </summary>
        private static string Ints(XElement inRequest, string inName)
        {
            XElement arg = inRequest.Elements().FirstOrDefault(e => e.Name.LocalName == inName);
            return "[" + (arg == null ? "" : string.Join(" ", arg.Elements().Select(e => e.Value))) + "]";
        }

        /// <summary>
        /// Reads "sid,code" lines after a header line.
        /// </summary>
        private static void LoadCalibrationCodes(string inCsvFile)
        {
            foreach (string line in File.ReadAllLines(inCsvFile).Skip(1))
            {
                string[] fields = line.Split(',');
                if (fields.Length == 2)
                {
                    sCalibrationCodes[int.Parse(fields[0].Trim())] = fields[1].Trim();
                }
            }
        }

        private static void Log(string inText)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + inText);
            Console.Out.Flush();
        }
    }
}
