using UnityEngine;

/// <summary>
/// The age gate before online play: the player sets an age; confirming records it in the profile and
/// unlocks multiplayer from MinimumAge on (then on to the next screen), else back.
/// </summary>
public class MultiplayerAgeScreenController : CopatoonScreen
{
	public UILabel AgeLabel;
	public int MinimumAge = 13;

	private int m_age;

	public override void Show()
	{
		m_age = GameProfileController.Instance.Data.ReportedAge;
		AgeLabel.text = m_age.ToString();
		base.Show();
	}

	public void HandleIncreaseAge()
	{
		m_age++;
		AgeLabel.text = m_age.ToString();
	}

	public void HandleDecreaseAge()
	{
		m_age = Mathf.Max(0, m_age - 1);
		AgeLabel.text = m_age.ToString();
	}

	public void HandleConfirmButton()
	{
		GameProfile profile = GameProfileController.Instance.Data;
		profile.ReportedAge = m_age;
		profile.ConfirmedAge = true;
		profile.UnlockMultiplayer = m_age >= MinimumAge;
		GameProfileController.Instance.SaveProfile();
		if (profile.UnlockMultiplayer)
		{
			ShowNextScreen();
		}
		else
		{
			ShowPreviousScreen();
		}
	}
}
