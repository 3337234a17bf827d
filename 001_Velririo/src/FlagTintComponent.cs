using UnityEngine;

/// <summary>
/// A flag drawn in a country's colours, taken from the GameMapper's country definitions.
/// </summary>
public class FlagTintComponent : MonoBehaviour
{
	public UIWidget Foreground;
	public UIWidget Background;

	public void SetCountry(GameMapper.CountryName p_country)
	{
		GameMapper.CountryDefinition definition = GameMapper.Instance.GetCountryDefinition(p_country);
		Foreground.color = definition.FGColor;
		Background.color = definition.BGColor;
	}
}
