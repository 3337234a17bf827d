/*
 * Shows one company heading in the credits, always in upper case.
 */
using UnityEngine;

public class CreditsCompanyName : MonoBehaviour
{
    public UILabel CompanyNameLabel;

    public void SetText(string p_companyName)
    {
        CompanyNameLabel.text = p_companyName.ToUpper();
    }
}
