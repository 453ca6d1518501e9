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
            // This removes 25 × 0.18 = 4.5 per second, about 1.1 s to reach zero at any frame rate.
            base.gameObject.GetComponent<Light>().intensity -= Time.deltaTime * this.Sqr * 0.18f;
            if (base.gameObject.GetComponent<Light>().intensity <= 0f)
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
    }
}
