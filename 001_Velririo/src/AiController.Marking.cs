using UnityEngine;

public abstract partial class AiController : MonoBehaviour {

	/// <summary>
	/// The two zone points covered by players without a mark: halfway between the ball and the own
	/// goal, a quarter of the field width to each side of that line, kept on the field.
	/// </summary>
	protected void UpdateMarkPositions(out Vector3 p_markPosition1, out Vector3 p_markPosition2) {
		Vector3 middle = Vector3.Lerp(_ownGoal.transform.position, CopaToonUtilities.GetOwnerOrBallPosition(), 0.5f);
		float side = _fieldSizeZ / 4;

		p_markPosition1 = new Vector3(middle.x, 0, Mathf.Clamp(middle.z + side, _fieldBounds.min.z, _fieldBounds.max.z));
		p_markPosition2 = new Vector3(middle.x, 0, Mathf.Clamp(middle.z - side, _fieldBounds.min.z, _fieldBounds.max.z));
	}
}
