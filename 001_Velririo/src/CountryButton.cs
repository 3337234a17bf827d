/*
 * A Unity button that shows one country's localized uppercase name and flag, and reports its
 * country to the selection screen controller when clicked.
 */
using System;
using UnityEngine;

public class CountryButton : MonoBehaviour
{
    public UISprite FlagSprite;
    public UILabel NameLabel;
	public GameMapper.CountryName Country;
	private CountrySelectionScreenController m_controller;
	
    public CountryButton()
	{

	}

	public void SetCountry(GameMapper.CountryName p_country, CountrySelectionScreenController p_controller)
	{
		if(p_country == GameMapper.CountryName.None)
		{
			// Unity's Destroy takes effect after the current frame, so the lines below still run.
			Destroy(this.gameObject);
		}
		Country = p_country;
		NameLabel.text = Localization.Get("country_name_" + p_country).ToUpper();
		FlagSprite.spriteName = "flag_" + p_country;
		m_controller = p_controller;
	}
	public void SetController(CountrySelectionScreenController p_ctl)
	{
		m_controller = p_ctl;
	}
	void OnClick()
	{
		// Needs SetCountry or SetController to have run first.
		m_controller.CountryClicked(Country);
	}
}
