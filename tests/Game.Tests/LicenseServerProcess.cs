/*
 * Starts the LicenseServer.dll that sits beside the tests under dotnet, on a port chosen by
 * FreePort, and exposes its loopback URL; Dispose kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Game.Tests
{
    /// <summary>The licence-server stand-in (stubs/LicenseServer) on a free port of this machine.</summary>
    sealed class LicenseServerProcess : IDisposable
    {
        readonly Process process;

        public readonly string Url;

        public LicenseServerProcess()
        {
            var port = FreePort();
            Url = "http://127.0.0.1:" + port;
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "LicenseServer.dll"));
            start.ArgumentList.Add(port.ToString());
            process = Process.Start(start);
            // Blocks until the server prints its first line, so the URL isn't handed out before
            // then.
            process.StandardOutput.ReadLine();
        }

        /// <summary>A port that nothing listens on.</summary>
        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, and stopping the listener at once releases
            // it again.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            process.Kill();
            process.Dispose();
        }
    }
}
