using UnityEngine;

public class SetArabic3dTextHindu : MonoBehaviour {

	public string text;

	// Use this for initialization
	void Start () {
		// Selects Hindu digits on the shared fixer before fixing. Needs a TextMesh.
		UnityArabicSupport.ArabicFixer.UseHinduNumbers();
		gameObject.GetComponent<TextMesh>().text = UnityArabicSupport.ArabicFixer.Fix(text);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
