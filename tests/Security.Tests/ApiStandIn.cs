using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Security.Tests
{
    /// <summary>
    /// Starts the enableApi stand-in (stubs/EnableApi) once for the test run, on a free loopback port with a new
    /// data folder, and points ENABLE_API_URL at it before RestDataProvider is first touched.
    /// </summary>
    internal static class ApiStandIn
    {
        /// <summary>
        /// Lazy's default thread-safe mode runs Start at most once; if Start throws, that exception
        /// is cached and rethrown on every later access.
        /// </summary>
        private static readonly Lazy<string> Started = new Lazy<string>(Start);

        internal static string DataFolder => Started.Value;

        internal static void EnsureStarted()
        {
            _ = Started.Value;
        }

        private static string Start()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once so that the
            // server process can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var prefix = "http://127.0.0.1:" + port + "/enableApi/";
            var dataFolder = UserDataCollection.NewTempFolder();
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EnableApi.exe");
            var server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + prefix + " \"" + dataFolder + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Kills the server when the test process exits or its domain unloads, unless it has
            // already exited.
            EventHandler stop = (sender, args) => { if (!server.HasExited) server.Kill(); };
            AppDomain.CurrentDomain.ProcessExit += stop;
            AppDomain.CurrentDomain.DomainUnload += stop;

            // 100 tries with 100 ms pauses give the server about ten seconds; a refused connection
            // or a non-success status raises WebException and leads to another try.
            for (var attempt = 0; attempt < 100; attempt++)
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        client.DownloadString(prefix + "public/forceCacheUpdate");
                    }
                    // Set only once the server has answered, so code that reads this variable gets
                    // a URL with a running server behind it.
                    Environment.SetEnvironmentVariable("ENABLE_API_URL", prefix);
                    return dataFolder;
                }
                catch (WebException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("enableApi stand-in did not start");
        }
    }
}
