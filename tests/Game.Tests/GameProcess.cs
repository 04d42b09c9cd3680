// Runs the program as a player would: the start (host/) in its own process, on its own data folder, pointed at a
// game server on this machine, driven by typed commands; the screen is read back as text.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Game.Tests
{
	public sealed class GameProcess : IDisposable
	{
		private readonly Process m_process;
		private readonly StringBuilder m_output = new StringBuilder();
		private readonly StringBuilder m_log = new StringBuilder();
		private int m_read;

		public string dataFolder { get; private set; }

		// resources: a folder of assets to read instead of the ones beside the program (see ShortMatchResources).
		// developmentBuild: the program as a development build (the setting UNITY_DEVELOPMENT_BUILD), with its debug tools.
		// cheat: one of the developers' switches (AppManager.cheats) turned on.
		public GameProcess(int serverPort, string dataFolder = null, string scene = null, string resources = null, bool developmentBuild = false, string cheat = null)
		{
			this.dataFolder = dataFolder ?? Directory.CreateTempSubdirectory("game-").FullName;
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" --fast" + (scene != null ? " --scene " + scene : "") + (resources != null ? " --resources \"" + resources + "\"" : "") + (cheat != null ? " --cheat " + cheat : ""));
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.Environment["UNITY_PERSISTENT_DATA"] = this.dataFolder;
			info.Environment["HYDRA_SERVER"] = "127.0.0.1:" + serverPort;
			info.Environment["WWW_REDIRECT"] = "http://127.0.0.1:" + serverPort;
			if (developmentBuild) info.Environment["UNITY_DEVELOPMENT_BUILD"] = "1";
			m_process = Process.Start(info);
			m_process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_output) m_output.Append(e.Data).Append('\n'); };
			m_process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (m_log) m_log.Append(e.Data).Append('\n'); };
			m_process.BeginOutputReadLine();
			m_process.BeginErrorReadLine();
		}

		// A copy of the program's assets whose game settings give a match of the given length in seconds: the
		// match clock runs in real time.
		public static string ShortMatchResources(int seconds)
		{
			string folder = Directory.CreateTempSubdirectory("resources-").FullName;
			string source = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(folder, Path.GetRelativePath(source, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			string config = Path.Combine(folder, "Config", "GameConfig.json");
			File.WriteAllText(config, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(config), "\"m_maxTime\": *[0-9.]+", "\"m_maxTime\": " + seconds));
			return folder;
		}

		public string log { get { lock (m_log) return m_log.ToString(); } }

		public void Send(string command)
		{
			m_process.StandardInput.WriteLine(command);
			m_process.StandardInput.Flush();
		}

		// The next screen picture.
		public string Screen()
		{
			Send("screen");
			return ReadUntil("--\n", 30);
		}

		// Runs the game a second at a time until the screen shows the text; returns that screen.
		public string WaitFor(string text, int seconds = 60)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			string screen = "";
			while (DateTime.UtcNow < end)
			{
				Send("wait 1");
				screen = Screen();
				if (screen.Contains(text)) return screen;
			}
			throw new TimeoutException("The screen never showed " + text + ":\n" + screen + "\nLog:\n" + log);
		}

		// Clicks an object; returns whether the click reached it.
		public bool Click(string name)
		{
			Send("click " + Quote(name));
			return ReadUntil("\n", 30).Contains("clicked");
		}

		public bool Type(string name, string text)
		{
			Send("type " + Quote(name) + " " + Quote(text));
			return ReadUntil("\n", 30).StartsWith("typed");
		}

		private static string Quote(string word)
		{
			return word.Contains(' ') ? "\"" + word + "\"" : word;
		}

		private string ReadUntil(string end, int seconds)
		{
			DateTime deadline = DateTime.UtcNow.AddSeconds(seconds);
			while (DateTime.UtcNow < deadline)
			{
				lock (m_output)
				{
					string all = m_output.ToString();
					int at = all.IndexOf(end, m_read, StringComparison.Ordinal);
					if (at >= 0)
					{
						string part = all.Substring(m_read, at + end.Length - m_read);
						m_read = at + end.Length;
						return part;
					}
				}
				if (m_process.HasExited) break;
				Thread.Sleep(10);
			}
			throw new TimeoutException("No answer from the program. Log:\n" + log);
		}

		public void Dispose()
		{
			try
			{
				if (!m_process.HasExited)
				{
					Send("quit");
					if (!m_process.WaitForExit(10000)) m_process.Kill(true);
				}
			}
			catch (Exception) { }
			m_process.Dispose();
		}
	}
}
