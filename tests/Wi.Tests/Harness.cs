using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Wi.Tests
{
    static class Paths
    {
        // The tests run from tests/Wi.Tests/bin/CONFIG/net10.0; the other projects build beside them.
        static readonly DirectoryInfo Bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));

        public static string Output(string project)
        {
            return Path.Combine(Bin.Parent.Parent.Parent.Parent.Parent.FullName, project, "bin", Bin.Parent.Name, Bin.Name);
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }

    /// <summary>
    /// A process whose output is collected as it comes and whose input can be typed.
    /// </summary>
    class Run : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public Run(string dll, string args, string workDir)
        {
            var info = new ProcessStartInfo("dotnet", $"\"{dll}\" {args}")
            {
                WorkingDirectory = workDir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            process = new Process { StartInfo = info };
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        public void Type(params string[] lines)
        {
            foreach (var line in lines) process.StandardInput.WriteLine(line);
        }

        public bool WaitFor(string text, int seconds = 30)
        {
            for (var t = 0; t < seconds * 10 && !Output.Contains(text); t++) Thread.Sleep(100);
            return Output.Contains(text);
        }

        /// <summary>
        /// Types the lines, then quit, and returns all the output once the process has ended.
        /// </summary>
        public string Quit(params string[] lines)
        {
            Type(lines);
            Type("quit");
            // The untimed wait, once the process has ended, lets the last output lines arrive.
            if (process.WaitForExit(60000)) process.WaitForExit();
            return Output;
        }

        public virtual void Dispose()
        {
            if (!process.HasExited) process.Kill(true);
            process.Dispose();
        }
    }

    /// <summary>
    /// The database stand-in of stubs/ on a free loopback port.
    /// </summary>
    class StandIn : Run
    {
        public readonly string Url;

        public StandIn(string args = "") : this(Paths.FreePort(), args)
        {
        }

        StandIn(int port, string args) : base(Path.Combine(Paths.Output("stubs/RalsaFenDbService"), "RalsaFenDbService.dll"), $"--port {port} {args}", AppContext.BaseDirectory)
        {
            Url = $"http://127.0.0.1:{port}";
            if (!WaitFor("listening")) throw new Exception("The stand-in did not start: " + Output);
        }
    }

    /// <summary>
    /// Wi, copied to a folder of its own whose config points at the given stand-ins and broker
    /// port, and run with that folder as its working folder.
    /// </summary>
    class WiRun : Run
    {
        public readonly string Folder;

        public WiRun(string folder, string args) : base(Path.Combine(folder, "Wi.dll"), args, folder)
        {
            Folder = folder;
        }

        static WiRun()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(Root, true);
        }

        static readonly string Root = Directory.CreateTempSubdirectory("wi-tests-").FullName;

        public static string Install(StandIn production, StandIn sandbox = null, int mqttPort = 1883)
        {
            var folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            var from = Paths.Output("Wi");
            foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(from, folder));
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(from, folder));
            var config = Path.Combine(folder, "Wi.dll.config");
            File.WriteAllText(config, File.ReadAllText(config)
                .Replace("http://127.0.0.1:5080", production.Url)
                .Replace("http://127.0.0.1:5081", (sandbox ?? production).Url)
                .Replace("\"1883\"", $"\"{mqttPort}\""));
            return folder;
        }
    }
}
