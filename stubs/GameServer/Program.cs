// Stand-in for the game's server (not available here): the console start,
// `dotnet run --project stubs/GameServer -- --port N` (5080 when not given).
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 5080;
			int at = Array.IndexOf(args, "--port");
			if (at >= 0 && at + 1 < args.Length) {
				port = int.Parse(args[at + 1]);
			}
			var server = Server.Start(port);
			Console.WriteLine("Game server stand-in listening on " + server.Url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
