// Stand-in for the ads and content service: it records the content asked for and shows nothing, as
// an unconnected service would.
using System.Collections.Generic;

public static class Upsight
{
	public static readonly List<string> ContentRequests = new List<string>();

	public static void sendContentRequest(string p_placement)
	{
		ContentRequests.Add(p_placement);
	}
}
