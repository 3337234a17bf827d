using UnityEngine;

/// <summary>
/// Sound, music and language settings; they are kept in the profile, saved on leaving the screen.
/// </summary>
public class SettingsScreenController : CopatoonScreen
{
	public UISprite SfxIcon;
	public UISprite MusicIcon;
	public UILabel LanguageLabel;

	public override void Show()
	{
		Refresh();
		base.Show();
	}

	public void HandleSfxButton()
	{
		GameFlowController.Instance.ToggleMuteSfx();
		Refresh();
	}

	public void HandleMusicButton()
	{
		GameFlowController.Instance.ToggleMuteMusic();
		Refresh();
	}

	/// <summary>
	/// Moves to the next of the languages the localization knows.
	/// </summary>
	public void HandleLanguageButton()
	{
		string[] languages = Localization.knownLanguages;
		int next = (GameProfileController.Instance.Language + 1) % languages.Length;
		GameFlowController.Instance.ChangeLanguage(languages[next], next);
		Refresh();
	}

	public void HandleBackButton()
	{
		GameProfileController.Instance.SaveProfile();
		ShowPreviousScreen();
	}

	public override void HandleAndroidBackButton()
	{
		HandleBackButton();
	}

	private void Refresh()
	{
		SfxIcon.spriteName = GameProfileController.Instance.Sound ? "icon_sfx_on" : "icon_sfx_off";
		MusicIcon.spriteName = GameProfileController.Instance.Music ? "icon_music_on" : "icon_music_off";
		LanguageLabel.text = Localization.language;
	}
}
