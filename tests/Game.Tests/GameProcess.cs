using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Host;

namespace Game.Tests
{
    // Runs the game as the player does: the host program (and, where asked, the game's server stand-in), driven by
    // the host's typed commands. Each command's output is what the host printed until it was done.
    public sealed class GameProcess : IDisposable
    {
        static readonly string Root = GameRunner.FindRoot();
        readonly Process m_Host;
        Process m_Server;
        readonly BlockingCollection<string> m_Lines = new BlockingCollection<string>();
        readonly StringBuilder m_Log = new StringBuilder();
        int m_Seq;

        public string DataDir { get; }
        public string ServerUrl { get; private set; }
        public string Log { get { lock (m_Log) return m_Log.ToString(); } }

        public GameProcess(bool withServer = true, string dataDir = null, string serverUrl = null)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "slice-test-" + Guid.NewGuid().ToString("N"));
            ServerUrl = serverUrl;
            if (withServer && ServerUrl == null) StartServer();
            var psi = new ProcessStartInfo("dotnet", Quote(Dll("Host")) + " --data " + Quote(DataDir))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                UseShellExecute = false, WorkingDirectory = Root,
            };
            psi.Environment.Remove("GAME_SERVER");
            if (ServerUrl != null) psi.Environment["GAME_SERVER"] = ServerUrl;
            m_Host = Process.Start(psi);
            m_Host.OutputDataReceived += (s, e) => { if (e.Data != null) { lock (m_Log) m_Log.AppendLine(e.Data); m_Lines.Add(e.Data); } };
            m_Host.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (m_Log) m_Log.AppendLine(e.Data); };
            m_Host.BeginOutputReadLine();
            m_Host.BeginErrorReadLine();
        }

        static string Quote(string s) { return "\"" + s + "\""; }
        static string Dll(string name)
        {
            var here = Path.GetDirectoryName(typeof(GameProcess).Assembly.Location);
            return Path.GetFullPath(Path.Combine(here, "..", "..", name, Path.GetFileName(here), name + ".dll"));
        }

        void StartServer()
        {
            var psi = new ProcessStartInfo("dotnet", Quote(Dll("GameServer")) + " --port 0") { RedirectStandardOutput = true, UseShellExecute = false };
            m_Server = Process.Start(psi);
            var first = m_Server.StandardOutput.ReadLine();
            ServerUrl = first.Substring(first.IndexOf("http", StringComparison.Ordinal));
        }

        public void StopServer()
        {
            if (m_Server == null) return;
            m_Server.Kill();
            m_Server.WaitForExit();
            m_Server = null;
        }

        // Sends one typed command and returns what the host printed while carrying it out.
        public string Run(string command, int timeoutSeconds = 120)
        {
            string mark = "> wait 0 #" + (++m_Seq);
            m_Host.StandardInput.WriteLine(command);
            m_Host.StandardInput.WriteLine(mark.Substring(2));
            m_Host.StandardInput.Flush();
            var output = new StringBuilder();
            var until = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            string line;
            while (m_Lines.TryTake(out line, Math.Max(0, (int)(until - DateTime.UtcNow).TotalMilliseconds)))
            {
                if (line == mark) return output.ToString();
                output.AppendLine(line);
            }
            throw new TimeoutException("'" + command + "' did not finish; output so far:\n" + output + "\nlog:\n" + Log);
        }

        public string Screen() { return Run("screen"); }

        // Sends a command after which the host should end by itself; true when it ended within the time.
        public bool EndsAfter(string command, int timeoutSeconds = 30)
        {
            m_Host.StandardInput.WriteLine(command);
            m_Host.StandardInput.Flush();
            return m_Host.WaitForExit(timeoutSeconds * 1000);
        }

        public void Dispose()
        {
            try
            {
                if (!m_Host.HasExited)
                {
                    m_Host.StandardInput.WriteLine("quit");
                    m_Host.StandardInput.Close();
                    if (!m_Host.WaitForExit(20000)) m_Host.Kill();
                }
            }
            catch (Exception) { }
            StopServer();
        }
    }
}
