// Starts the app the way the Player does, against the backend stand-in on a free loopback port, and drives it
// with the Player's typed commands.
using System.Diagnostics;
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
			return ToLogin(country).Concat(new[] { "tap placeHolderIdenti", "type " + email, "tap btnLoginContinuar", "tap contrasenaPlaceHo", "type " + password, "tap ingresar" }).ToArray();
		}

		/// <summary>Runs the Player on this session's data folder with the commands; returns the screen after the last one.</summary>
		public string Play(params string[] commands)
		{
			var start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = root,
			};
			foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--data", DataFolder, "--streaming", streamingAssets })
				start.ArgumentList.Add(arg);
			using var player = Process.Start(start);
			player.ErrorDataReceived += (s, e) => { };
			player.BeginErrorReadLine();
			var output = player.StandardOutput.ReadToEndAsync();
			foreach (string command in commands.Append("quit"))
				player.StandardInput.WriteLine(command);
			player.StandardInput.Close();
			if (!player.WaitForExit(TimeSpan.FromMinutes(3)))
			{
				player.Kill(true);
				throw new TimeoutException("the Player did not finish: " + output.Result);
			}
			string[] screens = output.Result.Split("\n> ");
			return screens[screens.Length - 1];
		}

		public void Dispose()
		{
			Backend.Stop();
			Directory.Delete(root, true);
		}
	}
}
