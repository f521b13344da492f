// The start: a short host program that plays Unity's part. It builds what the app's scene held, runs the
// frames, and reads typed commands (screen, tap, type, back, wait, quit) in place of the touch screen.
using System;
using System.IO;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Path.Combine(Environment.CurrentDirectory, "PlayerData");
			string streaming = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--data") data = args[++i];
				else if (args[i] == "--streaming") streaming = args[++i];
			}
			var host = new Host();
			host.Start(Path.GetFullPath(data), streaming ?? Host.FindStreamingAssets());
			Console.WriteLine(host.Screen());
			string line;
			while (!host.QuitRequested && (line = Console.ReadLine()) != null)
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
