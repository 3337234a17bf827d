/*
 * Fills one credits row: an upper-cased role title localized under the key "credits_" plus the
 * role, above its names.
 */
using UnityEngine;

public class CreditsItem : MonoBehaviour {

    public UILabel Role;
    public UILabel Names;

    public void SetText (string p_role, string[] p_names)
    {
        Role.text = Localization.Localize("credits_" + p_role).ToUpper();
        string namesConcatenated = string.Empty;
        Names.text = string.Empty;
        for (int i = 0; i < p_names.Length; i++)
        {
            // Each name gets a trailing newline, so ["a","b"] becomes "A\nB\n" after ToUpper.
            namesConcatenated += p_names[i] + "\n";
        }
        Names.text = namesConcatenated.ToUpper();
    }
}
