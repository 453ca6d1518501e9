using System;
using UnityEngine;

public class lightScript : MonoBehaviour
{
    private bool Impact;

    public float Sqr;

    private void Start()
    {
        this.Impact = true;
        base.gameObject.GetComponent<Light>().intensity = 7f;
        // Intensity squared with its sign kept: 7 gives 49.
        this.Sqr = base.gameObject.GetComponent<Light>().intensity * base.gameObject.GetComponent<Light>().intensity * ((base.gameObject.GetComponent<Light>().intensity >= 0f) ? 1f : -1f);
    }

    private void Update()
    {
        if (this.Impact)
        {
            // At 60 fps this removes 60 × 49 × 0.0001 ≈ 0.29 per frame, about 24 frames to reach
            // zero.
            base.gameObject.GetComponent<Light>().intensity -= 1f / Time.deltaTime * this.Sqr * 0.0001f;
            if (base.gameObject.GetComponent<Light>().intensity <= 0f)
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
    }
}
