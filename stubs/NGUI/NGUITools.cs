// Stand-in for NGUI's NGUITools and NGUIText: the volume of the UI's sounds, and text wrapping (which
// needs fonts, so the text is kept as it is).
using UnityEngine;

public static class NGUITools
{
	private static float s_soundVolume = 1f;

	/// <summary>The volume of the sounds the UI plays, from 0 to 1.</summary>
	public static float soundVolume
	{
		get { return s_soundVolume; }
		set { s_soundVolume = Mathf.Clamp01(value); }
	}
}

public static class NGUIText
{
	/// <summary>Breaks text into lines that fit the label being printed. There are no fonts here to
	/// measure with, so every text fits: the final text is the text itself, and it all fits (true).</summary>
	public static bool WrapText(string p_text, out string p_finalText, bool p_keepCharCount)
	{
		p_finalText = p_text;
		return true;
	}
}
