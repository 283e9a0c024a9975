using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KAcRcusaBD.Tests
{
    /// <summary>
    /// Runs the stand-in server (stubs/AppServer, from its build output) with mono on a free
    /// loopback port, with the providers Clientes and Pedidos.
    /// </summary>
    public sealed class AppServerFixture : IDisposable
    {
        Process process;

        public string Port { get; } = FreePort();

        public AppServerFixture()
        {
            Start();
        }

        public static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }

        void Start()
        {
            // The tests run from tests/KAcRcusaBD.Tests/bin/CONFIGURATION/net10.0.
            var output = new DirectoryInfo(AppContext.BaseDirectory);
            string exe = Path.Combine(output.FullName, "../../../../../stubs/AppServer/bin", output.Parent.Name, "net48/AppServer.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " Clientes Pedidos") { RedirectStandardOutput = true });
            var listening = new ManualResetEventSlim();
            process.OutputDataReceived += (sender, e) => { if (e.Data != null && e.Data.Contains("listening")) listening.Set(); };
            process.BeginOutputReadLine();
            if (!listening.Wait(TimeSpan.FromSeconds(30)))
                throw new InvalidOperationException("The stand-in server did not start: " + exe);
        }

        /// <summary>Ends the stand-in and starts it again on the same port.</summary>
        public void Restart()
        {
            Dispose();
            Start();
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
