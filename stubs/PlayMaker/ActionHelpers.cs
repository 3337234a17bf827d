// Stand-in for PlayMaker's ActionHelpers and LogLevel: DebugLog writes to the engine's log (Debug.Log,
// LogWarning or LogError by level) with the FSM's owner as the context.
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public enum LogLevel
	{
		Info,
		Warning,
		Error
	}

	public static class ActionHelpers
	{
		public static void DebugLog(Fsm p_fsm, LogLevel p_level, string p_text)
		{
			GameObject context = p_fsm != null ? p_fsm.Owner : null;
			switch (p_level)
			{
				case LogLevel.Warning:
					Debug.LogWarning(p_text, context);
					break;
				case LogLevel.Error:
					Debug.LogError(p_text, context);
					break;
				default:
					Debug.Log(p_text, context);
					break;
			}
		}
	}
}
