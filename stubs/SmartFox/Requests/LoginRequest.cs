// Stand-in for the SmartFox client library's LoginRequest: logs a user name into a zone.
#nullable disable
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace Sfs2X.Requests
{
	public class LoginRequest : IRequest
	{
		private readonly string m_user;
		private readonly string m_pass;
		private readonly string m_zone;

		public LoginRequest(string user, string pass, string zone)
		{
			m_user = user;
			m_pass = pass;
			m_zone = zone;
		}

		SFSObject IRequest.ToMessage()
		{
			SFSObject msg = WireCodec.NewMessage(WireCodec.Login);
			msg.PutUtfString(WireCodec.User, m_user);
			msg.PutUtfString(WireCodec.Pass, m_pass);
			msg.PutUtfString(WireCodec.Zone, m_zone);
			return msg;
		}
	}
}
