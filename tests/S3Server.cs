using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tides.Tests
{
    /// <summary>
    /// The S3 replacement for a test: moto_server on a free loopback port, seeded by stubs/S3/seed.py (as the README
    /// does it), with AWS_ENDPOINT_URL_S3 pointing this process's S3 clients at it. Dispose stops it.
    /// </summary>
    public sealed class S3Server : IDisposable
    {
        Process server;
        public string Endpoint { get; }

        public S3Server()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Endpoint = "http://127.0.0.1:" + port;
            server = Process.Start(new ProcessStartInfo("moto_server", $"-H 127.0.0.1 -p {port}") { RedirectStandardOutput = true, RedirectStandardError = true });
            server.OutputDataReceived += delegate { };
            server.ErrorDataReceived += delegate { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            for (int i = 0; !Answers(port); i++)
            {
                if (i == 150 || server.HasExited) throw new InvalidOperationException("moto_server did not start on " + Endpoint);
                Thread.Sleep(100);
            }
            var seed = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(Root(), "stubs", "S3", "seed.py")}\" {Endpoint}") { RedirectStandardError = true });
            string errors = seed.StandardError.ReadToEnd();
            seed.WaitForExit();
            if (seed.ExitCode != 0) throw new InvalidOperationException("seed.py failed: " + errors);
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", Endpoint);
            // The SDK's standard retries give up on a stopped server in about 3 s (its legacy default takes 34 s).
            Environment.SetEnvironmentVariable("AWS_RETRY_MODE", "standard");
        }

        static bool Answers(int port)
        {
            try { using var c = new TcpClient("127.0.0.1", port); return true; }
            catch (SocketException) { return false; }
        }

        static string Root()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "S3", "seed.py"))) dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>Stops the server (the endpoint stays set, so downloads now fail as with no network).</summary>
        public void Stop()
        {
            if (server == null) return;
            server.Kill(true);
            server.WaitForExit();
            server.Dispose();
            server = null;
        }

        public void Dispose()
        {
            Stop();
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", null);
            Environment.SetEnvironmentVariable("AWS_RETRY_MODE", null);
        }
    }
}
