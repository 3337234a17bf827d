// Stand-in for the game's server: command-line entry point.
// Usage: GameServer [--port N] [--http N] [--match-seconds N]
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Server server = new Server();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				int value = int.Parse(args[i + 1]);
				switch (args[i])
				{
					case "--port": server.Port = value; break;
					case "--http": server.HttpPort = value; break;
					case "--match-seconds": server.MatchSeconds = value; break;
					default:
						Console.Error.WriteLine("Usage: GameServer [--port N] [--http N] [--match-seconds N]");
						return 2;
				}
			}

			ManualResetEvent quit = new ManualResetEvent(false);
			Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
			{
				e.Cancel = true;
				quit.Set();
			};
			// SIGTERM (e.g. kill) stops the server the same way.
			PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, delegate(PosixSignalContext context)
			{
				context.Cancel = true;
				quit.Set();
			});
			server.Start();
			Console.WriteLine("Press Ctrl+C to stop.");
			quit.WaitOne();
			server.Stop();
			term.Dispose();
			return 0;
		}
	}
}
