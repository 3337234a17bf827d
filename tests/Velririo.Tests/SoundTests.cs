/*
 * Sound tests that drive SoundManager, MasterAudio and the voice-over controller through frames.
 * They check clip, volume and loop settings taken from the sound table, and that a follower sound
 * plays after its leader. They also check muting by sound type, voice-over clips chosen by team
 * and language, character grunts raised from the kick state, and the in-match mute toggle.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Velririo.Tests
{
	public class SoundTests : MatchTest
	{
		/// <summary>
		/// True when any variation in the named MasterAudio group is currently playing.
		/// </summary>
		private static bool Playing(string p_group)
		{
			return MasterAudio.GrabGroup(p_group).groupVariations.Exists(v => v.audio.isPlaying);
		}

		[Fact]
		public void ASoundPlaysByKeyWithTheTablesVolumeAndLoopAndItsFollowerComesNext()
		{
			MatchScenes.BuildPersistent();
			// The returned id is also the name of the GameObject holding the AudioSource, which
			// the test then looks up.
			string id = SoundManager.PlaySound("whistle");
			AudioSource whistle = GameObject.Find(id).GetComponent<AudioSource>();
			Assert.True(SoundManager.IsPlaying(id));
			Assert.Equal("whistle", whistle.clip.name);
			Assert.Equal(0.9f, whistle.volume);
			Assert.False(whistle.loop);
			// The follower's id is the leader's id with the key swapped, so it can be found before
			// it starts.
			string cheer = id.Replace("whistle", "crowd_cheer");
			Assert.False(SoundManager.IsPlaying(cheer));
			// By frame 30 the whistle has ended and its follower has begun.
			Frames(30);
			Assert.False(SoundManager.IsPlaying(id));
			Assert.True(SoundManager.IsPlaying(cheer));
			Assert.Equal(0.8f, GameObject.Find(cheer).GetComponent<AudioSource>().volume);
			// After 100 more frames both sound objects must have been destroyed.
			Frames(100);
			Assert.Null(GameObject.Find(id));
			Assert.Null(GameObject.Find(cheer));

			// With 0.5 as the fourth argument, the click is expected to still be playing after 15
			// frames.
			string slowClick = SoundManager.PlaySound("ui_click", false, null, 0.5f);
			Frames(15);
			Assert.True(SoundManager.IsPlaying(slowClick));

			AudioSource crowd = GameObject.Find(SoundManager.PlaySound("crowd_loop")).GetComponent<AudioSource>();
			Assert.True(crowd.loop);
			Assert.Equal(0.6f, crowd.volume);
		}

		[Fact]
		public void TurningASoundTypeOffSilencesItAndBackOnRestoresIt()
		{
			MatchScenes.BuildPersistent();
			GameObject go = new GameObject("Crowd");
			// Components are added while inactive so the key and the volume flag are set before
			// activation reads them.
			go.SetActive(false);
			go.AddComponent<AudioSource>();
			SoundSettingsFromTable settings = go.AddComponent<SoundSettingsFromTable>();
			settings.KeyInTable = "crowd_loop";
			settings.AutoAddVolumeControl = true;
			go.SetActive(true);
			AudioSource source = go.GetComponent<AudioSource>();
			Assert.Equal(0.6f, source.volume);
			Assert.True(source.isPlaying);

			SoundManager.SetSoundTypeEnabled(SoundType.Effect, false);
			// Volumes only change when UpdateVolumes runs, so it is called after each toggle.
			SoundManager.UpdateVolumes(true);
			Assert.Equal(0f, source.volume);
			SoundManager.SetSoundTypeEnabled(SoundType.Effect, true);
			SoundManager.UpdateVolumes(true);
			Assert.Equal(0.6f, source.volume);
		}

		[Fact]
		public void TheVoiceOverOfATeamAndALanguagePicksItsClips()
		{
			Persistent();
			GameFlowController.Instance.SetPlayerTeam(GameMapper.TeamName.Gumball, GameMapper.CountryName.Japan, GameMapper.CharacterName.Darwin);
			Localization.language = "Portuguese";
			GameProfileController.Instance.Language = 1;
			// Language settings are global, so the finally block puts English back even if an
			// assertion fails.
			try
			{
				VoiceOverController.Instance.PlayVersusVO();
				Assert.True(Playing("vo_team_gumball_portuguese"));
				Assert.False(Playing("vo_versus_portuguese"));
				// The versus line starts about 55 frames after the team line, and the opponent's
				// team line follows another 55 frames later.
				Frames(55);
				Assert.True(Playing("vo_versus_portuguese"));
				Frames(55);
				Assert.True(Playing("vo_team_ben10_portuguese"));

				VoiceOverController.Instance.PlayVO(VoiceOverController.Type.Goal);
				Assert.True(Playing("vo_goal_portuguese"));
				VoiceOverController.Instance.PlayVO(VoiceOverController.Type.Title);
				// The title line ignores the profile language and follows only the system
				// language.
				Assert.True(Playing("vo_title_english"));
				EngineHost.SystemLanguage = SystemLanguage.Portuguese;
				VoiceOverController.Instance.PlayVO(VoiceOverController.Type.Title);
				Assert.True(Playing("vo_title_portuguese"));
			}
			finally
			{
				EngineHost.SystemLanguage = SystemLanguage.English;
				Localization.language = "English";
				GameProfileController.Instance.Language = 0;
			}
		}

		[Fact]
		public void ACharacterSoundPlaysForItsCharacterFromItsStateMachine()
		{
			StartMatch();
			StopAi();
			TeamPlayer captain = Game.LeftTeam.Captain;
			Assert.Same(captain, Ball.Instance.GetOwner());
			// Press, then release after five frames, to make the captain kick while holding the
			// ball.
			captain.HandleButton0(true, false);
			Frames(5);
			captain.HandleButton0(false, true);
			Assert.Equal("Kicking", captain.GetComponent<PlayMakerFSM>().ActiveStateName);
			Assert.True(Playing("grunt_ben"));
			// The grunt group must match the kicking character and not another one.
			Assert.False(Playing("grunt_minion"));
		}

		[Fact]
		public void TheInMatchMuteSilencesMusicAndEffectsAndTheSecondPressRestoresThem()
		{
			StartMatch();
			GameObject options = GameObject.Find("HUD").transform.Find("MenuMobile").gameObject;
			// The first click mutes both the mixer and the playlists and turns off the profile's
			// music flag.
			options.transform.Find("Mute").gameObject.SendMessage("OnClick");
			Assert.True(MasterAudio.MixerMuted);
			Assert.True(MasterAudio.PlaylistsMuted);
			Assert.False(GameProfileController.Instance.Music);

			// The second click undoes the mute.
			options.transform.Find("Mute").gameObject.SendMessage("OnClick");
			Assert.False(MasterAudio.MixerMuted);
			Assert.False(MasterAudio.PlaylistsMuted);
			Assert.True(GameProfileController.Instance.Sound);
		}
	}
}
