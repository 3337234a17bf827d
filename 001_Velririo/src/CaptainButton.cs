/*
 * Makes a UIButton act as a one-shot captain choice. The first click repaints it with its pressed
 * color and stroked sprite and reports Captain to the TeamSelectionScreenController. Later clicks
 * are ignored until Reset restores the default color saved in Awake. SetClicked shows the chosen
 * look without telling the controller.
 */
using UnityEngine;

public class CaptainButton : MonoBehaviour
{
	public GameMapper.CharacterName Captain;
	public TeamSelectionScreenController Controller;
	
	private bool m_clicked;
	private UIButton m_button;
	private Color m_defaultColor;
	private Color m_pressedColor;
	
	void Awake ()
	{
		m_button = gameObject.GetComponent<UIButton>();
		m_pressedColor = m_button.pressed;
		m_defaultColor = m_button.defaultColor;
	}
	
	public void OnClick ()
	{
		if (m_clicked)
		{
			// Repeated clicks stop here, so the controller hears from this button at most once
			// between Resets.
			return;
		}
		
		m_clicked = true;

		m_button.defaultColor = m_pressedColor;
		m_button.UpdateColor(true, true);

		m_button.tweenTarget.GetComponent<UISprite>().spriteName = "white_base_stroke";
		Controller.CaptainButtonClicked (Captain, this);
	}
	
	public void SetClicked ()
	{
		// Returns early if Awake has not run yet, because m_button is still null then.
		if (m_button == null)
		{
			return;
		}

		m_clicked = true;
		m_button.defaultColor = m_pressedColor;
		m_button.tweenTarget.GetComponent<UISprite>().spriteName = "white_base_stroke";
		m_button.UpdateColor(true, true);
	}
	
	public void Reset ()
	{
		if (m_button == null)
		{
			return;
		}

		m_clicked = false;
		m_button.defaultColor = m_defaultColor;
		m_button.tweenTarget.GetComponent<UISprite>().spriteName = "white_base";
		m_button.UpdateColor(true, true);
	}
}
