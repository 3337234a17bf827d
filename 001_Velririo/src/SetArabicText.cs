using UnityEngine;

public class SetArabicText : MonoBehaviour {

	public string text;

	// Use this for initialization
	void Start () {
		// Sets no number style, so whichever the fixer last had applies. Needs GUIText.
		gameObject.guiText.text = UnityArabicSupport.ArabicFixer.Fix(text);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
