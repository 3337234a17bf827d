// Stand-in for the SmartFox client library's LogoutRequest: logs the user out of the zone.
#nullable disable
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace Sfs2X.Requests
{
	public class LogoutRequest : IRequest
	{
		SFSObject IRequest.ToMessage()
		{
			return WireCodec.NewMessage(WireCodec.Logout);
		}
	}
}
