/*
 * Once at Start, shows text through ArabicFixer.Fix in this object's GUIText; later edits to text
 * aren't reapplied.
 */
using System;
using UnityEngine;
using UnityArabicSupport;

[Serializable]
public class JavaScriptSetArabicText : MonoBehaviour
{
	public string text;

	public JavaScriptSetArabicText()
	{
		text = string.Empty;
	}

	public virtual void Start()
	{
		gameObject.guiText.text = ArabicFixer.Fix(text);
	}

	public virtual void Update()
	{
	}

	public virtual void Main()
	{
	}
}
