using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Jalvonor.Encrypt.Attachment.Tests
{
	// Runs the built program under Mono in a folder of its own, answers its windows with xdotool as
	// a user would, and reads its console log and the mail stand-in's outbox.
	public class ProgramRun : IDisposable
	{
		public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
		public readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
		private readonly StringBuilder _log = new StringBuilder();
		public string Program = Path.Combine(Root, "src/bin/Debug/net48/Verschluesselung.exe");
		private Process _process;

		public string Write(string name, string text = "Inhalt")
		{
			var path = Path.Combine(Dir, name);
			File.WriteAllText(path, text);
			return path;
		}

		public void Start(params string[] args)
		{
			_log.Clear();
			var info = new ProcessStartInfo("mono", "\"" + Program + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
				{
					WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8
				};
			info.EnvironmentVariables["MAPI_OUTBOX"] = Path.Combine(Dir, "outbox");
			_process = Process.Start(info);
			_process.OutputDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
			_process.BeginOutputReadLine();
		}

		// Waits for the window whose title matches the caption, focuses it and then does the action
		// on the focused window, e.g. "key Return" or "type --args 1 alice key Return", if any.
		public void User(string caption, string action)
		{
			Thread.Sleep(500);
			foreach (var command in new[] {"search --sync --onlyvisible --name \"" + caption + "\" windowfocus --sync", "sleep 0.5 " + action})
			{
				var xdotool = Process.Start("xdotool", command);
				if (!xdotool.WaitForExit(30000))
				{
					xdotool.Kill();
					Assert.Fail("Kein Fenster '" + caption + "':\n" + Finish(1));
				}
			}
		}

		public string Finish(int seconds = 60)
		{
			if (!_process.WaitForExit(seconds * 1000))
				_process.Kill();
			_process.WaitForExit();
			lock (_log) return _log.ToString();
		}

		public string Run(params string[] args)
		{
			Start(args);
			return Finish();
		}

		public string[] Outbox()
		{
			var outbox = Path.Combine(Dir, "outbox");
			return Directory.Exists(outbox) ? Directory.GetFiles(outbox).Select(File.ReadAllText).ToArray() : new string[0];
		}

		public void Dispose()
		{
			Directory.Delete(Dir, true);
		}
	}
}
