using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Menus.XamDataTreeDesign;
using Microsoft.Win32;
using TelemetryCollector;
using Xunit;

// Reports go out on the thread pool and share the registry, the log and the collector: one test at a time.
public class DesignAssemblyTests : IDisposable
{
    private const string FeedbackKey = @"Software\Infragistics\Feedback";
    private static readonly string LogPath = Path.GetTempPath() + "IGTelemetryLog.txt";
    private static readonly int CollectorPort = FreePort();
    private static readonly Collector Collector = new Collector(CollectorPort);
    private static readonly string Id = Guid.NewGuid().ToString();
    private static readonly Assembly Who = typeof(XamDataTree).Assembly;

    public DesignAssemblyTests()
    {
        File.Delete(LogPath);
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + CollectorPort);
        SetFeedback(true);
    }

    public void Dispose()
    {
        Registry.CurrentUser.DeleteSubKey(FeedbackKey, false);
    }

    [Fact]
    public void OptedInReportReachesCollectorAndLog()
    {
        Utility.SendWebRequest(new RequestData(Who, "Test report"));

        Report report = Received(1).Single();
        Assert.Equal("PUT", report.Method);
        Assert.Equal("telemetry.example", report.Url.Host);
        Assert.Equal("/collect", report.Url.AbsolutePath);
        Assert.Equal("application/json", report.ContentType);
        Assert.StartsWith("{\"Product\":\"WPF\",\"Control\":\"DataTree Component\", \"Version\":\"" + Who.GetName().Version + "\", \"Who\":\"" + Who.FullName + ", ", report.Body);
        Assert.EndsWith(", \"What\":\"Test report\", \"GUID\":\"" + Id + "\"}", report.Body);
        Assert.Equal(new[] { "Start: " + Who.FullName, report.Body, "End: " + Who.FullName }, LogLines());
    }

    [Fact]
    public void OptedOutReportIsOnlyLogged()
    {
        SetFeedback(false);
        Utility.SendWebRequest(new RequestData(Who, "Test report"));

        Assert.Empty(Received(1));
        Assert.Equal(new[] { "Start: " + Who.FullName, "End: " + Who.FullName }, LogLines());
    }

    [Fact]
    public void UnreachableCollectorIsLogged()
    {
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FreePort());
        Utility.SendWebRequest(new RequestData(Who, "Test report"));

        Assert.Contains("System.Net.WebException", WaitForLog(log => log.Contains("WebException")));
    }

    // Waits for the reports that were sent, as many as the log ends, and a little more for any that should not have been.
    private static Report[] Received(int ends)
    {
        WaitForLog(log => Regex.Matches(log, "End: ").Count >= ends);
        Thread.Sleep(300);
        return Enumerable.Range(0, Collector.Reports.Count).Select(i => Collector.Reports.Take()).ToArray();
    }

    private static string WaitForLog(Func<string, bool> done)
    {
        string log = "";
        for (int i = 0; i < 100 && !done(log); i++)
        {
            Thread.Sleep(100);
            log = File.Exists(LogPath) ? File.ReadAllText(LogPath) : "";
        }
        return log;
    }

    private static string[] LogLines()
    {
        return File.ReadAllLines(LogPath).Select(line => line.Substring(line.IndexOf(": ") + 2)).ToArray();
    }

    private static void SetFeedback(bool anonymousFeedback)
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(FeedbackKey))
        {
            key.SetValue("AnonymousFeedback", anonymousFeedback.ToString());
            key.SetValue("Logging", "True");
            key.SetValue("ID", Id);
        }
    }

    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
