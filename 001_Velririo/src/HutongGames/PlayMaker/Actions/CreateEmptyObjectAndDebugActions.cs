/*
 * Three kinds of PlayMaker actions that each do their work once in OnEnter and then call Finish.
 * CreateEmptyObject clones a prefab, or creates a bare GameObject when there is none, and places
 * it from a spawn point and/or an explicit position and rotation. The three debug actions format a
 * variable as text and pass it to ActionHelpers.DebugLog at the chosen log level.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{

	[ActionCategory(ActionCategory.GameObject)]
	[Tooltip("Creates a Game Object at a spawn point.\n" +
	         "Use a Game Object and/or Position/Rotation for the Spawn Point. If you specify a Game Object, Position is used as a local offset, and Rotation will override the object's rotation.")]
	public class CreateEmptyObject : FsmStateAction
	{
		public FsmGameObject gameObject;
		public FsmGameObject spawnPoint;
		public FsmVector3 position;
		public FsmVector3 rotation;

		[Tooltip("Optionally store the created object.")]
		[UIHint(UIHint.Variable)]
		public FsmGameObject storeObject;

		public override void Reset()
		{
			gameObject = null;
			spawnPoint = null;
			// A variable-backed vector with no variable chosen counts as None, so by default
			// position and rotation are ignored and the spawn point or fallback values apply.
			position = new FsmVector3 { UseVariable = true };
			rotation = new FsmVector3 { UseVariable = true };
			storeObject = null;
		}

		public override void OnEnter()
		{
			GameObject prefab = gameObject.Value;
			Vector3 pos = Vector3.zero;
			// Fallback rotation: with no spawn point and no rotation set, the object ends with
			// euler angles (0, 1, 0).
			Vector3 euler = Vector3.up;
			if (spawnPoint.Value != null)
			{
				pos = spawnPoint.Value.transform.position; // parent relative position
				// The offset is added along world axes and is not rotated by the spawn point: a
				// spawn at (2, 0, 5) plus a position of (0, 1, 0) gives (2, 1, 5).
				if (!position.IsNone)
					pos += position.Value; // custom local offset

				if (!rotation.IsNone)
					euler = rotation.Value;    // custom rotation
				else
					euler = spawnPoint.Value.transform.eulerAngles;
			}
			else
			{
				if (!position.IsNone)
				{ // absolute position
					pos = position.Value;
				}

				if (!rotation.IsNone)
				{ // absolute rotation
					euler = rotation.Value;
				}
			}

			// Both branches below replace this value, so every entry creates a new object and
			// writes it to storeObject.
			GameObject instantiatedGameObject = storeObject.Value;
			if (prefab != null)
			{
				instantiatedGameObject = (GameObject)Object.Instantiate(prefab);
				storeObject.Value = instantiatedGameObject;
			}
			else
			{
				// With no prefab, a new empty object named EmptyObjectFromNull is created instead.
				instantiatedGameObject = new GameObject("EmptyObjectFromNull");
				storeObject.Value = instantiatedGameObject;
			}

			if (instantiatedGameObject != null)
			{
				instantiatedGameObject.transform.position = pos;
				instantiatedGameObject.transform.eulerAngles = euler;
			}

			Finish();
		}
	}

[ActionCategory(ActionCategory.Debug)]
	[Tooltip("Logs the value of a Bool Variable in the PlayMaker Log Window.")]
	public class DebugBool : FsmStateAction
	{
		[Tooltip("Info, Warning, or Error.")]
		public LogLevel logLevel;

		[UIHint(UIHint.Variable)]
		[Tooltip("Prints the value of a Bool variable in the PlayMaker log window.")]
		public FsmBool boolVariable;

		public override void Reset()
		{
			logLevel = LogLevel.Info;
			boolVariable = null;
		}

		public override void OnEnter()
		{
			string debugString = "None";

			// A variable set to None logs the literal text None; otherwise it logs the name and
			// the value, so a bool named isReady holding true gives "isReady: True".
			if (!boolVariable.IsNone)
			{
				debugString = boolVariable.Name + ": " + boolVariable.Value;
			}

			ActionHelpers.DebugLog(Fsm, logLevel, debugString);

			Finish();
		}
	}

    [Tooltip("Logs the value of a Float Variable in the PlayMaker Log Window.")]
    [ActionCategory(ActionCategory.Debug)]
	public class DebugFloat : FsmStateAction
	{
		[Tooltip("Info, Warning, or Error.")]
		public LogLevel logLevel;

		[Tooltip("Prints the value of a Float variable in the PlayMaker log window.")]
		[UIHint(UIHint.Variable)]
		public FsmFloat floatVariable;

		public override void Reset()
		{
			logLevel = LogLevel.Info;
			floatVariable = null;
		}

		public override void OnEnter()
		{
			string debugString = "None";

			if (!floatVariable.IsNone)
			{
				// Uses the same format as DebugBool, with the float turned to text by its default
				// ToString.
				debugString = floatVariable.Name + ": " + floatVariable.Value;
			}

			ActionHelpers.DebugLog(Fsm, logLevel, debugString);

			Finish();
		}
	}


	[ActionCategory(ActionCategory.Debug)]
	[Tooltip("Print the value of an FSM Variable in the PlayMaker Log Window.")]
	public class DebugFsmVariable : FsmStateAction
	{

		[Tooltip("Info, Warning, or Error.")]
		public LogLevel logLevel;

		[Tooltip("Variable to print to the PlayMaker log window.")]
		[UIHint(UIHint.Variable), HideTypeFilter]
		public FsmVar fsmVar;

		public override void Reset()
		{
			logLevel = LogLevel.Info;
			fsmVar = null;
		}

		public override void OnEnter()
		{
			// Formatting is left to FsmVar.DebugString, so one action works for whichever variable
			// type is selected in the inspector.
			ActionHelpers.DebugLog(Fsm, logLevel, fsmVar.DebugString());

			Finish();
		}
	}


}
