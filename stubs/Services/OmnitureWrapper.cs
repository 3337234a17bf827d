// Stand-in for the analytics wrapper: it records the events it is asked to track and answers the
// system language; nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

public static class OmnitureWrapper
{
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public static void TrackCustomEvent(string p_event, Dictionary<string, string> p_data)
	{
		TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(p_event, p_data));
	}

	public static string GetSystemLanguage()
	{
		return Application.systemLanguage.ToString();
	}
}
