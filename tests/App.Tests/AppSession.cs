// Starts the app the way the Player does, against the backend stand-in on a free loopback port, and drives it
// with the Player's typed commands.
using System.Diagnostics;
using System.Text;
using Backend;

namespace App.Tests
{
	public sealed class AppSession : IDisposable
	{
		public BackendServer Backend { get; }
		public string DataFolder { get; }
		readonly string root;
		readonly string streamingAssets;

		public AppSession()
		{
			root = Directory.CreateTempSubdirectory("app-tests").FullName;
			Backend = BackendServer.Start(0);
			// The test's copy of the seed points the servidores rows at this backend.
			streamingAssets = Path.Combine(root, "StreamingAssets");
			Directory.CreateDirectory(streamingAssets);
			foreach (string file in Directory.GetFiles(Player.Host.FindStreamingAssets()))
				File.WriteAllText(Path.Combine(streamingAssets, Path.GetFileName(file)),
					File.ReadAllText(file).Replace("127.0.0.1:8085", "127.0.0.1:" + Backend.Port));
			DataFolder = Path.Combine(root, "data");
		}

		/// <summary>The commands that choose a country on the first screen and go on as a customer to the login page.</summary>
		public static string[] ToLogin(string country)
		{
			return new[] { "tap seleccionarPaisPlaceHolder", "tap " + country, "tap soyClienteCybeno" };
		}

		/// <summary>The commands that log in with e-mail and password from a fresh start.</summary>
		public static string[] LogIn(string country, string email, string password)
		{
			return ToLogin(country).Concat(new[] { "tap Número Cybeno", "type " + email, "tap btnLoginContinuar", "tap Contraseña", "type " + password, "tap ingresar" }).ToArray();
		}

		/// <summary>Logs in from a fresh start and declines the notifications question, leaving the dashboard, then the commands.</summary>
		public static string[] Home(string country, string email, params string[] then)
		{
			return LogIn(country, email, "Cybeno123").Append("tap NO").Concat(then).ToArray();
		}

		/// <summary>Runs the Player on this session's data folder with the commands; returns the screen after the last one.</summary>
		public string Play(params string[] commands)
		{
			string[] screens = Screens(commands.Length > 0 ? commands : new[] { "screen" });
			return screens[screens.Length - 1];
		}

		/// <summary>
		/// Runs the Player on this session's data folder, with the hosts the code names mapped to this backend, and returns the
		/// screen after each command. A command may be a Func&lt;string&gt;: it is worked out once the commands before it are
		/// done (e.g. a PIN the backend has just sent).
		/// </summary>
		public string[] Screens(params object[] commands)
		{
			var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = root };
			foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--data", DataFolder, "--streaming", streamingAssets,
			                               "--host-map", "*.mobileconnect.ralvenor.com=" + Backend.BaseUrl, "--host-map", "maps.googleapis.com=" + Backend.BaseUrl })
				start.ArgumentList.Add(arg);
			using var player = Process.Start(start);
			var output = new StringBuilder();
			int echoes = 0;
			player.OutputDataReceived += (s, e) => { lock (output) { output.Append(e.Data).Append('\n'); if (e.Data?.StartsWith("> ") == true) echoes++; } };
			player.ErrorDataReceived += (s, e) => { };
			player.BeginOutputReadLine();
			player.BeginErrorReadLine();
			var syncs = new HashSet<int>();
			int sent = 0;
			foreach (object command in commands.Append("quit"))
			{
				if (command is Func<string> later)
				{
					// A "screen" echoes only once every command before it is done.
					player.StandardInput.WriteLine("screen");
					syncs.Add(sent++);
					var until = DateTime.Now.AddMinutes(2);
					while (Volatile.Read(ref echoes) < sent && DateTime.Now < until && !player.HasExited)
						Thread.Sleep(50);
				}
				player.StandardInput.WriteLine(command is Func<string> f ? f() : (string)command);
				sent++;
			}
			player.StandardInput.Close();
			if (!player.WaitForExit(TimeSpan.FromMinutes(3)))
			{
				player.Kill(true);
				throw new TimeoutException("the Player did not finish: " + output);
			}
			player.WaitForExit();
			string[] chunks = output.ToString().Split("\n> ");
			// chunk 0 is the first screen; chunk i+1 is command i's echo and the screen after it
			return chunks.Skip(1).Where((c, i) => !syncs.Contains(i)).Select(c => c.Substring(c.IndexOf('\n') + 1)).ToArray();
		}

		public void Dispose()
		{
			Backend.Stop();
			Directory.Delete(root, true);
		}
	}
}
