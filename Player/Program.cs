// The start: a short host program that plays Unity's part. It builds what the app's scene held, runs the
// frames, and reads typed commands (screen, tap, type, back, wait, quit) in place of the touch screen.
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Path.Combine(Environment.CurrentDirectory, "PlayerData");
			string streaming = null;
			// player.json beside the program: hostMap points hosts the code names (Mobile Connect, the static map) at this machine.
			string settings = Path.Combine(AppContext.BaseDirectory, "player.json");
			if (File.Exists(settings))
				foreach (var entry in JsonDocument.Parse(File.ReadAllText(settings)).RootElement.GetProperty("hostMap").EnumerateObject())
					WWW.HostMap[entry.Name] = entry.Value.GetString();
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--data") data = args[++i];
				else if (args[i] == "--streaming") streaming = args[++i];
				else if (args[i] == "--host-map")
				{
					string[] map = args[++i].Split('=', 2);
					if (map.Length == 2) WWW.HostMap[map[0]] = map[1];
				}
			}
			var host = new Host();
			host.Start(Path.GetFullPath(data), streaming ?? Host.FindStreamingAssets());
			Console.WriteLine(host.Screen());
			string line;
			while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
			{
				if (line.Trim() == "quit")
					break;
				Console.WriteLine("> " + line);
				Console.WriteLine(host.Command(line));
			}
			// As Unity does when the app quits, the preferences are written out (the app's own "restore" wipes its data folder).
			UnityEngine.PlayerPrefs.Save();
			return 0;
		}
	}
}
