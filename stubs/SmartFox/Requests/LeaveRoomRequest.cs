// Stand-in for the SmartFox client library's LeaveRoomRequest: leaves the room the user is in.
#nullable disable
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace Sfs2X.Requests
{
	public class LeaveRoomRequest : IRequest
	{
		SFSObject IRequest.ToMessage()
		{
			return WireCodec.NewMessage(WireCodec.LeaveRoom);
		}
	}
}
