/*
 * Fills one ranking row's labels and flag sprite from a country enum value, score and position,
 * and keeps the country for reading back later.
 */
using UnityEngine;

public class RankItemController : MonoBehaviour
{
    public UILabel Country;
    public UISprite Flag;
    public UILabel Score;
    public UILabel Position;

    private GameMapper.CountryName m_countryEnumName;
    public GameMapper.CountryName CountryEnumName
    {
        get
        {
            return m_countryEnumName;
        }
    }
    
    public void Initialize(GameMapper.CountryName p_name, int p_score, int p_position)
    {
        m_countryEnumName = p_name;
        // The enum member's name builds both the localization key here and the flag sprite name
        // below, so renaming a member needs matching localization entries and sprites.
        Country.text = Localization.Get("country_name_" + p_name.ToString());
        Score.text = p_score.ToString();
        Position.text = p_position.ToString();

		Flag.spriteName = "flag_" + p_name.ToString();
    }
}
