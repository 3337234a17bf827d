using UnityEngine;

/// <summary>
/// The gameplay camera: SetPosition puts it at its offset from a point on the field.
/// </summary>
public class CameraController : MonoBehaviour
{
	public Vector3 Offset = new Vector3(0f, 18f, -16f);

	public void SetPosition(Vector3 p_position)
	{
		transform.position = p_position + Offset;
	}
}
