// Stand-in for the SmartFox client library's wire protocol: the frame codec and message keys
// shared by the client stand-in and the game's server stand-in (the server links this file).
//
// A frame is a 4-byte big-endian payload length followed by the payload: one encoded SFSObject.
// An SFSObject is an int32 entry count, then per entry a string key and a tagged value.
// A tagged value is one tag byte and the value (BinaryWriter encoding, little-endian):
//   0 null, 1 bool, 2 int32, 3 int64, 4 float32, 5 utf string, 6 byte array (int32 length + bytes),
//   7 SFSObject, 8 SFSArray (int32 count + tagged values).
// Every message has a "k" (kind) string; the other keys depend on the kind (see below).
#nullable disable
using System;
using System.Collections.Generic;
using System.IO;
using Sfs2X.Entities.Data;

namespace Sfs2X.Util
{
	public static class WireCodec
	{
		public const string Kind = "k";

		// Client -> server kinds
		public const string Login = "login";          // user, pass, zone
		public const string Logout = "logout";
		public const string LeaveRoom = "leaveRoom";
		public const string Extension = "ext";        // cmd, params, room (-1 = zone level)

		// Server -> client kinds
		public const string LoginOk = "loginOk";      // uid, uname, zone
		public const string LoginError = "loginError"; // error
		public const string LogoutOk = "logoutOk";
		public const string ExtensionResponse = "extResponse"; // cmd, params, room (-1 = none)
		public const string RoomJoin = "roomJoin";    // room, rname, pid (1 or 2)
		public const string UserExitRoom = "userExitRoom"; // room, uid, uname (the user who left)
		public const string RoomLeft = "roomLeft";    // room: the receiver is no longer in it

		// Keys
		public const string User = "user";
		public const string Pass = "pass";
		public const string Zone = "zone";
		public const string Cmd = "cmd";
		public const string Params = "params";
		public const string Room = "room";
		public const string RoomName = "rname";
		public const string PlayerId = "pid";
		public const string UserId = "uid";
		public const string UserName = "uname";
		public const string Error = "error";

		public static SFSObject NewMessage(string kind)
		{
			SFSObject msg = new SFSObject();
			msg.PutUtfString(Kind, kind);
			return msg;
		}

		public static void WriteFrame(Stream stream, ISFSObject message)
		{
			MemoryStream body = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(body);
			writer.Write(0); // length placeholder
			WriteObject(writer, (SFSObject)message);
			writer.Flush();
			byte[] frame = body.ToArray();
			int length = frame.Length - 4;
			frame[0] = (byte)(length >> 24);
			frame[1] = (byte)(length >> 16);
			frame[2] = (byte)(length >> 8);
			frame[3] = (byte)length;
			stream.Write(frame, 0, frame.Length);
			stream.Flush();
		}

		/// <summary>Reads one frame; returns null when the stream ends cleanly before a frame.</summary>
		public static SFSObject ReadFrame(Stream stream)
		{
			byte[] head = new byte[4];
			if (!ReadFully(stream, head, true))
			{
				return null;
			}
			int length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
			byte[] payload = new byte[length];
			ReadFully(stream, payload, false);
			BinaryReader reader = new BinaryReader(new MemoryStream(payload));
			return ReadObject(reader);
		}

		private static bool ReadFully(Stream stream, byte[] buffer, bool eofAllowedAtStart)
		{
			int read = 0;
			while (read < buffer.Length)
			{
				int n = stream.Read(buffer, read, buffer.Length - read);
				if (n <= 0)
				{
					if (read == 0 && eofAllowedAtStart)
					{
						return false;
					}
					throw new EndOfStreamException("Connection closed inside a frame");
				}
				read += n;
			}
			return true;
		}

		private static void WriteObject(BinaryWriter writer, SFSObject obj)
		{
			writer.Write(obj.Entries.Count);
			foreach (KeyValuePair<string, object> entry in obj.Entries)
			{
				writer.Write(entry.Key);
				WriteValue(writer, entry.Value);
			}
		}

		private static void WriteValue(BinaryWriter writer, object value)
		{
			if (value == null) { writer.Write((byte)0); }
			else if (value is bool) { writer.Write((byte)1); writer.Write((bool)value); }
			else if (value is int) { writer.Write((byte)2); writer.Write((int)value); }
			else if (value is long) { writer.Write((byte)3); writer.Write((long)value); }
			else if (value is float) { writer.Write((byte)4); writer.Write((float)value); }
			else if (value is string) { writer.Write((byte)5); writer.Write((string)value); }
			else if (value is ByteArray)
			{
				byte[] bytes = ((ByteArray)value).Bytes ?? Array.Empty<byte>();
				writer.Write((byte)6);
				writer.Write(bytes.Length);
				writer.Write(bytes);
			}
			else if (value is SFSObject) { writer.Write((byte)7); WriteObject(writer, (SFSObject)value); }
			else if (value is SFSArray)
			{
				SFSArray array = (SFSArray)value;
				writer.Write((byte)8);
				writer.Write(array.Items.Count);
				foreach (object item in array.Items)
				{
					WriteValue(writer, item);
				}
			}
			else
			{
				throw new NotSupportedException("Cannot encode " + value.GetType().Name);
			}
		}

		private static SFSObject ReadObject(BinaryReader reader)
		{
			SFSObject obj = new SFSObject();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string key = reader.ReadString();
				obj.Put(key, ReadValue(reader));
			}
			return obj;
		}

		private static object ReadValue(BinaryReader reader)
		{
			byte tag = reader.ReadByte();
			switch (tag)
			{
				case 0: return null;
				case 1: return reader.ReadBoolean();
				case 2: return reader.ReadInt32();
				case 3: return reader.ReadInt64();
				case 4: return reader.ReadSingle();
				case 5: return reader.ReadString();
				case 6:
					ByteArray bytes = new ByteArray();
					bytes.Bytes = reader.ReadBytes(reader.ReadInt32());
					return bytes;
				case 7: return ReadObject(reader);
				case 8:
					SFSArray array = new SFSArray();
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						array.Items.Add(ReadValue(reader));
					}
					return array;
				default: throw new InvalidDataException("Unknown value tag " + tag);
			}
		}
	}
}
