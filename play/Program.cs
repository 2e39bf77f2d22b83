using System;

namespace Play
{
	/// <summary>
	/// The start: does the Unity player's part. Reads the player's commands from standard input,
	/// one a line, until "quit" or the end of the input.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			Options options;
			try {
				options = Options.Parse(args);
			} catch (ArgumentException e) {
				Console.Error.WriteLine(e.Message);
				Console.Error.WriteLine(Options.usage);
				return 2;
			}
			Game.Start(options);
			string line;
			while (Game.running && (line = Console.ReadLine()) != null) {
				string output = line.Trim().Length > 0 ? Game.Command(line) : string.Empty;
				if (output.Length > 0)
					Console.WriteLine(output);
			}
			Game.Stop();
			return 0;
		}
	}
}
