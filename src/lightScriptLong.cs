/*
 * Sets the attached Light to intensity 5, lowers it at a constant rate each frame, and destroys
 * its GameObject once it reaches zero or below.
 */
using System;
using UnityEngine;

public class lightScriptLong : MonoBehaviour
{
    private bool Impact;

    public float Sqr;

    private void Start()
    {
        Impact = true;
        gameObject.GetComponent<Light>().intensity = 5f;
        // Signed square of the starting intensity: 5 gives 25. Impact is set true and never
        // cleared, so the fade runs every frame.
        Sqr = gameObject.GetComponent<Light>().intensity * gameObject.GetComponent<Light>().intensity * ((gameObject.GetComponent<Light>().intensity >= 0f) ? 1f : -1f);
    }

    private void Update()
    {
        if (Impact)
        {
            // This removes 25 × 0.18 = 4.5 per second, about 1.1 s to reach zero at any frame rate.
            gameObject.GetComponent<Light>().intensity -= Time.deltaTime * Sqr * 0.18f;
            if (gameObject.GetComponent<Light>().intensity <= 0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
