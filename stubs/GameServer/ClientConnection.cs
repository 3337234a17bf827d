// Stand-in for the game's server: one connected client (socket, login state, queue/room membership).
using System;
using System.Net.Sockets;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace GameServer
{
	internal class ClientConnection
	{
		public readonly TcpClient Socket;
		public readonly NetworkStream Stream;
		private readonly object m_sendLock = new object();

		public bool LoggedIn;
		public int UserId;
		public string Name;
		public int Country;
		public ISFSObject Choice; // the country, team and captain sent with findMatch
		public GameRoom Room;
		public int PlayerIndex; // 0 = player one (left team), 1 = player two (right team)

		public ClientConnection(TcpClient socket)
		{
			Socket = socket;
			Stream = socket.GetStream();
		}

		public void Send(ISFSObject message)
		{
			try
			{
				lock (m_sendLock)
				{
					WireCodec.WriteFrame(Stream, message);
				}
			}
			catch (Exception)
			{
				// The reader thread notices the broken socket and cleans up.
			}
		}

		public override string ToString()
		{
			return Name + "#" + UserId;
		}
	}
}
