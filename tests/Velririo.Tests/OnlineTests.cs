/*
 * Runs the game against a real local game server. StartServer launches a GameServer.Server on a
 * free HTTP port, captures its log in m_serverLog and points MatchScenes.Director at it. Dispose
 * clears the director before the base teardown and stops the server only afterwards. The opponent
 * is either a second host process spawned as a full client, or a bare SmartFox client driven in
 * this process whose events are pumped inside the Until polling loop. Tests detect progress from
 * the server's log text, the game's State and score, and the messages the opponent receives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Host;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using Xunit;

namespace Velririo.Tests
{
	public class OnlineTests : MenuTest
	{
		/// <summary>
		/// Null until StartServer runs; Dispose stops the server only when one was started.
		/// </summary>
		private GameServer.Server m_server;
		/// <summary>
		/// Tests poll this text for "queued" to learn that a client has entered matchmaking;
		/// StartServer hands the server a synchronized wrapper so its writes and the test's
		/// ToString reads do not interleave.
		/// </summary>
		private readonly StringWriter m_serverLog = new StringWriter();

		private void StartServer(int p_matchSeconds)
		{
			// The same port is used both for the server and for the director address the game side
			// dials.
			int httpPort = FreePort();
			m_server = new GameServer.Server { HttpPort = httpPort, MatchSeconds = p_matchSeconds, Log = TextWriter.Synchronized(m_serverLog) };
			m_server.Start();
			// The game finds the server through this host:port string, and the spawned client in
			// the two-client test gets the very same string.
			MatchScenes.Director = "127.0.0.1:" + httpPort;
		}

		public override void Dispose()
		{
			// Cleared before the base teardown so the next test does not inherit this server's
			// address; the server is stopped last, after the game side has been torn down.
			MatchScenes.Director = null;
			base.Dispose();
			if (m_server != null)
			{
				m_server.Stop();
			}
		}

		/// <summary>Plays frames at the pace of real time (the network and the server's clock run in it)
		/// until the condition holds.</summary>
		private void Until(Func<bool> p_condition, int p_maxFrames = 3000)
		{
			// The condition is checked before each frame, so one that already holds plays no
			// frames; with a 20 ms sleep per frame the default 3000 frames give about a minute of
			// wall time plus the frames' own cost.
			for (int i = 0; i < p_maxFrames && !p_condition(); i++)
			{
				Runner.Frame();
				Thread.Sleep(20);
			}
			// Evaluated once more so that running out of frames fails the test here, instead of
			// letting the caller go on from a false state.
			Assert.True(p_condition());
		}

		[Fact]
		public void PlayerStatesAndTrajectorySectionsSurviveTheirBytes()
		{
			// Every field has a non-default value, and the timestamp lies above the int range, so
			// a field that Pack drops or narrows shows up as a mismatch.
			PlayerState state = new PlayerState { ID = TeamPlayer.IDs.RightMinion2, Position = new Vector3(1, 2, 3), Rotation = Quaternion.Euler(0, 90, 0),
				Velocity = new Vector3(-4, 0, 5), State = 6, HasBall = true, TimeStamp = 1234567890123L };
			// The byte-array constructor must be the exact inverse of Pack.
			PlayerState copy = new PlayerState(state.Pack());
			Assert.Equal(state.ID, copy.ID);
			Assert.Equal(state.Position, copy.Position);
			Assert.Equal(state.Rotation, copy.Rotation);
			Assert.Equal(state.Velocity, copy.Velocity);
			Assert.Equal(6, copy.State);
			Assert.True(copy.HasBall);
			Assert.Equal(1234567890123L, copy.TimeStamp);

			// Both flags are true and every vector differs, so each field has to be carried
			// explicitly through the bytes.
			TrajectorySection section = new TrajectorySection { ParabolaHeight = 1.5f, TimeTotal = 2f, TimeStartDelta = 0.1f, TimeEndDelta = 0.2f,
				InitialVelocity = new Vector3(3, 4, 5), InitialPosition = new Vector3(6, 7, 8), FinalPosition = new Vector3(9, 10, 11),
				CollisionWallNormal = Vector3.left, HasCollision = true, HasEnteredGoal = true };
			TrajectorySection sectionCopy = new TrajectorySection(section.Pack());
			Assert.Equal(section.ParabolaHeight, sectionCopy.ParabolaHeight);
			Assert.Equal(section.TimeTotal, sectionCopy.TimeTotal);
			Assert.Equal(section.TimeStartDelta, sectionCopy.TimeStartDelta);
			Assert.Equal(section.TimeEndDelta, sectionCopy.TimeEndDelta);
			Assert.Equal(section.InitialVelocity, sectionCopy.InitialVelocity);
			Assert.Equal(section.InitialPosition, sectionCopy.InitialPosition);
			Assert.Equal(section.FinalPosition, sectionCopy.FinalPosition);
			Assert.Equal(section.CollisionWallNormal, sectionCopy.CollisionWallNormal);
			Assert.True(sectionCopy.HasCollision && sectionCopy.HasEnteredGoal);
		}

		/// <summary>
		/// Starts host.dll from the test output folder under dotnet as a separate online client;
		/// ArgumentList passes each value without quoting. Every process gets a fresh temp folder
		/// for --data, so two clients never share saved files. Only standard output is redirected,
		/// and the caller reads it to the end.
		/// </summary>
		private static Process Client(string p_director, string p_country, string p_team, string p_captain)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet");
			foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "host.dll"), "online", "--buttons", "--director", p_director,
				"--country", p_country, "--team", p_team, "--captain", p_captain, "--data", Path.Combine(Path.GetTempPath(), "velririo-online-" + Guid.NewGuid().ToString("N")) })
			{
				start.ArgumentList.Add(arg);
			}
			start.RedirectStandardOutput = true;
			return Process.Start(start);
		}

		[Fact]
		public void TwoClientsPlayAMatchThroughTheServerToTheSameScoreAndTheRankingShowsTheirCountries()
		{
			// Gathers every line the in-process runner reports; the first client's final score
			// line is looked up among them later.
			List<string> lines = new List<string>();
			Runner = new MatchRunner(lines.Add);
			// An eight-second match keeps the run short; the wait below also stops when the match
			// reaches GoldenGoal.
			StartServer(8);
			Process first = Client(MatchScenes.Director, "Brazil", "Ben10", "Ben");
			// Reading starts before this game boots, so the child's output is drained while the
			// match runs.
			System.Threading.Tasks.Task<string> firstOutput = first.StandardOutput.ReadToEndAsync();
			// The game here is the second client; it ends a golden goal by conceding.
			BootToLobby();
			// Waiting for "queued" makes the spawned client the first in the queue and this game
			// the second.
			Until(() => SmartFoxConnection.Instance.NetworkRegions != null && m_serverLog.ToString().Contains("queued"));
			GameFlowController.Instance.IsSinglePlayer = false;
			// Japan, chosen here, is the country the ranking checks later expect for this game.
			GameFlowController.Instance.SetPlayerTeam(GameMapper.TeamName.Gumball, GameMapper.CountryName.Japan, GameMapper.CharacterName.Darwin);
			UIController.Instance.ShowScreen(UIController.UIScreen.Matchmaking);
			Until(() => Runner.Finished || State == "GoldenGoal");
			// Skipped when the match already finished in regular time.
			if (!Runner.Finished)
			{
				Game.ScoreGoal(Game.RightGoal);
			}
			Until(() => Runner.Finished);
			// The child gets two minutes to exit; its output is complete only once it has.
			Assert.True(first.WaitForExit(120000));

			// Both clients must report the same final score line, which proves they agree on the
			// result.
			string firstScore = Regex.Match(firstOutput.Result, "final score: .*").Value;
			Assert.StartsWith("final score: Ben10 ", firstScore);
			Assert.Contains(firstScore, lines);
			// The two results are complementary, so a win for the first client means a loss for
			// this game.
			bool firstWon = Regex.Match(firstOutput.Result, "result: (won|lost)").Groups[1].Value == "won";
			Assert.Equal(!firstWon, GameFlowController.Instance.PlayerWon);

			// Quit and Reset restart the engine, so the ranking below is read after a fresh boot
			// rather than carried over from this match.
			EngineHost.Quit();
			EngineHost.Reset();
			BootToLobby();
			Until(() => SmartFoxConnection.Instance.NetworkRegions != null);
			UIController.Instance.ShowScreen(UIController.UIScreen.Ranking);
			Until(() => GameFlowController.Instance.RankingLoaded && GameObject.Find("Item(Clone)") != null);
			// A win counts 3 and a loss 1, so the winner's country leads: if the first client won,
			// Brazil has 3 and Japan 1.
			Assert.Equal(firstWon ? 3 : 1, GameFlowController.Instance.Ranking[GameMapper.CountryName.Brazil]);
			Assert.Equal(firstWon ? 1 : 3, GameFlowController.Instance.Ranking[GameMapper.CountryName.Japan]);
			// The country label of the item found first must name the leading country.
			UILabel topCountry = GameObject.Find("Item(Clone)").transform.Find("Country").GetComponent<UILabel>();
			Assert.Equal(firstWon ? "Brazil" : "Japan", topCountry.text);
		}

		/// <summary>The game here is player one (left); a bare client, queued second, is the opponent: it
		/// passes the kick-off barrier after each goal, and can concede a goal or leave.</summary>
		private SmartFox OpponentAndKickOff(int p_matchSeconds = 600)
		{
			// The default of 600 seconds keeps the clock from ending the match during a test.
			StartServer(p_matchSeconds);
			BootToLobby();
			Until(() => SmartFoxConnection.Instance.NetworkRegions != null);
			GameFlowController.Instance.IsSinglePlayer = false;
			GameFlowController.Instance.SetPlayerTeam(GameMapper.TeamName.Ben10, GameMapper.CountryName.Brazil, GameMapper.CharacterName.Ben);
			UIController.Instance.ShowScreen(UIController.UIScreen.Matchmaking);
			// The game must be queued before the opponent connects, so that it becomes player one,
			// as asserted at the end.
			Until(() => m_serverLog.ToString().Contains("queued"));

			// The bare client chains its steps in handlers: after connecting it logs in to
			// GameZone, after login it asks findMatch with its country, team and captain, and once
			// in the room it sends waitOpponent to pass the kick-off barrier.
			SmartFox opponent = new SmartFox();
			opponent.AddEventListener(SFSEvent.CONNECTION, delegate(BaseEvent p_event) { opponent.Send(new LoginRequest("opponent", "", "GameZone")); });
			opponent.AddEventListener(SFSEvent.LOGIN, delegate(BaseEvent p_event)
			{
				SFSObject choice = new SFSObject();
				choice.PutInt("country", (int)GameMapper.CountryName.Japan);
				choice.PutInt("team", (int)GameMapper.TeamName.Gumball);
				choice.PutInt("captain", (int)GameMapper.CharacterName.Gumball);
				opponent.Send(new ExtensionRequest("findMatch", choice));
			});
			opponent.AddEventListener(SFSEvent.ROOM_JOIN, delegate(BaseEvent p_event) { opponent.Send(new ExtensionRequest("waitOpponent", new SFSObject(), opponent.LastJoinedRoom, false)); });
			opponent.AddEventListener(SFSEvent.EXTENSION_RESPONSE, delegate(BaseEvent p_event)
			{
				// Every goal puts both sides back at the barrier, so the opponent sends
				// waitOpponent again whenever it hears "goal".
				if ((string)p_event.Params["cmd"] == "goal")
				{
					opponent.Send(new ExtensionRequest("waitOpponent", new SFSObject(), opponent.LastJoinedRoom, false));
				}
			});
			// The handlers run only inside ProcessEvents, which every wait here calls once per
			// frame.
			opponent.Connect("127.0.0.1", 9933);
			Until(() =>
			{
				opponent.ProcessEvents();
				return State == "Playing";
			});
			// The opponent's team choice must have reached this game's right side.
			Assert.True(NetworkManager.Instance.IsPlayerOne);
			Assert.Equal(GameMapper.TeamName.Gumball, Game.RightTeam.GetName());
			return opponent;
		}

		[Fact]
		public void AGoalReportedByTheConcedingClientScoresForTheOther()
		{
			SmartFox opponent = OpponentAndKickOff();
			// Of the two goals this game reports, only the one into its own LeftGoal counts, and
			// it scores for the other side: GetScore(false) becomes 1, GetScore(true) stays 0, and
			// the left team kicks off next.
			Game.ScoreGoal(Game.RightGoal);
			Game.ScoreGoal(Game.LeftGoal);
			Until(() =>
			{
				opponent.ProcessEvents();
				return Game.GetScore(false) == 1;
			});
			Assert.Equal(0, Game.GetScore(true));
			Assert.Same(Game.LeftTeam, Game.GetKickoffTeam());

			// The opponent reports its goal only after play has resumed past the kick-off barrier.
			Until(() =>
			{
				opponent.ProcessEvents();
				return State == "Playing";
			});
			// The opponent reports conceding, so the point goes to this game's side and also
			// reaches MyTeamScore in the game's state machine.
			opponent.Send(new ExtensionRequest("sendGoal", new SFSObject(), opponent.LastJoinedRoom, false));
			Until(() =>
			{
				opponent.ProcessEvents();
				return Game.GetScore(true) == 1;
			});
			Assert.Equal(1, Game.GetScore(false));
			Assert.Equal(1, Game.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt("MyTeamScore").Value);
			opponent.Disconnect();
		}

		/// <summary>Collects the messages of one command that the opponent takes in.</summary>
		private static List<ISFSObject> Received(SmartFox p_opponent, string p_cmd)
		{
			// The list fills only while the opponent's events are being processed, so callers read
			// it after pumping ProcessEvents; the listener stays attached for the client's
			// lifetime.
			List<ISFSObject> received = new List<ISFSObject>();
			p_opponent.AddEventListener(SFSEvent.EXTENSION_RESPONSE, delegate(BaseEvent p_event)
			{
				if ((string)p_event.Params["cmd"] == p_cmd)
				{
					received.Add((ISFSObject)p_event.Params["params"]);
				}
			});
			return received;
		}

		/// <summary>The game's team AI stops and its field players stand aside, away from the opponent's and from
		/// the middle of the field.</summary>
		private void FieldPlayersAside()
		{
			// The keeper is left out on purpose, so that each test can place it itself.
			Game.LeftTeam.GetComponent<AiController>().enabled = false;
			foreach (TeamPlayer player in Game.LeftTeam.Members)
			{
				if (!player.IsGoalKeeper)
				{
					// Each field player moves 12 units along +z from where it stands and turns to
					// face +x.
					Place(player, player.transform.position + new Vector3(0, 0, 12), Vector3.right);
				}
			}
		}

		[Fact]
		public void AKeepersSaveOfTheOpponentsShotReachesTheOpponent()
		{
			SmartFox opponent = OpponentAndKickOff();
			FieldPlayersAside();
			List<ISFSObject> kicks = Received(opponent, "ballKicked");
			TeamPlayer keeper = Game.LeftTeam.GoalKeeper;
			// The keeper is put on the centre line at x = -17, facing +x.
			Place(keeper, new Vector3(-17, 0, 0), Vector3.right);

			// The shot is built by the game's own Simulation and sent as a client sends a kick:
			// the section count, the time, the effect, and one packed section under each key "0",
			// "1" and so on.
			List<TrajectorySection> sections = Ball.Instance.Simulation.CreateCompleteTrajectory(new Vector3(-12, 0, 0), new Vector3(-8, 0.25f, 0));
			SFSObject shot = new SFSObject();
			shot.PutLong("kick_time", TimeManager.CurrentTime);
			shot.PutInt("numSections", sections.Count);
			shot.PutUtfString("effect", "charged_kick");
			shot.PutBool("isCharged", true);
			for (int i = 0; i < sections.Count; i++)
			{
				shot.PutByteArray(i.ToString(), new ByteArray { Bytes = sections[i].Pack() });
			}
			opponent.Send(new ExtensionRequest("sendBallKick", shot, opponent.LastJoinedRoom, false));
			// Limited to 250 frames, about five seconds at 20 ms each.
			Until(() =>
			{
				opponent.ProcessEvents();
				return kicks.Count > 0;
			}, 250);

			// The game's answering kick starts where the keeper holds the ball, so its first
			// section must begin within 3 units of the keeper.
			Vector3 saved = new TrajectorySection(kicks[0].GetByteArray("0").Bytes).InitialPosition;
			Assert.True(Vector3.Distance(saved, keeper.transform.position) < 3f, "the ball sent from " + saved);
			opponent.Disconnect();
		}

		[Fact]
		public void ALooseBallTakenByBothSidesAtOnceEndsWithTheSameOwnerOnBoth()
		{
			SmartFox opponent = OpponentAndKickOff();
			FieldPlayersAside();
			List<ISFSObject> owners = Received(opponent, "ballNewOwner");
			SFSObject take = new SFSObject();
			take.PutInt("ownerId", (int)TeamPlayer.IDs.RightCaptain);

			// The ball is cleared first so that it is loose when this side claims it for Minion1
			// while the opponent claims it for RightCaptain.
			Ball.Instance.SetOwner(null);
			Ball.Instance.SetOwner(Game.LeftTeam.Minion1);
			opponent.Send(new ExtensionRequest("sendNewOwner", take, opponent.LastJoinedRoom, false));
			// Runs exactly 25 frames and waits for no state, because either owner is a valid end.
			int frames = 0;
			Until(() =>
			{
				opponent.ProcessEvents();
				return ++frames >= 25;
			});

			// The opponent's client holds the last owner it is told of, or its own.
			ISFSObject last = owners.Count > 0 ? owners[owners.Count - 1] : take;
			// Whichever claim wins, this game must agree with the last owner the opponent holds.
			Assert.Equal((TeamPlayer.IDs)last.GetInt("ownerId"), Ball.Instance.GetOwner().ID);
			opponent.Disconnect();
		}

		[Fact]
		public void TheClockShowsTheTimeLeftOnTheServersClock()
		{
			// In a four-second match the clock must show 0:02 part way through and read 0:00 once
			// golden goal begins.
			SmartFox opponent = OpponentAndKickOff(4);
			FieldPlayersAside();
			Until(() =>
			{
				opponent.ProcessEvents();
				return Game.GameClock.GetFormatedTime() == "0:02";
			}, 250);
			Until(() =>
			{
				opponent.ProcessEvents();
				return Game.GoldenGoalActive;
			}, 250);
			Assert.Equal("0:00", Game.GameClock.GetFormatedTime());
			opponent.Disconnect();
		}

		[Fact]
		public void TheOpponentLeavingEndsTheMatchWithTheOpponentLeftMessage()
		{
			SmartFox opponent = OpponentAndKickOff();
			// The trigger is leaving the room, not disconnecting; the game must reach Disconnected
			// and show the pop-up with the left-match text.
			opponent.Send(new LeaveRoomRequest());
			PopUpScreenController popUp = null;
			Until(() =>
			{
				opponent.ProcessEvents();
				popUp = UnityEngine.Object.FindObjectOfType<PopUpScreenController>();
				return popUp != null;
			});
			Assert.Equal("Disconnected", State);
			Assert.Equal("Your opponent left the match.", popUp.MessageLabel.text);
			opponent.Disconnect();
		}
	}
}
