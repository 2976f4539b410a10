/*
 * Drives the design assembly the way the designer does and checks the usage reports it sends. The
 * constructor points the default web proxy at a local Collector and turns on feedback and logging
 * under the current user's registry key. It also deletes the log file before each test, and
 * Dispose removes the key after it. Received waits for End lines in the log and then drains the
 * collector, and Whats pulls the What field from each body, so each test compares the reported
 * events with what it did. Table and Feature reach the providers through the assembly's
 * ProvideMetadata attribute, as the designer does.
 */
using System;
using System.ComponentModel;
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
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using TelemetryCollector;
using Xunit;

// Reports go out on the thread pool and share the registry, the log and the collector: one test at a time.
public class DesignAssemblyTests : IDisposable
{
    private const string FeedbackKey = @"Software\Infragistics\Feedback";
    private static readonly string LogPath = Path.GetTempPath() + "IGTelemetryLog.txt";
    private static readonly int CollectorPort = FreePort();
    /// <summary>
    /// The field is static, so one listener and one queue serve every test. This is why Received
    /// empties the queue completely each time.
    /// </summary>
    private static readonly Collector Collector = new Collector(CollectorPort);
    /// <summary>
    /// The ID is made once per run, written to the registry, and expected as the GUID in every
    /// report body.
    /// </summary>
    private static readonly string Id = Guid.NewGuid().ToString();
    private static readonly Assembly Who = typeof(XamDataTree).Assembly;

    public DesignAssemblyTests()
    {
        // Deleting the log lets LogLines and Received see only this test's lines. File.Delete does
        // not throw when the file is missing.
        File.Delete(LogPath);
        // Every request goes through this proxy whatever host it names, so the collector sees the
        // report's own URL and host.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + CollectorPort);
        SetFeedback(true);
    }

    public void Dispose()
    {
        // Passing false makes this a no-op when the key is already gone.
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
        // The body is matched by its prefix and suffix only, so the text between the Who name and
        // What is not checked.
        Assert.StartsWith("{\"Product\":\"WPF\",\"Control\":\"DataTree Component\", \"Version\":\"" + Who.GetName().Version + "\", \"Who\":\"" + Who.FullName + ", ", report.Body);
        Assert.EndsWith(", \"What\":\"Test report\", \"GUID\":\"" + Id + "\"}", report.Body);
        // LogLines strips each line's leading text up to the first ": ", so the logged body
        // compares equal to the received one.
        Assert.Equal(new[] { "Start: " + Who.FullName, report.Body, "End: " + Who.FullName }, LogLines());
    }

    [Fact]
    public void OptedOutReportIsOnlyLogged()
    {
        SetFeedback(false);
        Utility.SendWebRequest(new RequestData(Who, "Test report"));

        // Received still waits for the End line plus 300 ms, so a report sent late would show up
        // here.
        Assert.Empty(Received(1));
        Assert.Equal(new[] { "Start: " + Who.FullName, "End: " + Who.FullName }, LogLines());
    }

    [Fact]
    public void UnreachableCollectorIsLogged()
    {
        // This is a fresh free port with no listener behind it, so the connection fails.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FreePort());
        Utility.SendWebRequest(new RequestData(Who, "Test report"));

        // WaitForLog gives up after about 10 s and returns the log as it stands, so a missing
        // exception fails this assertion.
        Assert.Contains("System.Net.WebException", WaitForLog(log => log.Contains("WebException")));
    }

    [Fact]
    public void StartGivesFeaturesAndCategoryReportedOncePerControl()
    {
        AttributeTable table = Table();
        // The expected order follows the order of registration, with the initializer first.
        Assert.Equal(new[] { typeof(TelemetryDefaultInitializer), typeof(TelemetryDesignModeValueProvider) }, table.GetCustomAttributes(typeof(XamDataTree)).OfType<FeatureAttribute>().Select(feature => feature.FeatureProviderType));

        // Two tables are built, and both have the category, yet only one report is expected.
        foreach (AttributeTable each in new[] { table, Table() })
        {
            Assert.Equal("XamDataTree", each.GetCustomAttributes(typeof(XamDataTree), "ItemsSource").OfType<CategoryAttribute>().Single().Category);
        }
        Assert.Equal(new[] { "Properties XamDataTree" }, Whats(Received(1)));
    }

    [Fact]
    public void ControlCreationIsReportedOncePerInstance()
    {
        DefaultInitializer initializer = Feature<DefaultInitializer>();
        ModelItem item = NewItem();
        initializer.InitializeDefaults(item, new EditingContext());
        // Initializing the same item twice reports once, and a new item adds a second report, so
        // two are expected.
        initializer.InitializeDefaults(item, new EditingContext());
        initializer.InitializeDefaults(NewItem(), new EditingContext());

        Assert.Equal(new[] { "Creating Control XamDataTree", "Creating Control XamDataTree" }, Whats(Received(2)));
    }

    [Fact]
    public void DesignModeValueIsReportedOncePerControlType()
    {
        DesignModeValueProvider provider = Feature<DesignModeValueProvider>();
        PropertyIdentifier flowDirection = provider.Properties.Single();
        Assert.Equal("http://schemas.microsoft.com/winfx/2006/xaml/presentation", flowDirection.DeclaringTypeIdentifier.XmlNamespace);
        Assert.Equal("FrameworkElement", flowDirection.DeclaringTypeIdentifier.Name);
        Assert.Equal("FlowDirection", flowDirection.Name);

        object value = new object();
        Assert.Same(value, provider.TranslatePropertyValue(NewItem(), flowDirection, value));
        // A new item of the same control type adds no report.
        provider.TranslatePropertyValue(NewItem(), flowDirection, value);

        Assert.Equal(new[] { "DesignModeValue XamDataTree" }, Whats(Received(1)));
    }

    // The designer's way in: the provider that the assembly's ProvideMetadata names, and its table.
    private static AttributeTable Table()
    {
        ProvideMetadataAttribute provide = (ProvideMetadataAttribute)typeof(Utility).Assembly.GetCustomAttributes(typeof(ProvideMetadataAttribute), false).Single();
        return ((IProvideAttributeTable)Activator.CreateInstance(provide.MetadataProviderType, true)).AttributeTable;
    }

    private static T Feature<T>()
    {
        // Single throws unless exactly one feature's provider type is assignable to T.
        Type provider = Table().GetCustomAttributes(typeof(XamDataTree)).OfType<FeatureAttribute>().Single(feature => typeof(T).IsAssignableFrom(feature.FeatureProviderType)).FeatureProviderType;
        return (T)Activator.CreateInstance(provider);
    }

    private static ModelItem NewItem()
    {
        return new PlacedItem(new PlacedView(new XamDataTree()));
    }

    // The designer's own items, as it makes them for a XamDataTree placed on the design surface.
    private sealed class PlacedItem : ModelItem
    {
        public PlacedItem(ViewItem view)
        {
            View = view;
        }

        public override Type ItemType { get { return typeof(XamDataTree); } }
        public override ViewItem View { get; }
    }

    private sealed class PlacedView : ViewItem
    {
        public PlacedView(object platformObject)
        {
            PlatformObject = platformObject;
        }

        public override object PlatformObject { get; }
    }

    private static string[] Whats(Report[] reports)
    {
        // The capture stops at the next quote, and a body without a What field gives an empty
        // string.
        return reports.Select(report => Regex.Match(report.Body, "\"What\":\"([^\"]*)\"").Groups[1].Value).ToArray();
    }

    // Waits for the reports that were sent, as many as the log ends, and a little more for any that should not have been.
    private static Report[] Received(int ends)
    {
        WaitForLog(log => Regex.Matches(log, "End: ").Count >= ends);
        Thread.Sleep(300);
        // The count is read once, so each Take returns at once and a report arriving during this
        // line stays queued.
        return Enumerable.Range(0, Collector.Reports.Count).Select(i => Collector.Reports.Take()).ToArray();
    }

    private static string WaitForLog(Func<string, bool> done)
    {
        string log = "";
        // The check runs on the empty string before the first sleep, so the wait runs to at most
        // 100 × 100 ms, about 10 s.
        for (int i = 0; i < 100 && !done(log); i++)
        {
            Thread.Sleep(100);
            log = File.Exists(LogPath) ? File.ReadAllText(LogPath) : "";
        }
        return log;
    }

    private static string[] LogLines()
    {
        // IndexOf returns -1 on a line without ": ", so Substring(1) then drops only that line's
        // first character.
        return File.ReadAllLines(LogPath).Select(line => line.Substring(line.IndexOf(": ") + 2)).ToArray();
    }

    private static void SetFeedback(bool anonymousFeedback)
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(FeedbackKey))
        {
            // bool.ToString stores "True" or "False".
            key.SetValue("AnonymousFeedback", anonymousFeedback.ToString());
            key.SetValue("Logging", "True");
            key.SetValue("ID", Id);
        }
    }

    private static int FreePort()
    {
        // Port 0 lets the system pick a free port, which is read back and released.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
