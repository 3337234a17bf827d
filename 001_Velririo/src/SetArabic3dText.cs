using UnityEngine;

public class SetArabic3dText : MonoBehaviour {

	public string text;

	// Use this for initialization
	void Start () {
		// Sets the number style on the shared fixer before fixing. Needs a TextMesh.
		UnityArabicSupport.ArabicFixer.UseDefaultNumbers();
		gameObject.GetComponent<TextMesh>().text = UnityArabicSupport.ArabicFixer.Fix(text);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
