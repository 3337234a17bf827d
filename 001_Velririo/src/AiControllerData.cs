/*
 * Stores tunable numbers for AI play, such as distances, per-check chances and charge timings, as
 * a ScriptableObject asset whose field values are editable defaults.
 */
using UnityEngine;

public class AiControllerData : ScriptableObject
{
	public float ChargeRandomTimeMin = 0.0f;

	public float StopMovementThreshold = 1.0f;
	public float ZoningDistance = 5.0f;
	public float TackleDistance = 1.0f;
	public float TackleChanceOnCharge = 1.0f;
	public float TackleRandomChance = 0.01f;
	public float KickDistanceFromOwnGoal = 0.75f;
	public float ChargeMinimumTime = 0.25f;
	public float ChargeRandomTimeMax = 1.0f;
	public float PassPlayerReturningTimer = 1.0f;
	public float PassRandomChance = 0.005f;
}
