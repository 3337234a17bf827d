/*
 * Tests LoadLevelController on the engine host: a load passes through the loading scene, and
 * recent scene names are kept.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Velririo.Tests
{
	public class LoadLevelTests : EngineTest
	{
		[Fact]
		public void ACleanLoadGoesThroughLoadLevelAndHandsItsParamsOn()
		{
			Scenes.Install();
			LoadLevelController.LoadLevel("cup", true, 7, "cup");
			Frames(1);
			Assert.Equal(LoadLevelController.LoadLevelSceneName, Application.loadedLevelName);

			Frames(30);
			Assert.Equal("cup", Application.loadedLevelName);
			Assert.Equal(new object[] { 7, "cup" }, LoadLevelController.Params);
		}

		[Fact]
		public void TheHistoryKeepsTheLastTenScenes()
		{
			for (int i = 0; i < 11; i++)
			{
				LoadLevelController.LoadLevel("scene" + i, false);
				Frames(1);
			}

			Assert.Equal("scene10", Application.loadedLevelName);
			// Eleven loads, scene0 to scene10, leave ten names. scene0 is dropped and Peek gives
			// scene1, so the current scene is kept too and the oldest comes first.
			Assert.Equal(10, LoadLevelController.LevelHistory.Count);
			Assert.Equal("scene1", LoadLevelController.LevelHistory.Peek());
		}
	}
}
