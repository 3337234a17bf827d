/*
 * Opens a URL through Application.OpenURL and skips null or empty strings. The instance overload
 * uses the Url field.
 */
using UnityEngine;

public class UrlButtonComponent : MonoBehaviour
{
    public string Url;

    public static void OpenURL(string p_url)
    {
        if (!string.IsNullOrEmpty(p_url))
        {
            Application.OpenURL(p_url);
        }
    }

    public void OpenURL()
    {
        OpenURL(Url);
    }
}
