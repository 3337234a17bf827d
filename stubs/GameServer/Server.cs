// Stand-in for the game's server: accepts the game's clients over TCP (wire format in the SmartFox
// stand-in's WireCodec), logs them into any zone, pairs them into two-player match rooms, relays
// match messages, keeps score and the match clock, and answers the game's two HTTP look-ups
// (server director and region list). Everything binds to 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace GameServer
{
	public class Server
	{
		/// <summary>TCP port for game clients. 0 picks a free port; Start then sets the real one.</summary>
		public int Port { get; set; } = 9933;
		/// <summary>HTTP port for the director and region look-ups. 0 or less: no HTTP side.</summary>
		public int HttpPort { get; set; } = 8090;
		/// <summary>Length of a match (play time) in seconds.</summary>
		public int MatchSeconds { get; set; } = 90;
		/// <summary>Zone name the director look-up hands out (any zone is accepted at login).</summary>
		public string Zone { get; set; } = "GameZone";
		/// <summary>Where the one-line-per-event log goes.</summary>
		public TextWriter Log { get; set; } = Console.Out;

		private static readonly Dictionary<string, string> Relays = new Dictionary<string, string>
		{
			{ "sendTeamState", "teamState" },
			{ "sendBallKick", "ballKicked" },
			{ "sendNewOwner", "ballNewOwner" },
			{ "sendTackle", "tackle" },
			{ "sendKickoffInput", "kickoffInput" },
		};

		// All game state below is guarded by m_sync.
		private readonly object m_sync = new object();
		private readonly List<ClientConnection> m_clients = new List<ClientConnection>();
		private readonly List<ClientConnection> m_queue = new List<ClientConnection>();
		private readonly List<GameRoom> m_rooms = new List<GameRoom>();
		private readonly Dictionary<int, int> m_countryScores = new Dictionary<int, int>();
		private int m_nextUserId;
		private int m_nextRoomId;

		private readonly Stopwatch m_monotonic = Stopwatch.StartNew();
		private TcpListener m_listener;
		private HttpListener m_http;
		private Timer m_clockTimer;
		private volatile bool m_stopping;

		public void Start()
		{
			m_stopping = false;
			m_listener = new TcpListener(IPAddress.Loopback, Port);
			m_listener.Start();
			Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
			StartThread("accept", AcceptLoop);

			if (HttpPort > 0)
			{
				m_http = new HttpListener();
				m_http.Prefixes.Add("http://127.0.0.1:" + HttpPort + "/");
				m_http.Start();
				StartThread("http", HttpLoop);
			}

			m_clockTimer = new Timer(delegate(object state) { ClockTick(); }, null, 100, 100);
			Print("listening on 127.0.0.1:" + Port + " (tcp)" + (m_http != null ? ", http://127.0.0.1:" + HttpPort + "/" : "") + ", match " + MatchSeconds + " s");
		}

		public void Stop()
		{
			m_stopping = true;
			if (m_clockTimer != null) { m_clockTimer.Dispose(); m_clockTimer = null; }
			if (m_listener != null) { m_listener.Stop(); m_listener = null; }
			if (m_http != null) { m_http.Close(); m_http = null; }
			lock (m_sync)
			{
				foreach (ClientConnection client in m_clients)
				{
					client.Socket.Close();
				}
			}
			Print("stopped");
		}

		private static void StartThread(string name, ThreadStart body)
		{
			Thread thread = new Thread(body);
			thread.IsBackground = true;
			thread.Name = name;
			thread.Start();
		}

		private void Print(string line)
		{
			lock (Log)
			{
				Log.WriteLine("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + line);
				Log.Flush();
			}
		}

		private long NowMs { get { return m_monotonic.ElapsedMilliseconds; } }

		// ---------------------------------------------------------------- TCP

		private void AcceptLoop()
		{
			TcpListener listener = m_listener;
			while (!m_stopping)
			{
				TcpClient socket;
				try
				{
					socket = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return; // listener stopped
				}
				socket.NoDelay = true;
				ClientConnection client = new ClientConnection(socket);
				lock (m_sync)
				{
					m_clients.Add(client);
				}
				StartThread("client", delegate() { ReadLoop(client); });
			}
		}

		private void ReadLoop(ClientConnection client)
		{
			try
			{
				SFSObject message;
				while ((message = WireCodec.ReadFrame(client.Stream)) != null)
				{
					lock (m_sync)
					{
						Handle(client, message);
					}
				}
			}
			catch (Exception)
			{
				// connection dropped
			}
			client.Socket.Close();
			lock (m_sync)
			{
				m_clients.Remove(client);
				m_queue.Remove(client);
				if (client.LoggedIn)
				{
					Print("disconnect: " + client);
				}
				LeaveRoom(client);
			}
		}

		private void Handle(ClientConnection client, SFSObject message)
		{
			switch (message.GetUtfString(WireCodec.Kind))
			{
				case WireCodec.Login:
					HandleLogin(client, message);
					break;
				case WireCodec.Logout:
					if (client.LoggedIn)
					{
						m_queue.Remove(client);
						LeaveRoom(client);
						client.LoggedIn = false;
						Print("logout: " + client);
						client.Send(WireCodec.NewMessage(WireCodec.LogoutOk));
					}
					break;
				case WireCodec.LeaveRoom:
					LeaveRoom(client);
					break;
				case WireCodec.Extension:
					if (client.LoggedIn)
					{
						ISFSObject parameters = message.GetSFSObject(WireCodec.Params) ?? new SFSObject();
						HandleExtension(client, message.GetUtfString(WireCodec.Cmd), parameters);
					}
					break;
			}
		}

		private void HandleLogin(ClientConnection client, SFSObject message)
		{
			if (client.LoggedIn)
			{
				SFSObject error = WireCodec.NewMessage(WireCodec.LoginError);
				error.PutUtfString(WireCodec.Error, "Already logged in");
				client.Send(error);
				return;
			}
			client.UserId = ++m_nextUserId;
			string name = message.GetUtfString(WireCodec.User);
			bool taken = false;
			foreach (ClientConnection other in m_clients)
			{
				if (other != client && other.LoggedIn && other.Name == name)
				{
					taken = true;
				}
			}
			client.Name = string.IsNullOrEmpty(name) || taken ? "guest" + client.UserId : name;
			client.LoggedIn = true;
			string zone = message.GetUtfString(WireCodec.Zone);
			Print("login: " + client + " into zone " + zone);

			SFSObject reply = WireCodec.NewMessage(WireCodec.LoginOk);
			reply.PutInt(WireCodec.UserId, client.UserId);
			reply.PutUtfString(WireCodec.UserName, client.Name);
			reply.PutUtfString(WireCodec.Zone, zone);
			client.Send(reply);
		}

		// ---------------------------------------------------------------- extension commands

		private void HandleExtension(ClientConnection client, string cmd, ISFSObject parameters)
		{
			// Zone-level commands (accepted with or without a room).
			switch (cmd)
			{
				case "getTime":
					SFSObject time = new SFSObject();
					time.PutLong("time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
					SendExtension(client, "time", time, null);
					return;
				case "getScores":
					SendExtension(client, "scoresResponse", ScoresParams(), client.Room);
					return;
				case "findMatch":
					FindMatch(client, parameters);
					return;
			}

			// Room-level commands.
			GameRoom room = client.Room;
			if (room == null)
			{
				return;
			}
			ClientConnection other = room.Other(client);
			string relayed;
			if (Relays.TryGetValue(cmd, out relayed))
			{
				// A new owner goes to both players in the order the server takes it, so a ball taken by
				// both at once ends with one owner on each.
				if (cmd == "sendNewOwner")
				{
					SendExtension(client, relayed, parameters, room);
				}
				SendExtension(other, relayed, parameters, room);
				return;
			}
			switch (cmd)
			{
				case "waitOpponent":
					room.Waiting.Add(client);
					if (room.Waiting.Count == 2)
					{
						room.Waiting.Clear();
						SendExtension(room.Players[0], "changeState", new SFSObject(), room);
						SendExtension(room.Players[1], "changeState", new SFSObject(), room);
						if (!room.GoldenGoal && !room.Finished && !room.ClockRunning)
						{
							room.ClockRunning = true;
							room.RunStartMs = NowMs;
							room.LastClockSentMs = NowMs - 1000; // send the clock on the next tick
						}
					}
					break;
				case "sendGoal":
					Goal(room, other);
					break;
			}
		}

		private ISFSObject ScoresParams()
		{
			SFSArray scores = new SFSArray();
			foreach (KeyValuePair<int, int> entry in m_countryScores)
			{
				SFSObject score = new SFSObject();
				score.PutInt("country", entry.Key);
				score.PutInt("score", entry.Value);
				scores.AddSFSObject(score);
			}
			SFSObject result = new SFSObject();
			result.PutSFSArray("scoresArray", scores);
			return result;
		}

		private void FindMatch(ClientConnection client, ISFSObject choice)
		{
			if (client.Room != null || m_queue.Contains(client))
			{
				return;
			}
			int country = choice.GetInt("country");
			client.Country = country;
			client.Choice = choice;
			m_queue.Add(client);
			Print("queued: " + client + " (country " + country + ")");
			if (m_queue.Count < 2)
			{
				return;
			}

			GameRoom room = new GameRoom();
			room.Id = ++m_nextRoomId;
			room.Name = "match" + room.Id;
			for (int i = 0; i < 2; i++)
			{
				ClientConnection player = m_queue[0];
				m_queue.RemoveAt(0);
				room.Players[i] = player;
				room.Countries[i] = player.Country;
				player.Room = room;
				player.PlayerIndex = i;
			}
			m_rooms.Add(room);
			Print("paired: " + room.Name + ": " + room.Players[0] + " (country " + room.Countries[0] + ", left) vs "
				+ room.Players[1] + " (country " + room.Countries[1] + ", right)");

			for (int i = 0; i < 2; i++)
			{
				// Each player learns the opponent's country, team and captain first.
				SendExtension(room.Players[i], "matchFound", room.Players[1 - i].Choice, null);
				SFSObject join = WireCodec.NewMessage(WireCodec.RoomJoin);
				join.PutInt(WireCodec.Room, room.Id);
				join.PutUtfString(WireCodec.RoomName, room.Name);
				join.PutInt(WireCodec.PlayerId, i + 1);
				room.Players[i].Send(join);
			}
		}

		private void Goal(GameRoom room, ClientConnection scorer)
		{
			if (room.Finished)
			{
				return;
			}
			PauseClock(room);
			room.Goals[scorer.PlayerIndex]++;
			Print("goal: " + room.Name + ": " + scorer + " scores, " + room.Goals[0] + "-" + room.Goals[1]);
			foreach (ClientConnection player in room.Players)
			{
				SFSObject goal = new SFSObject();
				goal.PutInt("leftGoals", room.Goals[0]);
				goal.PutInt("rigthGoals", room.Goals[1]);
				goal.PutBool("myGoal", player == scorer);
				SendExtension(player, "goal", goal, room);
			}
			if (room.GoldenGoal)
			{
				EndMatch(room);
			}
		}

		private void PauseClock(GameRoom room)
		{
			if (room.ClockRunning)
			{
				room.ElapsedBeforeMs = room.ElapsedMs(NowMs);
				room.ClockRunning = false;
			}
		}

		private void EndMatch(GameRoom room)
		{
			room.Finished = true;
			PauseClock(room);
			int winner = room.Goals[0] > room.Goals[1] ? 0 : 1;
			AddPoints(room.Countries[winner], 3);
			AddPoints(room.Countries[1 - winner], 1);
			Print("end: " + room.Name + ": " + room.Players[0] + " " + room.Goals[0] + "-" + room.Goals[1] + " "
				+ room.Players[1] + ", winner " + room.Players[winner] + " (country " + room.Countries[winner] + ")");
			SendExtension(room.Players[0], "endGame", new SFSObject(), room);
			SendExtension(room.Players[1], "endGame", new SFSObject(), room);
		}

		private void AddPoints(int country, int points)
		{
			int current;
			m_countryScores.TryGetValue(country, out current);
			m_countryScores[country] = current + points;
		}

		private void LeaveRoom(ClientConnection client)
		{
			GameRoom room = client.Room;
			if (room == null)
			{
				return;
			}
			ClientConnection other = room.Other(client);
			if (!room.Finished)
			{
				Print("leave: " + client + " left " + room.Name + " before the end; match abandoned");
				SendExtension(other, "opponentDisconect", new SFSObject(), room);
				SFSObject exit = WireCodec.NewMessage(WireCodec.UserExitRoom);
				exit.PutInt(WireCodec.Room, room.Id);
				exit.PutInt(WireCodec.UserId, client.UserId);
				exit.PutUtfString(WireCodec.UserName, client.Name);
				other.Send(exit);
			}
			else
			{
				Print("leave: " + client + " left " + room.Name + " after the end; room closed");
			}
			// The room closes: both players are out of it.
			room.Finished = true;
			room.ClockRunning = false;
			m_rooms.Remove(room);
			foreach (ClientConnection player in room.Players)
			{
				player.Room = null;
				SFSObject left = WireCodec.NewMessage(WireCodec.RoomLeft);
				left.PutInt(WireCodec.Room, room.Id);
				player.Send(left);
			}
		}

		private static void SendExtension(ClientConnection client, string cmd, ISFSObject parameters, GameRoom room)
		{
			SFSObject message = WireCodec.NewMessage(WireCodec.ExtensionResponse);
			message.PutUtfString(WireCodec.Cmd, cmd);
			message.PutSFSObject(WireCodec.Params, parameters);
			message.PutInt(WireCodec.Room, room != null ? room.Id : -1);
			client.Send(message);
		}

		// ---------------------------------------------------------------- match clock

		private void ClockTick()
		{
			lock (m_sync)
			{
				long now = NowMs;
				long matchMs = MatchSeconds * 1000L;
				foreach (GameRoom room in m_rooms.ToArray())
				{
					if (!room.ClockRunning)
					{
						continue;
					}
					long elapsed = room.ElapsedMs(now);
					if (elapsed >= matchMs)
					{
						room.ClockRunning = false;
						room.ElapsedBeforeMs = matchMs;
						SendClock(room, 0);
						if (room.Goals[0] == room.Goals[1])
						{
							room.GoldenGoal = true;
							Print("golden goal: " + room.Name + ": time up at " + room.Goals[0] + "-" + room.Goals[1]);
							SendExtension(room.Players[0], "goldenGoal", new SFSObject(), room);
							SendExtension(room.Players[1], "goldenGoal", new SFSObject(), room);
						}
						else
						{
							EndMatch(room);
						}
					}
					else if (now - room.LastClockSentMs >= 1000)
					{
						room.LastClockSentMs = now;
						SendClock(room, matchMs - elapsed);
					}
				}
			}
		}

		/// <summary>The game time is the time left to play, as the game's clock shows it.</summary>
		private static void SendClock(GameRoom room, long leftMs)
		{
			foreach (ClientConnection player in room.Players)
			{
				SFSObject clock = new SFSObject();
				clock.PutLong("gameTime", leftMs);
				SendExtension(player, "gameClock", clock, room);
			}
		}

		// ---------------------------------------------------------------- HTTP

		private void HttpLoop()
		{
			HttpListener http = m_http;
			while (!m_stopping)
			{
				HttpListenerContext context;
				try
				{
					context = http.GetContext();
				}
				catch (Exception)
				{
					return; // listener closed
				}
				try
				{
					AnswerHttp(context);
				}
				catch (Exception)
				{
					// client went away mid-answer
				}
			}
		}

		private void AnswerHttp(HttpListenerContext context)
		{
			string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
			string body = null;
			if (parts.Length == 3 && parts[0] == "services" && parts[2] == "cascade")
			{
				body = "{\"ip\":\"127.0.0.1\",\"config\":{\"zone\":\"" + Zone + "\",\"protocol\":\"tcp\",\"maxLatency\":500}}";
			}
			else if (string.Join("/", parts) == "papi-sss/v2/config/sss")
			{
				body = "{\"data\":{\"regions\":{\"local\":\"1\"},\"version\":1}}";
			}
			Print("http: GET " + context.Request.Url.AbsolutePath + (body != null ? "" : " (404)"));

			HttpListenerResponse response = context.Response;
			byte[] bytes = Encoding.UTF8.GetBytes(body ?? "{\"error\":\"not found\"}");
			response.StatusCode = body != null ? 200 : 404;
			response.ContentType = "application/json";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}
	}
}
