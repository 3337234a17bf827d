/*
 * Rotates its object each frame by Speed degrees per second around each axis while Active is set.
 */
using UnityEngine;

public class AutoRotator : MonoBehaviour {
    public Vector3 Speed;
    public bool Active;

    void Update()
    {
        if (Active)
        {
            transform.Rotate(Speed * Time.deltaTime);
        }
    }
}
