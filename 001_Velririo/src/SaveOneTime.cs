/*
 * At Start, copies three bundled text assets into persistent storage, writing each file only if
 * absent, so any existing copy is kept.
 */
using System;
using UnityEngine;
using System.IO;

[Serializable]
public class SaveOneTime : MonoBehaviour
{
	public TextAsset XMLData;
	public TextAsset privacyHTMLData;
	public TextAsset termsHTMLData;

	public SaveOneTime()
	{
	}

	public virtual void Start()
	{
		// A file left by an earlier run is never refreshed, even when the bundled asset has
		// changed.
		if (!File.Exists(Application.persistentDataPath + "/AllLangData.xml"))
			File.WriteAllText(Application.persistentDataPath + "/AllLangData.xml", XMLData.ToString());
		if (!File.Exists(Application.persistentDataPath + "/Privacy.html"))
			File.WriteAllText(Application.persistentDataPath + "/Privacy.html", privacyHTMLData.ToString());
		if (!File.Exists(Application.persistentDataPath + "/Terms.html"))
			File.WriteAllText(Application.persistentDataPath + "/Terms.html", termsHTMLData.ToString());
	}

	public virtual void Main()
	{
	}
}
