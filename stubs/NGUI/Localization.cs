// Stand-in for NGUI's Localization: texts by key in several languages, read from the TextAsset
// Resources "Localization" (a CSV file: a header "KEY,English,<other languages...>", then one row per
// key), and the language they are given in, kept under the PlayerPrefs key "Language" as NGUI keeps it.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	private const string c_english = "English";

	private static bool s_loaded;
	private static TextAsset s_source;
	private static string[] s_languages = new string[0];
	private static readonly Dictionary<string, string[]> s_texts = new Dictionary<string, string[]>();
	private static string s_language = c_english;

	/// <summary>The languages of the file, in the order of its columns (empty with no file).</summary>
	public static string[] knownLanguages
	{
		get
		{
			Load();
			return (string[])s_languages.Clone();
		}
	}

	/// <summary>The language Get answers in: the one saved under "Language", else English; setting a
	/// language the file does not have is ignored, setting one it has saves it there.</summary>
	public static string language
	{
		get
		{
			Load();
			return s_language;
		}
		set
		{
			Load();
			if (value != null && Array.IndexOf(s_languages, value) >= 0)
			{
				s_language = value;
				PlayerPrefs.SetString("Language", value);
			}
		}
	}

	/// <summary>The text of p_key in the current language; else its English text; else the key.</summary>
	public static string Get(string p_key)
	{
		Load();
		string[] texts;
		if (p_key == null || !s_texts.TryGetValue(p_key, out texts))
		{
			return p_key;
		}
		string text = TextIn(texts, s_language);
		if (string.IsNullOrEmpty(text))
		{
			text = TextIn(texts, c_english);
		}
		return string.IsNullOrEmpty(text) ? p_key : text;
	}

	/// <summary>The same as Get.</summary>
	public static string Localize(string p_key)
	{
		return Get(p_key);
	}

	private static string TextIn(string[] p_texts, string p_language)
	{
		int column = Array.IndexOf(s_languages, p_language);
		return column >= 0 && column < p_texts.Length ? p_texts[column] : null;
	}

	/// <summary>Reads the file on first use. The engine keeps the asset loaded, so the same asset is
	/// read once; a new one (the engine was reset: EngineHost.Reset) is read afresh, back in the saved language.</summary>
	private static void Load()
	{
		TextAsset source = Resources.Load<TextAsset>("Localization");
		if (s_loaded && ReferenceEquals(source, s_source))
		{
			return;
		}
		s_loaded = true;
		s_source = source;
		s_languages = new string[0];
		s_texts.Clear();
		s_language = c_english;
		if (source == null)
		{
			return;
		}
		List<List<string>> rows = ReadCsv(source.text);
		bool header = true;
		foreach (List<string> row in rows)
		{
			if (row.Count == 1 && row[0].Trim().Length == 0)
			{
				continue;
			}
			if (header)
			{
				header = false;
				s_languages = new string[Math.Max(row.Count - 1, 0)];
				for (int i = 1; i < row.Count; i++)
				{
					s_languages[i - 1] = row[i].Trim();
				}
				continue;
			}
			string key = row[0].Trim();
			if (key.Length == 0)
			{
				continue;
			}
			string[] texts = new string[s_languages.Length];
			for (int i = 0; i < texts.Length && i + 1 < row.Count; i++)
			{
				texts[i] = row[i + 1];
			}
			s_texts[key] = texts;
		}
		string saved = PlayerPrefs.GetString("Language", c_english);
		s_language = Array.IndexOf(s_languages, saved) >= 0 ? saved : c_english;
	}

	/// <summary>Splits CSV text into rows of fields. A field in double quotes may hold commas, line
	/// breaks and doubled quotes ("" for one "). Lines end with \n, \r\n or \r.</summary>
	private static List<List<string>> ReadCsv(string p_text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		int start = p_text.Length > 0 && p_text[0] == '\uFEFF' ? 1 : 0;
		for (int i = start; i < p_text.Length; i++)
		{
			char c = p_text[i];
			if (quoted)
			{
				if (c != '"')
				{
					field.Append(c);
				}
				else if (i + 1 < p_text.Length && p_text[i + 1] == '"')
				{
					field.Append('"');
					i++;
				}
				else
				{
					quoted = false;
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == ',')
			{
				row.Add(field.ToString());
				field.Clear();
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < p_text.Length && p_text[i + 1] == '\n')
				{
					i++;
				}
				row.Add(field.ToString());
				field.Clear();
				rows.Add(row);
				row = new List<string>();
			}
			else
			{
				field.Append(c);
			}
		}
		if (field.Length > 0 || row.Count > 0)
		{
			row.Add(field.ToString());
			rows.Add(row);
		}
		return rows;
	}
}
