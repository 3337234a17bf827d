// Stand-in for the SmartFox client library's SFSEvent: the event type names the client raises.
#nullable disable
using System.Collections;

namespace Sfs2X.Core
{
	public class SFSEvent : BaseEvent
	{
		public const string CONNECTION = "connection";
		public const string CONNECTION_LOST = "connectionLost";
		public const string LOGIN = "login";
		public const string LOGIN_ERROR = "loginError";
		public const string LOGOUT = "logout";
		public const string UDP_INIT = "udpInit";
		public const string EXTENSION_RESPONSE = "extensionResponse";
		public const string USER_EXIT_ROOM = "userExitRoom";
		public const string ROOM_JOIN = "roomJoin";

		public SFSEvent(string type, IDictionary args) : base(type, args)
		{
		}
	}
}
