// Stand-in for the game's server: one two-player match room with its score, kick-off barrier and
// match clock.
using System.Collections.Generic;

namespace GameServer
{
	internal class GameRoom
	{
		public int Id;
		public string Name;
		public readonly ClientConnection[] Players = new ClientConnection[2];
		public readonly int[] Countries = new int[2];
		public readonly int[] Goals = new int[2];
		public readonly HashSet<ClientConnection> Waiting = new HashSet<ClientConnection>();

		public bool ClockRunning;
		public long RunStartMs;        // monotonic time the clock last (re)started
		public long ElapsedBeforeMs;   // play time accumulated before RunStartMs
		public long LastClockSentMs;
		public bool GoldenGoal;        // time is up with level scores; the next goal ends the match
		public bool Finished;

		public long ElapsedMs(long nowMs)
		{
			return ClockRunning ? ElapsedBeforeMs + (nowMs - RunStartMs) : ElapsedBeforeMs;
		}

		public ClientConnection Other(ClientConnection player)
		{
			return Players[0] == player ? Players[1] : Players[0];
		}
	}
}
