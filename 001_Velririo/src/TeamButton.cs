using UnityEngine;

/// <summary>
/// A team choice button: a click selects its team on the team selection screen, and it keeps its
/// selected look until ResetClick.
/// </summary>
public class TeamButton : MonoBehaviour
{
	public GameMapper.TeamName Team;
	public TeamSelectionScreenController Controller;

	private bool m_clicked;

	void OnClick()
	{
		if (m_clicked)
		{
			return;
		}
		SetClicked();
		Controller.TeamButtonClicked(Team, this);
	}

	public void SetClicked()
	{
		m_clicked = true;
		SetLook("white_base_stroke");
	}

	public void ResetClick()
	{
		m_clicked = false;
		SetLook("white_base");
	}

	private void SetLook(string p_spriteName)
	{
		UISprite sprite = GetComponentInChildren<UISprite>();
		if (sprite != null)
		{
			sprite.spriteName = p_spriteName;
		}
	}
}
