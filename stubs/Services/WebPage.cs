// Stand-in for the web page around the game: it records what Application.ExternalCall and OpenURL ask
// of it, and the host or a test answers a call as the page would, by SendMessage to a named object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Services
{
	public static class WebPage
	{
		public sealed class PageCall
		{
			public string Function;
			public object[] Args;
		}

		public static readonly List<PageCall> Calls = new List<PageCall>();
		public static readonly List<string> OpenedUrls = new List<string>();

		/// <summary>Where the host or a test answers the page's calls; unset, the page answers nothing.</summary>
		public static Action<PageCall> OnCall;

		internal static void Call(string p_function, object[] p_args)
		{
			PageCall call = new PageCall { Function = p_function, Args = p_args ?? new object[0] };
			Calls.Add(call);
			if (OnCall != null)
			{
				OnCall(call);
			}
		}

		internal static void OpenURL(string p_url)
		{
			OpenedUrls.Add(p_url);
		}

		/// <summary>The page's answer: SendMessage to the named object, as the page's player object does.</summary>
		public static void SendMessage(string p_objectName, string p_method, string p_value)
		{
			GameObject target = GameObject.Find(p_objectName);
			if (target != null)
			{
				target.SendMessage(p_method, p_value);
			}
		}
	}
}
