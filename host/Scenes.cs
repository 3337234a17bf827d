// The host's part for the scenes the game loads by name: each builder creates that scene's objects and
// fills their inspector fields from the Resources data, as loading the scene would.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		private static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>
		{
			{ PrototypeScene.Name, PrototypeScene.Build },
			{ LoadLevelController.LoadLevelSceneName, BuildLoadLevel },
			{ MenuScenes.Preload, MenuScenes.BuildPreload },
			{ MenuScenes.AppLoader, MenuScenes.BuildAppLoader },
			{ MenuScenes.Login, MenuScenes.BuildLogin },
			{ MenuScenes.Lobby, MenuScenes.BuildLobby },
			{ "loading", MatchScenes.BuildLoading },
			{ "gameplay", MatchScenes.BuildGameplay },
		};

		/// <summary>Hands the scene builders to the engine; a scene without a builder loads empty.</summary>
		public static void Install()
		{
			EngineHost.SceneBuilder = name =>
			{
				Action build;
				if (s_builders.TryGetValue(name, out build))
				{
					build();
				}
			};
		}

		/// <summary>"load_level": the controller that loads the scene asked for after its delay.</summary>
		private static void BuildLoadLevel()
		{
			GameObject go = new GameObject("LoadLevelController");
			go.SetActive(false);
			EngineHost.Configure(go.AddComponent<LoadLevelController>(), "Settings/LoadLevelController");
			go.SetActive(true);
		}
	}
}
