// Stand-in for the SmartFox client library's IRequest: a request the client can Send; each one
// turns itself into a wire message (see WireCodec).
#nullable disable
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public interface IRequest
	{
		internal SFSObject ToMessage();
	}
}
