// Stand-in for the game's NVP server: the program that runs it on 127.0.0.1.
using System;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// Runs the game-server stand-in on 127.0.0.1 until the process is stopped (Ctrl+C).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 0;
			if (args.Length != 2 || args[0] != "--port" || !int.TryParse(args[1], out port)) {
				Console.Error.WriteLine("usage: dotnet run --project stubs/GameServer -- --port N   (0: a free port)");
				return 2;
			}
			using (Server server = new Server(port)) {
				Console.WriteLine("game server at " + server.url + ", time at " + server.url + "time");
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
