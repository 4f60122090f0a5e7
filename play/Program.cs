using System;
using System.Globalization;

namespace Play
{
	/// <summary>
	/// Starts the game at SceneIntro and reads one command a line from standard input (see README.md).
	/// The data folder is the --data argument, else GAME_DATA, else ./data; --scene starts at another scene.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? "data", scene = "SceneIntro";
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--data") data = args[i + 1];
				if (args[i] == "--scene") scene = args[i + 1];
			}
			var host = new Host(data, Console.Out, paced: true);
			host.Start(scene);
			string line;
			while (!host.Stopped && (line = Console.ReadLine()) != null)
				host.Command(line);
			host.Quit();
			return 0;
		}
	}
}
