// Stand-in for the app maker's error-report server: ReportError.SendError posts each error
// report here, and this prints it to standard output as "[report] <body>", one line a report.
// Usage: dotnet run --project stubs/ReportServer [-- prefix]   (default http://127.0.0.1:5080/report/)
// Runs until killed or Ctrl+C.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ReportServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/report/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("[report-server] listening on " + prefix);
            Console.Out.Flush();

            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                listener.Stop();
            };

            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }

                try
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding ?? Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    if (context.Request.HttpMethod == "POST")
                    {
                        // One line a report, whatever line breaks the body holds.
                        Console.WriteLine("[report] " + body.Replace("\r", " ").Replace("\n", " "));
                        Console.Out.Flush();
                    }

                    byte[] answer = Encoding.UTF8.GetBytes("OK");
                    context.Response.StatusCode = 200;
                    context.Response.ContentType = "text/plain";
                    context.Response.ContentLength64 = answer.Length;
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("[report-server] " + ex.Message);
                }
            }

            return 0;
        }
    }
}
