using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace QuavoZa.Tests
{
    /// <summary>
    /// The Wide stand-in as the README starts it (stubs/WideServer/start), on a free loopback port.
    /// </summary>
    public class WideServerProcess : IDisposable
    {
        private readonly Process process;

        public WideServerProcess()
        {
            Port = FreePort();
            // setsid puts the script in a new session, so its process id is also its process group
            // id; Dispose relies on that to stop every child the script starts.
            process = Process.Start(new ProcessStartInfo("setsid", "bash " + Path.Combine(WideFixture.RepositoryRoot, "stubs", "WideServer", "start") + " " + Port) { UseShellExecute = false, RedirectStandardOutput = true });
            var waited = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        // Any successful download counts as ready; the content is not checked.
                        client.DownloadString(Url + "bumblebeeservice.aspx");
                        return;
                    }
                }
                catch (WebException) when (waited.Elapsed < TimeSpan.FromSeconds(60))
                {
                    // Retries every 250 ms. After 60 seconds the filter no longer matches, so the
                    // WebException propagates and the constructor fails.
                    Thread.Sleep(250);
                }
            }
        }

        public int Port { get; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port + "/wide/"; }
        }

        public static int FreePort()
        {
            // Port 0 makes the operating system pick an unused port; the listener is closed again
            // so that the server script can bind that number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // The leading minus sends SIGTERM to the whole process group started with setsid, not
            // only to the bash process.
            Process.Start("kill", "-TERM -- -" + process.Id).WaitForExit();
            // Waits at most ten seconds and does not check whether the process actually exited.
            process.WaitForExit(10000);
        }
    }

    /// <summary>
    /// Takes the mail of one SMTP session after another on a loopback port and keeps each mail's
    /// data as it came.
    /// </summary>
    public class SmtpListener : IDisposable
    {
        /// <summary>
        /// Port 0 gives each listener its own free port; tests read it from Port after
        /// construction.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly System.Collections.Concurrent.BlockingCollection<string> Mails = new System.Collections.Concurrent.BlockingCollection<string>();

        public SmtpListener()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // Only one client is served at a time; the next session is accepted only after
                    // the current one quits or disconnects.
                    using (var client = listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    using (var reader = new StreamReader(stream, Encoding.ASCII))
                    using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                    {
                        writer.WriteLine("220 localhost");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Only the first word is compared, upper-cased, so "ehlo x" and "EHLO
                            // x" are handled the same way.
                            var command = line.Split(' ')[0].ToUpperInvariant();
                            if (command == "DATA")
                            {
                                writer.WriteLine("354 go on");
                                var mail = new StringBuilder();
                                // Lines are collected up to the lone "." terminator, which is not
                                // stored. Each body line is kept as sent, with CRLF line endings
                                // from AppendLine.
                                while ((line = reader.ReadLine()) != ".")
                                {
                                    mail.AppendLine(line);
                                }
                                Mails.Add(mail.ToString());
                                writer.WriteLine("250 queued");
                            }
                            else if (command == "QUIT")
                            {
                                writer.WriteLine("221 bye");
                                break;
                            }
                            else
                            {
                                // Every command other than DATA and QUIT, including MAIL and RCPT,
                                // is simply acknowledged.
                                writer.WriteLine(command == "EHLO" ? "250 localhost" : "250 ok");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        /// <summary>
        /// Stopping the listener makes the blocked AcceptTcpClient throw, which ends Serve through
        /// its catch.
        /// </summary>
        public void Dispose()
        {
            listener.Stop();
        }
    }
}
