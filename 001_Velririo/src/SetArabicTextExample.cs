using UnityEngine;

public class SetArabicTextExample : MonoBehaviour {

	public string text;

	// Use this for initialization
	void Start () {
		UnityArabicSupport.ArabicFixer.UseDefaultNumbers();
		// Shows the raw and fixed text together for comparison.
		gameObject.guiText.text = "This sentence (wrong display):\n" + text + "\n\nWill appear correctly as:\n" + UnityArabicSupport.ArabicFixer.Fix(text);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
