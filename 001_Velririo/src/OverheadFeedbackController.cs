using UnityEngine;

/// <summary>
/// The marker shown above the ball owner.
/// </summary>
public class OverheadFeedbackController : MonoBehaviour
{
}
