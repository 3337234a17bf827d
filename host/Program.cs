// The host program: it does the engine's part for the game's scripts (the frame loop, the objects of each
// scene, the input) and prints what the game does. Modes: prototype, match, online.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Velririo.Prototype;

namespace Host
{
	public static class Program
	{
		public const float FrameTime = 0.02f;

		public static int Main(string[] p_args)
		{
			if (p_args.Length == 0)
			{
				return Usage();
			}
			Options options = new Options(p_args);
			if (options.Has("--log"))
			{
				Application.RegisterLogCallback((message, stack, type) => Console.Error.WriteLine("[" + type + "] " + message + (type == LogType.Exception ? "\n" + stack : string.Empty)));
			}
			switch (p_args[0])
			{
				case "prototype":
					RunPrototype(options);
					return 0;
				case "match":
					return RunMatch(options, false);
				case "online":
					return RunMatch(options, true);
				default:
					Console.Error.WriteLine("unknown mode " + p_args[0]);
					return Usage();
			}
		}

		private static int Usage()
		{
			Console.Error.WriteLine("usage: host prototype [key:frames | receive:TEAM:N | lose:TEAM:N ...]   (keys: up, down, left, right, none; none given: read them from input)");
			Console.Error.WriteLine("       host match|online [--team T] [--captain C] [--country C] [--buttons] [--seed N] [--data DIR] [--director HOST:PORT] [--log]");
			return 2;
		}

		/// <summary>Moves the ball with the arrow keys given as key:frames steps and prints the positions.</summary>
		private static void RunPrototype(Options p_options)
		{
			Scenes.Install();
			EngineHost.LoadScene(PrototypeScene.Name);
			IEnumerable<string> steps = p_options.Positional.Count > 0 ? p_options.Positional : ReadLines();
			int frame = 0;
			foreach (string step in steps)
			{
				string[] parts = step.Trim().Split(':');
				if (parts[0].Length == 0)
				{
					continue;
				}
				if (parts[0] == "receive" || parts[0] == "lose")
				{
					PrototypeTeamPlayer player = GameObject.Find(parts[1]).GetComponent<PrototypeTeam>().PlayerList[int.Parse(parts[2], CultureInfo.InvariantCulture)];
					player.SendMessage(parts[0] == "receive" ? "ReceiveBall" : "LoseBall");
					continue;
				}
				KeyCode key = ArrowKey(parts[0]);
				int frames = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 1;
				EngineHost.SetKey(key, true);
				for (int i = 0; i < frames; i++)
				{
					EngineHost.Step(FrameTime);
					if (++frame % 10 == 0)
					{
						PrintPrototype(frame);
					}
				}
				EngineHost.SetKey(key, false);
			}
			if (frame % 10 != 0)
			{
				PrintPrototype(frame);
			}
		}

		/// <summary>The single-player cup: the boot scenes, the menus where the player picks country, team and
		/// captain, and the cup's matches one after another until the cup is won or lost. Online: the same
		/// menus to matchmaking, one match against the player the game server pairs, in real time.</summary>
		private static int RunMatch(Options p_options, bool p_online)
		{
			MatchScenes.Director = p_options.Get("--director", "127.0.0.1:8090");
			EngineHost.PersistentDataPath = p_options.Get("--data", EngineHost.PersistentDataPath);
			// The system language is the machine's (LANG, e.g. ar_EG.UTF-8 for Arabic), English when it has none;
			// numbers are written as everywhere else in the host's output.
			SystemLanguage language;
			if (Enum.TryParse(new CultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName).EnglishName, out language))
			{
				EngineHost.SystemLanguage = language;
			}
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			UnityEngine.Random.seed = int.Parse(p_options.Get("--seed", "1"), CultureInfo.InvariantCulture);
			GameMapper.TeamName team;
			GameMapper.CharacterName captain;
			GameMapper.CountryName country;
			if (!Named(p_options, "--team", "Ben10", out team) || !Named(p_options, "--captain", "Ben", out captain, "Minion", "Goalkeeper")
				|| !Named(p_options, "--country", "Brazil", out country))
			{
				return Usage();
			}

			Scenes.Install();
			EngineHost.LoadScene(MenuScenes.Preload);
			MenuRunner runner = new MenuRunner(Console.WriteLine, team, captain, country);
			runner.Match.Buttons = p_options.Has("--buttons");
			runner.Online = p_online;
			runner.PlayToEnd();
			EngineHost.Quit();
			return runner.Done ? 0 : 1;
		}

		/// <summary>The option's value as one of the enum's names (none of p_excluded, nor None); else prints
		/// the names allowed.</summary>
		private static bool Named<T>(Options p_options, string p_name, string p_default, out T p_value, params string[] p_excluded) where T : struct
		{
			List<string> allowed = new List<string>(Enum.GetNames(typeof(T)));
			allowed.RemoveAll(name => name == "None" || Array.IndexOf(p_excluded, name) >= 0);
			string given = p_options.Get(p_name, p_default);
			string found = allowed.Find(name => string.Equals(name, given, StringComparison.OrdinalIgnoreCase));
			if (found == null)
			{
				Console.Error.WriteLine("unknown " + p_name + " " + given + "; one of: " + string.Join(", ", allowed));
				p_value = default(T);
				return false;
			}
			p_value = (T)Enum.Parse(typeof(T), found);
			return true;
		}

		private static IEnumerable<string> ReadLines()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				yield return line;
			}
		}

		private static KeyCode ArrowKey(string p_name)
		{
			switch (p_name.ToLowerInvariant())
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "none": return KeyCode.None;
			}
			throw new ArgumentException("unknown key " + p_name);
		}

		private static void PrintPrototype(int p_frame)
		{
			PrototypeGameController game = PrototypeGameController.Instance;
			Console.WriteLine("frame " + p_frame + "  ball " + game.Ball.transform.position);
			foreach (PrototypeTeam team in game.Teams)
			{
				List<string> players = new List<string>();
				foreach (PrototypeTeamPlayer player in team.PlayerList)
				{
					Vector2 cell = PrototypeFieldGrid.WorldToGrid(player.transform.position);
					players.Add(player.transform.position + " cell " + cell.x + "," + cell.y);
				}
				Console.WriteLine("  " + team.name + " " + team.TeamState + ": " + string.Join("  ", players));
			}
		}
	}

	/// <summary>The command line: positional words and --name value options.</summary>
	public sealed class Options
	{
		public readonly List<string> Positional = new List<string>();
		private readonly Dictionary<string, string> m_named = new Dictionary<string, string>();

		public Options(string[] p_args)
		{
			for (int i = 1; i < p_args.Length; i++)
			{
				if (p_args[i].StartsWith("--", StringComparison.Ordinal))
				{
					bool hasValue = i + 1 < p_args.Length && !p_args[i + 1].StartsWith("--", StringComparison.Ordinal);
					m_named[p_args[i]] = hasValue ? p_args[++i] : string.Empty;
				}
				else
				{
					Positional.Add(p_args[i]);
				}
			}
		}

		public bool Has(string p_name)
		{
			return m_named.ContainsKey(p_name);
		}

		public string Get(string p_name, string p_default)
		{
			string value;
			return m_named.TryGetValue(p_name, out value) ? value : p_default;
		}
	}
}
