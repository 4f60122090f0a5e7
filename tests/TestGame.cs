using System;
using System.Globalization;
using System.IO;
using Play;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>What the tests read of the scene: an active object, the text an active Text shows.</summary>
	public abstract class GameTests
	{
		protected static UnityEngine.GameObject Find(string name) => UnityEngine.GameObject.Find(name);
		protected static string Text(string name) => Find(name)?.GetComponent<UnityEngine.UI.Text>()?.text;
	}

	/// <summary>A run of the game through play/'s host, unpaced (or paced to the clock), on a fresh data folder, from SceneIntro or a test scene.</summary>
	public sealed class TestGame : IDisposable
	{
		public readonly string DataPath;
		public readonly StringWriter Output = new StringWriter();
		public Host Host { get; private set; }

		public TestGame(string dataPath = null, string scene = "SceneIntro", bool paced = false)
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Host = new Host(DataPath, Output, paced);
			Host.Start(scene);
		}

		/// <summary>Runs player commands, one a line, and gives what the game printed meanwhile.</summary>
		public string Run(string commands)
		{
			int start = Output.GetStringBuilder().Length;
			foreach (string line in commands.Split('\n')) Host.Command(line);
			return Output.ToString().Substring(start);
		}

		/// <summary>Quits and starts the game again on the same data folder.</summary>
		public void Restart()
		{
			Host.Quit();
			Host = new Host(DataPath, Output);
			Host.Start();
		}

		public void Dispose()
		{
			Host.Quit();
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}
