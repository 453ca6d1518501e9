/*
 * Spins the object about its own up axis at degreesPerSecond, independent of frame rate.
 */
using UnityEngine;

public class BetterRotationScript : MonoBehaviour
{
    public float degreesPerSecond = 120f;

    private void Start()
    {
    }

    private void Update()
    {
        transform.Rotate(Vector3.up, degreesPerSecond * Time.deltaTime);
    }
}
