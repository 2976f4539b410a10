/*
 * Queues usage reports on the thread pool and, when the current user's registry settings opt in,
 * sends each one as a JSON PUT request. AddTelemetryAttributes records the FrameworkElement type,
 * then registers TelemetryDefaultInitializer and TelemetryDesignModeValueProvider on a control
 * type. Each report is a RequestData pair of assembly and action text. ThreadSendWebRequest
 * handles it on a worker thread, reading settings and writing optional log lines under one shared
 * lock.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace Infragistics.Controls.Menus.XamDataTreeDesign
{
    internal class RequestData
    {
        public System.Reflection.Assembly Who { get; private set; }
        public string What { get; private set; }

        public RequestData(System.Reflection.Assembly who, string what)
        {
            this.Who = who;
            this.What = what;
        }
    }

    internal static class Utility
    {
        private static readonly object _lock = new object();
        /// <summary>
        /// Read once when the class initializes: the product name and version of the host process,
        /// with the file description used when the product name is empty; both go into every
        /// report's Who field.
        /// </summary>
        private static System.Diagnostics.FileVersionInfo currentProcessFileVersionInfo = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileVersionInfo;
        private static string ProductName = String.IsNullOrEmpty(currentProcessFileVersionInfo.ProductName) ? currentProcessFileVersionInfo.FileDescription : currentProcessFileVersionInfo.ProductName;
        private static string ProductVersion = currentProcessFileVersionInfo.ProductVersion;

        internal static void SendWebRequest(RequestData requestData)
        {
            // Runs on a pool thread so the designer call that raised the report does not wait on
            // the registry or the network.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadSendWebRequest), requestData);
        }

        internal static void AddTelemetryAttributes(Microsoft.Windows.Design.Metadata.AttributeTableBuilder builder, Type type)
        {
            // Must come before the provider feature is added, because the provider's constructor
            // needs FrameworkElementType to register Tag.
            TelemetryDesignModeValueProvider.Initialize(type);
            builder.AddCustomAttributes(type, new System.Attribute[]
                                              {
                                                  new Microsoft.Windows.Design.Features.FeatureAttribute(typeof(TelemetryDefaultInitializer)),
                                                  new Microsoft.Windows.Design.Features.FeatureAttribute(typeof(TelemetryDesignModeValueProvider))
                                              });
        }

        internal static void Log(string textToLog)
        {
            // The lock keeps concurrent pool threads from interleaving lines or opening the
            // temp-folder file at the same time.
            lock (Utility._lock)
            {
                using (StreamWriter w = File.AppendText(Path.GetTempPath() + "IGTelemetryLog.txt"))
                {
                    w.WriteLine(DateTime.Now.ToString() + ": " + textToLog);
                }
            }
        }

        internal static void ThreadSendWebRequest(object stateInfo)
        {
            Boolean anonymousFeedback = false;
            Boolean bLogging = false;

            String guid = String.Empty;

            try
            {
                RequestData requestData = (RequestData)stateInfo;
                // An absent key or value leaves the defaults: no sending, no logging and an empty
                // ID. A DWORD of 1 converts to true, while a string such as "1" throws and ends
                // the request in the catch below.
                lock (Utility._lock)
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Infragistics\Feedback"))
                {
                    if (key != null)
                    {
                        Object objectAnonymousFeedback = key.GetValue("AnonymousFeedback");
                        if (objectAnonymousFeedback != null)
                            anonymousFeedback = Convert.ToBoolean(objectAnonymousFeedback);

                        Object logging = key.GetValue("Logging");
                        if (logging != null)
                            bLogging = Convert.ToBoolean(logging);

                        Object objectID = key.GetValue("ID");
                        if (objectID != null)
                            guid = Convert.ToString(objectID);


                    }
                }
                if (bLogging)
                {
                    Log("Start: " + requestData.Who.FullName);
                }

                if (anonymousFeedback)
                {
                    Version version = requestData.Who.GetName().Version;

                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create("http://telemetry.example/collect");
                    webRequest.ContentType = "application/json";
                    webRequest.Method = "PUT";
                    webRequest.KeepAlive = false;

                    ASCIIEncoding encoding = new ASCIIEncoding();

                    String product = "WPF";
                    // Strips the fixed suffix from the assembly description, so "Foo for WPF -
                    // Design Assembly" becomes "Foo".
                    String control = AssemblyRef.AssemblyDescriptionBase.Replace(" for WPF - Design Assembly", "");

                    String json = "{" +
                        "\"Product\":" + "\"" + product + "\"" + "," +
                        "\"Control\":" + "\"" + control + "\"" + ", "  +
                        "\"Version\":" + "\"" + version.ToString() + "\"" + ", " +
                        "\"Who\":" + "\"" + requestData.Who + ", " + ProductName + ", " + ProductVersion + "\"" + ", " +
                        "\"What\":" + "\"" + requestData.What + "\"" + ", " +
                        "\"GUID\":" + "\"" + guid + "\"" + "}";

                    if (bLogging)
                    {
                        Log(json);
                    }

                    Byte[] encodedJson = encoding.GetBytes(json);

                    // ASCII encoding gives one byte per character, turning any non-ASCII character
                    // into '?', and the length is set before the request stream is opened.
                    webRequest.ContentLength = encodedJson.Length;

                    using (Stream requestStream = webRequest.GetRequestStream())
                    {
                        requestStream.Write(encodedJson, 0, encodedJson.Length);
                    }
                    webRequest.GetResponse().Close();
                }
                if (bLogging)
                {
                    Log("End: " + requestData.Who.FullName);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, network or registry, is swallowed, and it is written to the log
                // only if Logging had already been read as true.
                if (bLogging)
                {
                    Log(ex.ToString());
                }
            }            
        }
    }
}
