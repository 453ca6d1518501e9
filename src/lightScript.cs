/*
 * Sets the attached Light to intensity 7 on start, lowers it at a constant rate each frame, and
 * destroys the GameObject once intensity reaches zero or below.
 */
using System;
using UnityEngine;

public class lightScript : MonoBehaviour
{
    private bool Impact;

    public float Sqr;

    private void Start()
    {
        Impact = true;
        gameObject.GetComponent<Light>().intensity = 7f;
        // Signed square of the starting intensity: 7 gives 49, the base of the fade rate.
        Sqr = gameObject.GetComponent<Light>().intensity * gameObject.GetComponent<Light>().intensity * ((gameObject.GetComponent<Light>().intensity >= 0f) ? 1f : -1f);
    }

    private void Update()
    {
        if (Impact)
        {
            // This removes 49 × 0.36 ≈ 17.6 per second, about 0.4 s to reach zero at any frame rate.
            gameObject.GetComponent<Light>().intensity -= Time.deltaTime * Sqr * 0.36f;
            if (gameObject.GetComponent<Light>().intensity <= 0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
