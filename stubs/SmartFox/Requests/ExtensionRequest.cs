// Stand-in for the SmartFox client library's ExtensionRequest: a command with parameters for the
// server extension, at zone level (no room) or room level. useUDP is accepted and ignored: every
// request travels over the TCP connection.
#nullable disable
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace Sfs2X.Requests
{
	public class ExtensionRequest : IRequest
	{
		private readonly string m_cmd;
		private readonly ISFSObject m_params;
		private readonly Room m_room;

		public ExtensionRequest(string cmd, ISFSObject parameters) : this(cmd, parameters, null, false)
		{
		}

		public ExtensionRequest(string cmd, ISFSObject parameters, Room room, bool useUDP)
		{
			m_cmd = cmd;
			m_params = parameters ?? new SFSObject();
			m_room = room;
		}

		SFSObject IRequest.ToMessage()
		{
			SFSObject msg = WireCodec.NewMessage(WireCodec.Extension);
			msg.PutUtfString(WireCodec.Cmd, m_cmd);
			msg.PutSFSObject(WireCodec.Params, m_params);
			msg.PutInt(WireCodec.Room, m_room != null ? m_room.Id : -1);
			return msg;
		}
	}
}
