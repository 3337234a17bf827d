// Stand-in for the SmartFox client library's SmartFox class: the client connection. Connect opens
// a TCP socket in the background; a reader thread queues the server's messages, and ProcessEvents
// (called on the game's thread) applies them to the client state (MySelf, JoinedRooms,
// LastJoinedRoom) and calls the listeners registered for each event type.
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
	public class SmartFox
	{
		private readonly Dictionary<string, List<EventListenerDelegate>> m_listeners = new Dictionary<string, List<EventListenerDelegate>>();
		// Holds BaseEvents raised by the library itself and SFSObjects received from the server.
		private readonly Queue<object> m_incoming = new Queue<object>();
		private readonly object m_sendLock = new object();
		private readonly List<Room> m_joinedRooms = new List<Room>();

		private TcpClient m_socket;
		private NetworkStream m_stream;
		private volatile bool m_connected;
		private volatile bool m_connecting;
		private volatile bool m_manualDisconnect;

		public bool IsConnected { get { return m_connected; } }
		public Room LastJoinedRoom { get; private set; }
		public List<Room> JoinedRooms { get { return m_joinedRooms; } }
		public User MySelf { get; private set; }

		public void AddEventListener(string type, EventListenerDelegate listener)
		{
			List<EventListenerDelegate> list;
			if (!m_listeners.TryGetValue(type, out list))
			{
				list = new List<EventListenerDelegate>();
				m_listeners[type] = list;
			}
			list.Add(listener);
		}

		public void RemoveEventListener(string type, EventListenerDelegate listener)
		{
			List<EventListenerDelegate> list;
			if (m_listeners.TryGetValue(type, out list))
			{
				list.Remove(listener);
			}
		}

		public void RemoveAllEventListeners()
		{
			m_listeners.Clear();
		}

		/// <summary>Accepted for compatibility; this stand-in emits no log events.</summary>
		public void AddLogListener(LogLevel level, EventListenerDelegate listener)
		{
		}

		public void Connect(string host, int port)
		{
			if (m_connected || m_connecting)
			{
				return;
			}
			m_connecting = true;
			m_manualDisconnect = false;
			Thread thread = new Thread(delegate() { ConnectAndRead(host, port); });
			thread.IsBackground = true;
			thread.Name = "SmartFox reader";
			thread.Start();
		}

		public void Disconnect()
		{
			m_manualDisconnect = true;
			m_connected = false;
			TcpClient socket = m_socket;
			if (socket != null)
			{
				socket.Close();
			}
		}

		/// <summary>
		/// Host and port are ignored here, unlike the library, which opens a UDP socket to them
		/// before it reports the result.
		/// </summary>
		public void InitUDP(string host, int port)
		{
			// UDP traffic rides the TCP connection, so UDP is always "initialized".
			Hashtable args = new Hashtable();
			args["success"] = true;
			Enqueue(new SFSEvent(SFSEvent.UDP_INIT, args));
		}

		public void Send(IRequest request)
		{
			NetworkStream stream = m_stream;
			if (!m_connected || stream == null)
			{
				return;
			}
			try
			{
				lock (m_sendLock)
				{
					WireCodec.WriteFrame(stream, request.ToMessage());
				}
			}
			catch (Exception)
			{
				// A broken socket is reported by the reader thread as CONNECTION_LOST.
			}
		}

		public void ProcessEvents()
		{
			List<object> items;
			lock (m_incoming)
			{
				items = new List<object>(m_incoming);
				m_incoming.Clear();
			}
			foreach (object item in items)
			{
				BaseEvent evt = item as BaseEvent;
				if (evt == null)
				{
					evt = Apply((SFSObject)item);
				}
				else if (evt.Type == SFSEvent.CONNECTION_LOST)
				{
					m_joinedRooms.Clear();
					LastJoinedRoom = null;
					MySelf = null;
				}
				if (evt != null)
				{
					Dispatch(evt);
				}
			}
		}

		private void Dispatch(BaseEvent evt)
		{
			List<EventListenerDelegate> list;
			if (!m_listeners.TryGetValue(evt.Type, out list))
			{
				return;
			}
			// Copied because a listener may add or remove listeners.
			foreach (EventListenerDelegate listener in list.ToArray())
			{
				listener(evt);
			}
		}

		private void Enqueue(object item)
		{
			lock (m_incoming)
			{
				m_incoming.Enqueue(item);
			}
		}

		private void ConnectAndRead(string host, int port)
		{
			TcpClient socket = new TcpClient();
			try
			{
				socket.NoDelay = true;
				socket.Connect(host, port);
			}
			catch (Exception e)
			{
				socket.Close();
				m_connecting = false;
				Hashtable failed = new Hashtable();
				failed["success"] = false;
				failed["errorMessage"] = e.Message;
				Enqueue(new SFSEvent(SFSEvent.CONNECTION, failed));
				return;
			}

			m_socket = socket;
			m_stream = socket.GetStream();
			m_connected = true;
			m_connecting = false;
			Hashtable ok = new Hashtable();
			ok["success"] = true;
			ok["errorMessage"] = "";
			Enqueue(new SFSEvent(SFSEvent.CONNECTION, ok));

			string reason = "unknown";
			try
			{
				SFSObject message;
				while ((message = WireCodec.ReadFrame(m_stream)) != null)
				{
					Enqueue(message);
				}
			}
			catch (Exception e)
			{
				reason = e.Message;
			}

			socket.Close();
			if (m_socket == socket)
			{
				m_connected = false;
				m_stream = null;
				m_socket = null;
			}
			Hashtable lost = new Hashtable();
			// Besides "manual", the reason here can be "unknown" or any exception message, while
			// the library reports ClientDisconnectionReason values such as "idle", "kick" and
			// "ban".
			lost["reason"] = m_manualDisconnect ? "manual" : reason;
			Enqueue(new SFSEvent(SFSEvent.CONNECTION_LOST, lost));
		}

		/// <summary>Applies one server message to the client state and returns the event it raises (or null).</summary>
		private BaseEvent Apply(SFSObject msg)
		{
			Hashtable args = new Hashtable();
			switch (msg.GetUtfString(WireCodec.Kind))
			{
				case WireCodec.LoginOk:
					MySelf = new User(msg.GetInt(WireCodec.UserId), msg.GetUtfString(WireCodec.UserName));
					args["success"] = true;
					args["user"] = MySelf;
					// The LOGIN event here has no "data" entry, while the library's also passes
					// the server's login data as an ISFSObject.
					return new SFSEvent(SFSEvent.LOGIN, args);

				case WireCodec.LoginError:
					args["errorMessage"] = msg.GetUtfString(WireCodec.Error);
					// Only errorMessage is given, while the library's LOGIN_ERROR also carries an
					// errorCode.
					return new SFSEvent(SFSEvent.LOGIN_ERROR, args);

				case WireCodec.LogoutOk:
					m_joinedRooms.Clear();
					LastJoinedRoom = null;
					MySelf = null;
					return new SFSEvent(SFSEvent.LOGOUT, args);

				case WireCodec.ExtensionResponse:
					args["cmd"] = msg.GetUtfString(WireCodec.Cmd);
					args["params"] = msg.GetSFSObject(WireCodec.Params) ?? new SFSObject();
					args["room"] = FindRoom(msg.GetInt(WireCodec.Room));
					return new SFSEvent(SFSEvent.EXTENSION_RESPONSE, args);

				case WireCodec.RoomJoin:
					Room room = new Room(msg.GetInt(WireCodec.Room), msg.GetUtfString(WireCodec.RoomName));
					m_joinedRooms.Add(room);
					LastJoinedRoom = room;
					if (MySelf != null)
					{
						MySelf.PlayerId = msg.GetInt(WireCodec.PlayerId);
					}
					args["room"] = room;
					return new SFSEvent(SFSEvent.ROOM_JOIN, args);

				case WireCodec.UserExitRoom:
					args["user"] = new User(msg.GetInt(WireCodec.UserId), msg.GetUtfString(WireCodec.UserName));
					args["room"] = FindRoom(msg.GetInt(WireCodec.Room));
					return new SFSEvent(SFSEvent.USER_EXIT_ROOM, args);

				case WireCodec.RoomLeft:
					Room left = FindRoom(msg.GetInt(WireCodec.Room));
					if (left != null)
					{
						m_joinedRooms.Remove(left);
						LastJoinedRoom = m_joinedRooms.Count > 0 ? m_joinedRooms[m_joinedRooms.Count - 1] : null;
						if (MySelf != null)
						{
							MySelf.PlayerId = 0;
						}
					}
					return null;
			}
			return null;
		}

		private Room FindRoom(int id)
		{
			foreach (Room room in m_joinedRooms)
			{
				if (room.Id == id)
				{
					return room;
				}
			}
			return null;
		}
	}
}
