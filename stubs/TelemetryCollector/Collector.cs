// Stand-in for the usage collector at http://telemetry.example/collect, a server not to be had:
// it listens on http://+:PORT/, keeps each request it gets, answers 200, and as a program prints
// each request's method, URL and body. Reports reach it through the proxy setting.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading;

namespace TelemetryCollector
{
    public class Report
    {
        public string Method { get; set; }
        public Uri Url { get; set; }
        public string ContentType { get; set; }
        public string Body { get; set; }
    }

    public class Collector
    {
        public readonly BlockingCollection<Report> Reports = new BlockingCollection<Report>();
        private readonly HttpListener _listener = new HttpListener();

        public Collector(int port)
        {
            _listener.Prefixes.Add("http://+:" + port + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context = _listener.GetContext();
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    Reports.Add(new Report { Method = context.Request.HttpMethod, Url = context.Request.Url, ContentType = context.Request.ContentType, Body = reader.ReadToEnd() });
                }
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }

        public static void Main(string[] args)
        {
            Collector collector = new Collector(int.Parse(args[0]));
            Console.WriteLine("Collecting on port " + args[0]);
            foreach (Report report in collector.Reports.GetConsumingEnumerable())
            {
                Console.WriteLine(report.Method + " " + report.Url + " " + report.Body);
            }
        }
    }
}
