// Test helpers for the menus: boot through the start scenes to the lobby, wait for a screen to come
// in, press a screen's button with its click message.
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Velririo.Tests
{
	public abstract class MenuTest : MatchTest
	{
		/// <summary>From the first scene to the lobby's title screen, the terms already accepted.</summary>
		protected void BootToLobby()
		{
			File.Create(Path.Combine(Application.persistentDataPath, "TermsAccepted")).Close();
			Scenes.Install();
			EngineHost.LoadScene(MenuScenes.Preload);
			WaitFor<MenuScreenController>();
		}

		/// <summary>Plays frames until the screen of type T is shown alone and done coming in.</summary>
		protected T WaitFor<T>(int p_maxFrames = 3000) where T : CopatoonScreen
		{
			for (int i = 0; i < p_maxFrames; i++)
			{
				Runner.Frame();
				CopatoonScreen shown = null;
				int count = 0;
				foreach (CopatoonScreen screen in Object.FindObjectsOfType(typeof(CopatoonScreen)))
				{
					if (screen.IsVisible)
					{
						shown = screen;
						count++;
					}
				}
				if (count == 1 && shown is T && !shown.GetComponent<Animation>().isPlaying)
				{
					return (T)shown;
				}
			}
			Assert.Fail("screen " + typeof(T).Name + " never shown");
			return null;
		}

		protected static void Click(Component p_screen, string p_button)
		{
			p_screen.transform.Find(p_button).gameObject.SendMessage("OnClick");
		}
	}
}
