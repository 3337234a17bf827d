/*
 * Custom PlayMaker state actions for the football game, each turning an inspector-selected choice
 * into calls on a game singleton or on a component of the FSM's owner. PlayerAction finds a
 * TeamPlayer in OnEnter, stores it in _player and sends every call through DoAction.
 * ConditionalPlayerAction reuses that path behind a bool gate, and GoalKeeperAction follows the
 * same pattern for a Goalkeeper. GameControllerActions and Playing drive match flow through
 * GameController.Instance, and Vector3Compare turns a vector comparison into one of two FSM
 * events. Actions with everyFrame set keep running and repeat their work in OnUpdate; otherwise
 * they call Finish at the end of OnEnter.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("CopaToon")]
	[Tooltip("Conditional Player Actions")]
    public class ConditionalPlayerAction : PlayerAction
    {
        /// <summary>
        /// Gate value: DoAction runs only when condition.Value equals ifTrue, so with ifTrue false
        /// the action fires when the bool is false.
        /// </summary>
        public FsmBool condition;
        public bool ifTrue;

        /// <summary>
        /// Overrides the base Reset, so it repeats the base defaults and also defaults condition to
        /// false; ifTrue keeps whatever value it had.
        /// </summary>
        public override void Reset()
        {
            chosenAction = ActionChoice.None;
            gameObject = null;
            _player = null;
            //defaults
            condition = false; 
        }

        public override void OnEnter()
        {

            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);


            // Without a target object or a TeamPlayer the action returns early: it neither sends
            // finishEvent nor calls Finish, so it stays active in the state.
            if (go == null)
            {
                return;
            }

            _player = go.GetComponent<TeamPlayer>();

            if (_player == null){

                return;
    
            }
   
            if (condition == null)
                return;

            if (condition.Value == ifTrue)
            {
                DoAction();
            }


            // finishEvent is sent whether or not the condition matched, so the gate decides only
            // whether the player call happens, not where the FSM goes.
            Fsm.Event(finishEvent);


            if (!everyFrame)
            {
                Finish();
            }


        }

        /// <summary>
        /// With everyFrame set the condition is read again each frame, so the action starts or
        /// stops firing as the bool variable changes.
        /// </summary>
        public override void OnUpdate()
        {
            if (condition.Value == ifTrue)
            {
                DoAction();
            }
        }

    }

	[ActionCategory("CopaToon")]
	[Tooltip("Set Kickoff Position")]
	public class GameControllerActions : FsmStateAction
	{
		
		/// <summary>
		/// Selects which GameController operation runs: most run once in OnEnter, and
		/// StartGameWithInput runs in OnUpdate.
		/// </summary>
		public Action GameControllerAction;
		[Tooltip("Repeat every frame while the state is active.")]
		public bool everyFrame;

		public enum Action
		{
			None,
			SetKickOffPosition,
			SendKickOffReady,
			StartClock,
			StopClock,
			IntroAnimation,
			GoalAnimation,
			EndingAnimation,
			SetupTeams,
			EndGameplay,
			StartGameWithInput,
			SetupPlayersFSMs,
			SetupAiControllers,
			SetupStadium,
			ForceKickoff,
			EndGame,
			PlayVictoryMusic,
			SetupTeamPlayerData,
			ShowInstructionsBeforeKickoff,
			HidePauseMenu,
			DisplayPauseMenu
		}



		public override void Reset()
		{
			everyFrame = false;
		}

		/// <summary>
		/// Runs the selected operation once on entry; None and StartGameWithInput have no case here
		/// and do nothing at entry.
		/// </summary>
		public override void OnEnter()
		{
			switch (GameControllerAction)
			{
				case Action.ForceKickoff:
					break;
				case Action.SendKickOffReady:
					SendKickOffReady();
					break;
				case Action.SetKickOffPosition:
					SetKickOffPosition();
					break;
				case Action.StartClock:
					StartClock();
					break;
				case Action.StopClock:
					StopClock();
					break;
				case Action.IntroAnimation:
					// When a cutscene controller exists, input is disabled and the intro cutscene
					// starts with no team or character; without one the intro is skipped and
					// kickoff readiness is sent at once so the FSM can proceed.
					if (CutsceneController.Instance != null)
					{
						InputController.Disable();
						CutsceneController.Instance.StartCutscene(CutsceneController.CutsceneType.Intro,
							GameMapper.TeamName.None,
							GameMapper.CharacterName.None,
							true);
					}
					else
					{
						SendKickOffReady();
					}
					break;
				case Action.GoalAnimation:
					if (CutsceneController.Instance != null)
					{
					}
					else
					{
						SendKickOffReady();
					}
					break;
				case Action.EndingAnimation:
					// Without a cutscene controller, CameraAnimationFinished is sent directly so
					// the FSM moves on as if the ending animation had played.
					if (CutsceneController.Instance != null)
					{
						GameController.Instance.DoEndingCutscene();
					}
					else
					{
						GameController.Instance.SendFSMEvent(GameControllerEvents.CameraAnimationFinished);
					}
					break;
				case Action.SetupTeams:
					GameController.Instance.SetupTeams();
					break;
				case Action.EndGameplay:
					GameController.Instance.EndGameplay();
					break;
				case Action.EndGame:
					GameController.Instance.EndGame();
					break;
				case Action.SetupPlayersFSMs:
					GameController.Instance.SetupPlayersFSMs();
					break;
				case Action.SetupAiControllers:
					GameController.Instance.SetupAiControllers();
					break;
				case Action.SetupStadium:
					GameController.Instance.SetupStadium();
					break;
				case Action.PlayVictoryMusic:
					GameController.Instance.PlayVictoryMusic();
					break;
				case Action.SetupTeamPlayerData:
					GameController.Instance.SetupTeamPlayerData();
					break;
				case Action.ShowInstructionsBeforeKickoff:
					GameController.Instance.ShowInstructionsAfterIntro();
					break;
				case Action.HidePauseMenu:
					GameController.Instance.HidePauseMenu();
					break;
				case Action.DisplayPauseMenu:
					GameController.Instance.DisplayPauseMenu();
					break;
			}

			// StartGameWithInput runs only from OnUpdate, so it needs everyFrame; otherwise Finish
			// ends the action here and PlayMaker stops updating it.
			if (!everyFrame)
			{
				Finish();
			}
		}

		/// <summary>
		/// Leaving a SetKickOffPosition state calls HideInstructionsAfterKickoff, the counterpart
		/// of the ShowInstructionsAfterIntro call made by ShowInstructionsBeforeKickoff.
		/// </summary>
		public override void OnExit()
		{
			switch (GameControllerAction)
			{
				case Action.SetKickOffPosition:
					GameController.Instance.HideInstructionsAfterKickoff();
					break;
			}
		}

		private void ForceKickoff()
		{
			GameController.Instance.ForceKickoff();
		}

		private void SetKickOffPosition()
		{
			GameController.Instance.SetKickOffPosition();
		}

		private void SendKickOffReady()
		{
			GameController.Instance.SendKickoffReady();
		}

		private void StartClock()
		{
			GameController.Instance.GameClock.StartClock();
		}

		private void StopClock()
		{
			GameController.Instance.GameClock.StopClock();
		}

		public override void OnUpdate()
		{
			switch (GameControllerAction)
			{
				case Action.StartGameWithInput:
					GameController.Instance.StartGameWithInput();
					break;
			}
		}
	}

	[Tooltip("Player Actions")]
	[ActionCategory("CopaToon")]
	public class GoalKeeperAction : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Goalkeeper))]
		public FsmOwnerDefault GameObject;
		
		[RequiredField]
		[Tooltip("ChosenAction")]
		public ActionChoice ChosenAction;
		public bool EveryFrame;

		public enum ActionChoice
		{
			None,
			Defense,
			TackleWithBall,
			ChangeDirection,
			
		}

		/// <summary>
		/// Goalkeeper found on the owner target in OnEnter and used by every DoAction call,
		/// including the ones from OnUpdate.
		/// </summary>
		protected Goalkeeper _player;
		

		public override void Reset()
		{
			ChosenAction = ActionChoice.None;
			GameObject = null;
			_player = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(GameObject);
			_player = go.GetComponent<Goalkeeper>();

			DoAction();

			if (!EveryFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoAction();
		}

		/// <summary>
		/// Maps the choice to one Goalkeeper call; None matches no case and does nothing.
		/// </summary>
		protected void DoAction()
		{
			switch (ChosenAction)
			{
					case ActionChoice.ChangeDirection:
					_player.ChangeDirection();
					break;
					
					case ActionChoice.Defense:
					_player.MakeDefense();
					break;
					
					case ActionChoice.TackleWithBall:
					_player.TackleWithBall();
					break;
			}
		}




	}

	/// <summary>
	/// Base action for field players; ConditionalPlayerAction derives from it and reuses its fields
	/// and DoAction.
	/// </summary>
	[ActionCategory("CopaToon")]
	[Tooltip("Player Actions")]
	public class PlayerAction : FsmStateAction
	{

		[RequiredField]
		[CheckForComponent(typeof(TeamPlayer))]
		public FsmOwnerDefault gameObject;

		[Tooltip("ChosenAction")]
		[RequiredField]
		public ActionChoice chosenAction;

		public FsmEvent finishEvent;
		public bool everyFrame;

		public enum ActionChoice
		{
			None,
			ChangeCharacter,
			StartMovement,
			StopMovement,
			StartKick,
			ReleaseKick,
			Pass,
			Tackle,
			ChangeDirection,
			TurnTowardsBall,
			AllowBallReception,
			DenyBallReception,
			StartKickEffect
		}

		
		/// <summary>
		/// TeamPlayer stored by OnEnter; OnUpdate and OnExit call through it.
		/// </summary>
		protected TeamPlayer _player;

		public override void Reset()
		{
			chosenAction = ActionChoice.None;
			gameObject = null;
			_player = null;
		}

		public override void OnEnter()
		{


			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);


			if (go == null)
			{
				return;
			}

			_player = go.GetComponent<TeamPlayer>();

			if (_player == null)
			{

				return;

			}

			DoAction();


			// Sent after the action has run once and before Finish, so the state can move on right
			// after the player call.
			Fsm.Event(finishEvent);


			if (!everyFrame)
			{
				Finish();
			}


		}

		public override void OnUpdate()
		{

			DoAction();
		}

		/// <summary>
		/// Undoes effects that last for the whole state: a kick started on entry has its charging
		/// flag cleared, and a tackle is ended.
		/// </summary>
		public override void OnExit()
		{
			switch (chosenAction)
			{
				case ActionChoice.StartKick:
					_player.SetCharging(false);
					break;
				
				case ActionChoice.Tackle:
					_player.EndTackle();
					break;

			}
		}

		protected void DoAction()
		{

			switch (chosenAction)
			{

				// Starting a kick also switches charging on; OnExit switches it off again when the
				// state ends.
				case ActionChoice.StartKick:
					_player.StartKick();
					_player.SetCharging(true);
					break;

				// The only choice that does not use _player: it plays the "charging" feedback on
				// the ball's dispatcher.
				case ActionChoice.StartKickEffect:
					Ball.Instance.Dispatcher.PlayFeedback("charging");
					break;

				case ActionChoice.ReleaseKick:
					_player.ReleaseKick();
					break;
				
				case ActionChoice.Pass:
					_player.StartPass();
					break;

				case ActionChoice.Tackle:
					_player.StartTackle();
					break;

				case ActionChoice.StartMovement:
					_player.AllowMovement();
					break;

				case ActionChoice.StopMovement:
					_player.StopMovement();
					break;


				case ActionChoice.ChangeDirection:
					_player.ChangeDirection();
					break;

				case ActionChoice.TurnTowardsBall:
					_player.TurnTowardsBall();
					break;


				// These two only set the CanReceiveBall flag, so repeating them every frame leaves
				// it at the same value.
				case ActionChoice.AllowBallReception:
					_player.CanReceiveBall = true;
					break;

				case ActionChoice.DenyBallReception:
					_player.CanReceiveBall = false;
					break;
			}



		}




	}

	[ActionCategory("CopaToon")]
	[Tooltip("Script for setting Playing State stuff ")]
	public class Playing : FsmStateAction
	{

		/// <summary>
		/// Decides only whether OnEnter calls Finish; there is no OnUpdate, so setting it keeps the
		/// action active without repeating any work.
		/// </summary>
		[Tooltip("Repeat every frame while the state is active.")]
		public bool everyFrame;

		public override void Reset()
		{
			everyFrame = false;
		}

		public override void OnExit()
		{
			InputController.Disable();
			GameController.Instance.GameClock.StopClock();
		}

		/// <summary>
		/// Refreshes team states from the ball owner's team, or from null when nobody owns the
		/// ball, then enables input and starts the clock; OnExit reverses the last two, so input
		/// and clock stay on only while this state is active.
		/// </summary>
		public override void OnEnter()
		{
			TeamPlayer ballOwner = Ball.Instance.GetOwner();
			GameController.Instance.UpdateTeamStates((ballOwner == null ? null : ballOwner.CurrentTeam));
			InputController.Enable();
			GameController.Instance.GameClock.StartClock();

			if (!everyFrame)
			{
				Finish();
			}
		}
	}

	[ActionCategory("CopaToon")]
	[Tooltip("Vector3 Compare")]
	public class Vector3Compare : FsmStateAction
	{

		[RequiredField]
		[Tooltip("Vector to compare")]
		public FsmVector3 vectorOne;
		public FsmVector3 vectorTwo;
		public FsmEvent equalEvent;
		public FsmEvent differentEvent;
		[Tooltip("Repeat every frame while the state is active.")]
		public bool everyFrame;


		public override void Reset()
		{
			vectorOne = null;
			vectorTwo = null;
			equalEvent = null;
			differentEvent = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{

			CheckVectors();

			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			CheckVectors();
		}

		/// <summary>
		/// Unity's Vector3 == compares approximately, so vectors that differ only by tiny
		/// floating-point error count as equal; each check sends exactly one of the two events.
		/// </summary>
		void CheckVectors()
		{

			if (vectorOne.Value == vectorTwo.Value)
			{
				Fsm.Event(equalEvent);
			}
			else
			{
				Fsm.Event(differentEvent);
			}

		}
	}

}
