// The in-match options (pause, exit), the sponsor boards, the pop-up window stack, the credits and the
// help pages, each driven through the scene the host builds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

namespace Velririo.Tests
{
	public class OptionsTests : MenuTest
	{
		/// <summary>
		/// Looked up through GameObject.Find on every access, so a match scene with a HUD must be
		/// loaded.
		/// </summary>
		private static GameObject Options
		{
			get { return GameObject.Find("HUD").transform.Find("MenuMobile").gameObject; }
		}

		[Fact]
		public void PauseStopsTheClockBehindThePauseMenuAndResumeRestartsIt()
		{
			StartMatch();
			// The clock is read right after the click; 150 frames later it must still read the
			// same while the pause menu is shown.
			Options.transform.Find("Pause").gameObject.SendMessage("OnClick");
			string pausedAt = Game.GameClock.GetFormatedTime();
			Frames(150);
			Assert.Equal("Paused", State);
			Assert.True(Game.PauseMenuMobile.activeSelf);
			Assert.Equal(pausedAt, Game.GameClock.GetFormatedTime());

			Game.PauseMenuMobile.transform.Find("Resume").gameObject.SendMessage("OnClick");
			Frames(150);
			Assert.Equal("Playing", State);
			Assert.False(Game.PauseMenuMobile.activeSelf);
			// After Resume, 150 frames of play must move the clock on.
			Assert.NotEqual(pausedAt, Game.GameClock.GetFormatedTime());
		}

		[Fact]
		public void TheFullscreenButtonTogglesTheWindowModeAtTheEndOfTheFrame()
		{
			StartMatch();
			bool before = Screen.fullScreen;
			// The toggle takes effect only after a frame has been played, so one frame runs before
			// each check; two clicks bring the starting mode back.
			Options.transform.Find("Fullscreen").gameObject.SendMessage("OnClick");
			Frames(1);
			Assert.Equal(!before, Screen.fullScreen);
			Options.transform.Find("Fullscreen").gameObject.SendMessage("OnClick");
			Frames(1);
			Assert.Equal(before, Screen.fullScreen);
		}

		[Fact]
		public void AConfirmedExitLeavesForTheMenuAndACancelledOneDoesNot()
		{
			StartMatch();
			GameObject confirmation = Options.transform.Find("ExitConfirmation").gameObject;
			// Exit only opens the confirmation; Cancel hides it again and leaves the gameplay
			// scene loaded.
			Options.transform.Find("Exit").gameObject.SendMessage("OnClick");
			Assert.True(confirmation.activeSelf);
			confirmation.transform.Find("Cancel").gameObject.SendMessage("OnClick");
			Frames(30);
			Assert.False(confirmation.activeSelf);
			Assert.Equal("gameplay", Application.loadedLevelName);

			// Exit is confirmed while paused, and the lobby must come back with Time.timeScale at
			// 1, so the pause does not carry over.
			Options.transform.Find("Pause").gameObject.SendMessage("OnClick");
			Options.transform.Find("Exit").gameObject.SendMessage("OnClick");
			confirmation.transform.Find("Confirm").gameObject.SendMessage("OnClick");
			WaitFor<MenuScreenController>();
			Assert.Equal(MenuScenes.Lobby, Application.loadedLevelName);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void TheAdSlotsOfConfigXmlAreDownloadedOntoTheBoardsAndTheFadingBoardGoes()
		{
			// The local HTTP server answers every path with the same four bytes and records each
			// path it is asked for; the list is locked because both the handler and the test touch
			// it.
			int port = FreePort();
			List<string> requested = new List<string>();
			HttpListener server = Serve(port, delegate(string p_path)
			{
				lock (requested)
				{
					requested.Add(p_path);
				}
				return new byte[] { 137, 80, 78, 71 };
			});
			// The shipped config.xml is pointed at this server's port, and only its sponsor
			// element is loaded, wrapped in a server-configuration root.
			string config = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "config.xml")).Replace("127.0.0.1:8091", "127.0.0.1:" + port);
			int from = config.IndexOf("<sponsor>");
			int to = config.IndexOf("</sponsor>") + "</sponsor>".Length;
			GameConfiguration configuration = Singleton<GameConfiguration>.Instance;
			try
			{
				Assert.True(configuration.LoadFromXml("<server-configuration>" + config.Substring(from, to - from) + "</server-configuration>"));
				StartMatch("Intro");
				AdvertisingController ads = Game.AdvertisingController;
				// Plays up to 500 frames, 2 ms apart, until the loading board has a texture and
				// the first field board no longer shows the default.
				for (int i = 0; i < 500 && (ads.LoadAdvertising[0].mainTexture == null || ads.FieldAdvertising[0].sharedMaterials[0].mainTexture == ads.DefaultTexture); i++)
				{
					Runner.Frame();
					Thread.Sleep(2);
				}
				Assert.NotNull(ads.LoadAdvertising[0].mainTexture);
				Texture fieldTexture = ads.FieldAdvertising[0].sharedMaterials[0].mainTexture;
				Assert.NotSame(ads.DefaultTexture, fieldTexture);
				// Both field boards must share the single downloaded texture.
				Assert.Same(fieldTexture, ads.FieldAdvertising[1].sharedMaterials[0].mainTexture);
				lock (requested)
				{
					Assert.Contains("/ads/loading.png", requested);
					Assert.Contains(requested, p_path => p_path.StartsWith("/ads/field"));
				}

				// The fade board is visible during the intro and must be hidden 150 frames after
				// play begins.
				Assert.True(ads.FadeAdvertising[0].gameObject.activeSelf);
				PlayUntil("Playing");
				Frames(150);
				Assert.False(ads.FadeAdvertising[0].gameObject.activeSelf);
			}
			finally
			{
				server.Stop();
				// The slots are cleared because the configuration is a singleton and would
				// otherwise carry the ads into other tests.
				configuration.AdvertisingLoadingSlot.Clear();
				configuration.AdvertisingFieldSlots.Clear();
			}
		}

		[Fact]
		public void TheWindowStackPutsEachWindowInFrontAndClosesTheTopOneFirst()
		{
			BootToLobby();
			Frames(1);
			bool confirmed = false;
			PopupManager.Instance.EventPopupConfirmed += delegate { confirmed = true; };
			PopupManager.Instance.ShowConfirmation("Leave the cup?", "Cup");
			GameObject first = WindowsManager.Instance.CurrentWindow;
			PopupManager.Instance.ShowAlert("Profile saved", "Profile");
			GameObject second = WindowsManager.Instance.CurrentWindow;
			Transform background = GameObject.Find("UI Root").transform.Find("PopupBackground(Clone)");
			Frames(20);
			// Each window sits 30 units further forward in z (the first at -30, the second at
			// -60), and the background sits one unit behind the top window (-59); once the top
			// window closes, the background moves to -29.
			Assert.Equal(-30f, first.transform.localPosition.z);
			Assert.Equal(-60f, second.transform.localPosition.z);
			Assert.Equal(-59f, background.localPosition.z);
			Assert.Equal("Profile saved", second.transform.Find("Message").GetComponent<UILabel>().text);

			// Confirm on the top alert raises the confirmed event and destroys the window; the
			// destroyed object then compares equal to null through Unity's overloaded ==.
			second.transform.Find("Confirm").gameObject.SendMessage("OnClick");
			Assert.True(confirmed);
			Frames(20);
			Assert.True(second == null);
			Assert.Same(first, WindowsManager.Instance.CurrentWindow);
			Assert.Equal(-29f, background.localPosition.z);

			// The pop-up test keys (C closes the top one, P opens one) are for development builds only.
			foreach (KeyCode key in new[] { KeyCode.C, KeyCode.P })
			{
				// Each key is held for one frame and then released; the top window must stay the
				// same.
				EngineHost.SetKey(key, true);
				Frames(1);
				EngineHost.SetKey(key, false);
				Frames(20);
				Assert.Same(first, WindowsManager.Instance.CurrentWindow);
			}
			// Closing the last window must leave no current window and hide the background.
			PopupManager.Instance.ClosePopup();
			Frames(20);
			Assert.Null(WindowsManager.Instance.CurrentWindow);
			Assert.False(background.gameObject.activeSelf);
		}

		/// <summary>From the lobby to the screen that p_button of the options screen opens.</summary>
		private T FromOptions<T>(string p_button) where T : CopatoonScreen
		{
			BootToLobby();
			UIController.Instance.ShowScreen(UIController.UIScreen.CNMenu);
			Click(WaitFor<CNScreenController>(), p_button);
			return WaitFor<T>();
		}

		[Fact]
		public void TheCreditsListFillsFromItsDataAndScrollsBackToTheOptionsAndFillsOnceAgainWhenReopened()
		{
			CreditsController credits = FromOptions<CreditsController>("Credits");
			Frames(1);
			Transform content = credits.transform.Find("Content");
			// The list has four rows: the first is a title label and the fourth shows the art role
			// in upper case. Reopening the screen must still give four rows, not eight.
			Assert.Equal(4, content.childCount);
			Assert.Equal("VELRIRIO", content.GetChild(0).GetComponentInChildren<UILabel>().text);
			Assert.Equal(Localization.Get("credits_art").ToUpper(), content.GetChild(3).GetComponent<CreditsItem>().Role.text);

			// The credits scroll back to the options screen by themselves, and the same button
			// opens them again.
			Click(WaitFor<CNScreenController>(), "Credits");
			WaitFor<CreditsController>();
			Frames(1);
			Assert.Equal(4, content.childCount);
		}

		[Fact]
		public void TheHelpPagesPageForwardAndBackWithinTheirBounds()
		{
			HelpScreenController help = FromOptions<HelpScreenController>("Help");
			UILabel pages = help.transform.Find("Pages").GetComponent<UILabel>();
			// Paging is clamped: Previous on page 1 stays at 1/3, and three Nexts stop at 3/3 with
			// Next disabled.
			Assert.Equal("1/3", pages.text);
			Click(help, "Previous");
			Assert.Equal("1/3", pages.text);
			Click(help, "Next");
			Click(help, "Next");
			Click(help, "Next");
			Assert.Equal("3/3", pages.text);
			Assert.False(help.transform.Find("Next").GetComponent<UIButton>().isEnabled);
			Click(help, "Previous");
			Assert.Equal("2/3", pages.text);
			// Page 2 shows help_title_1, so the title keys are numbered from zero.
			Assert.Equal(Localization.Get("help_title_1"), help.transform.Find("Title").GetComponent<UILabel>().text);
		}
	}
}
