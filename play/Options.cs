using System;
using System.IO;

namespace Play
{
	/// <summary>
	/// The start's options: the seed, where data is kept, and the settings an inspector would hold
	/// that a run must change.
	/// </summary>
	public class Options
	{
		public const string usage = "usage: dotnet run --project play -- [--seed N] [--data DIR] [--sns Dummy|Test] [--client Dummy|Test|NorneFen_NVP] [--server URL] [--channel NAME] [--offerwall STATUS]";

		public int seed = 1;
		public string data = Path.Combine(Environment.CurrentDirectory, "playdata");
		public string sns = "Dummy";
		public string client = "Dummy";
		/// <summary>What the Android host sends at start: the sales channel and the offer-wall status.</summary>
		public string channel = "unknow";
		public string offerWall = "0";
		/// <summary>The game server the NVP client posts to; its time request is this URL's "time".</summary>
		public string server = "http://127.0.0.1:8080/";

		public static Options Parse(string[] args)
		{
			Options o = new Options();
			for (int i = 0; i < args.Length; i++) {
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i]) {
				case "--seed":
					if (!int.TryParse(value, out o.seed))
						throw new ArgumentException("--seed takes a whole number");
					i++;
					break;
				case "--data":
					if (value == null)
						throw new ArgumentException("--data takes a folder");
					o.data = Path.GetFullPath(value);
					i++;
					break;
				case "--server":
					if (value == null)
						throw new ArgumentException("--server takes a URL");
					o.server = value;
					i++;
					break;
				case "--sns":
				case "--client":
					if (value == null)
						throw new ArgumentException(args[i] + " takes a type name");
					if (args[i] == "--sns")
						o.sns = value;
					else
						o.client = value;
					i++;
					break;
				case "--channel":
				case "--offerwall":
					if (value == null)
						throw new ArgumentException(args[i] + " takes a value");
					if (args[i] == "--channel")
						o.channel = value;
					else
						o.offerWall = value;
					i++;
					break;
				default:
					throw new ArgumentException("unknown option " + args[i]);
				}
			}
			return o;
		}
	}
}
