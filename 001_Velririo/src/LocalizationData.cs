/*
 * At Awake, this fills five labels from the list Languages.langmeth builds, in a fixed order:
 * agreement, declaration, terms, privacy and accept. The list must hold at least five strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationData : MonoBehaviour
{

    List<string> localLangData;
    public UILabel AgreementLable;
    public UILabel DeclarationLable;
    public UILabel TermsLable;
    public UILabel PrivacyLable;
    public UILabel AcceptLable;
    Languages languages;
    // Use this for initialization
    void Awake()
    {
        languages = new Languages();
        localLangData = languages.langmeth;

        AgreementLable.text = localLangData[0];
        DeclarationLable.text = localLangData[1];
        TermsLable.text = localLangData[2];
        PrivacyLable.text = localLangData[3];
        AcceptLable.text = localLangData[4];
    }
}
