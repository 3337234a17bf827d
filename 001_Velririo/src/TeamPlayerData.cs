/*
 * Holds per-role player tuning as a ScriptableObject asset: movement and tackle speeds, action
 * durations, pass and kick strengths, and goalkeeper timings and radii.
 */
using UnityEngine;

public class TeamPlayerData : ScriptableObject 
{
	public float Speed = 5.0f;
	public float TackleSpeed = 7.0f;
	public float TackleDuration = 0.75f;
	public float TackleTargettingRange = 5.0f;
	public float FallDuration = 2.0f;
	public float PassDuration = 0.25f;
	public float KickDuration = 1.0f;
	public float PassStrength = 10.0f;
	public float PassDetectionRange = 5.0f;
	public float PassHeight = 0.2f;

	public float KickChargeTime = 1.0f;
	/// <summary>
	/// FieldPlayer.Kick reads this as a percentage of full charge, so 50 means the horizontal kick
	/// is never weaker than half of KickStrength.
	/// </summary>
	public float KickChargeMinimum = 50.0f;
	public float KickStrength = 10.0f;
	public float KickNoise = 1.0f;
	public float KickDirectionFactor = 1.0f;

	public float GoalkeeperPassTimer = 1.0f;
	public float GoalkeeperReadyDefenseRadius = 1.0f;
	public float GoalkeeperDefenseColliderRadius = 1.0f;
	public float GoalkeeperFrontThreshold = 1.0f;
	public float GoalkeeperDefenseJumpFactor = 1.0f;
	public float GoalkeeperJumpDefenseAnimationTime = 1.0f;
	public float GoalkeeperFrontDefenseAnimationTime = 1.0f;
	public float GoalkeeperTackleAnimationTime = 1.0f;
}
