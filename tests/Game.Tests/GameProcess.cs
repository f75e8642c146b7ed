using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Host;
using Xunit;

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

        // A player who has played before: a fresh data folder whose PlayerPrefs file holds the given JSON.
        public static GameProcess WithPrefs(string prefsJson)
        {
            var data = Path.Combine(Path.GetTempPath(), "slice-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), prefsJson);
            return new GameProcess(dataDir: data);
        }

        // A saved player (PlayerData as the game writes it) past levels 1..maxPassed with three stars each, holding the
        // given (item id, count) pairs, with all lessons done, so levels are played by free cuts.
        public static GameProcess Player(int maxPassed, params int[] itemAndCount)
        {
            var items = Enumerable.Range(0, itemAndCount.Length / 2).Select(i => string.Format("\"{0}\":{{\"id\":{0},\"lastProductTime\":0,\"num\":{1}}}", itemAndCount[2 * i], itemAndCount[2 * i + 1]));
            var levels = Enumerable.Range(1, maxPassed).Select(lv => "\"" + lv + "\":{\"isPass\":true,\"maxStar\":3}");
            string save = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"itemMap\":{" + string.Join(",", items) + "},\"lvMap\":{" + string.Join(",", levels) + "}}"));
            return WithPrefs("{ \"Tutorial_Slash\": 1, \"Tutorial_Slash_SliceStar\": 1, \"Tutorial_Slash_SliceStar2\": 1, \"Tutorial_Bonus\": 1, \"PlayerData\": \"" + save + "\" }");
        }

        // A swipe between world points of a level, which the camera shows at pixel (360 + 128x, 640 + 128y).
        public static string Swipe(float x1, float y1, float x2, float y2)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "swipe {0} {1} {2} {3}", 360 + 128 * x1, 640 + 128 * y1, 360 + 128 * x2, 640 + 128 * y2);
        }

        // From the start: main -> play -> map (past the sign-in) -> chapter 1 -> level 1, then on by the pause popup's skip
        // (free for a passed level) to the given level. Returns the screen while level 1 loads.
        public string OpenLevel(int level = 1)
        {
            Run("wait 120");
            Run("click @BtnPlay");
            Run("wait 180");
            if (Screen().Contains("Canvas_Singin")) Run("click btnClose");
            Run("wait 30");
            Run("click @Item_chapter_tpl(Clone)");
            Run("wait 30");
            Run("click @Item_level_tpl(Clone)");
            var loading = Screen();
            Run("wait 150");
            for (int lv = 1; lv < level; lv++)
            {
                Run("click @BtnPause");
                Run("wait 20");
                Run("click BtnSkip");
                Run("wait 100");
            }
            Assert.Contains("== canvas_game", Screen());
            return loading;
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
