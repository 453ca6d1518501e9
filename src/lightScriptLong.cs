using System;
using UnityEngine;

public class lightScriptLong : MonoBehaviour
{
    private bool Impact;

    public float Sqr;

    private void Start()
    {
        this.Impact = true;
        base.gameObject.GetComponent<Light>().intensity = 5f;
        // Intensity squared with its sign kept: 5 gives 25.
        this.Sqr = base.gameObject.GetComponent<Light>().intensity * base.gameObject.GetComponent<Light>().intensity * ((base.gameObject.GetComponent<Light>().intensity >= 0f) ? 1f : -1f);
    }

    private void Update()
    {
        if (this.Impact)
        {
            // At 60 fps this removes 60 × 25 × 0.00005 = 0.075 per frame, about 67 frames to reach
            // zero.
            base.gameObject.GetComponent<Light>().intensity -= 1f / Time.deltaTime * this.Sqr * 5E-05f;
            if (base.gameObject.GetComponent<Light>().intensity <= 0f)
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
    }
}
