using System;
using System.IO;
using Play;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// One run of the program in a folder of its own, driven as the player drives it.
	/// </summary>
	public sealed class Run : IDisposable
	{
		public readonly string data;

		public Run() : this((string)null) { }

		/// <summary>A run on data (null: a new folder), with the seed and the SNS type the start options give.</summary>
		public Run(string data, int seed = 1, string sns = "Dummy")
		{
			this.data = data ?? NewData();
			Game.Start(new Options { seed = seed, data = this.data, sns = sns });
		}

		/// <summary>A run with these start options, in their data folder.</summary>
		public Run(Options options)
		{
			data = options.data;
			Game.Start(options);
		}

		/// <summary>Runs typed commands and returns what the last one printed.</summary>
		public string Do(params string[] commands)
		{
			string output = null;
			foreach (string command in commands)
				output = Game.Command(command);
			return output;
		}

		/// <summary>Starts the program again on the same data, as a second run does.</summary>
		public Run Restart()
		{
			Game.Stop();
			return new Run(data);
		}

		/// <summary>A new folder's path, as a run's data folder.</summary>
		public static string NewData()
		{
			return Path.Combine(Path.GetTempPath(), "psa-" + Guid.NewGuid().ToString("N"));
		}

		/// <summary>An inactive object, so its components wake only once their fields are set.</summary>
		public static GameObject Off(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		public void Dispose()
		{
			Game.Stop();
		}
	}
}
