// Stand-in for the device's web view: it records the pages it is asked to show; nothing is shown.
using System.Collections.Generic;

public static class EtceteraAndroid
{
	public static readonly List<string> ShownPages = new List<string>();

	public static void showCustomWebView(string p_url, bool p_disableTitle, bool p_disableBackButton)
	{
		ShownPages.Add(p_url);
	}
}
