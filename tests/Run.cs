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

		public Run() : this(Path.Combine(Path.GetTempPath(), "psa-" + Guid.NewGuid().ToString("N"))) { }

		public Run(string data, int seed = 1) : this(new Options { seed = seed, data = data }) { }

		/// <summary>A run with the start options given.</summary>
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

		public void Dispose()
		{
			Game.Stop();
		}
	}
}
