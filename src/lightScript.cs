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
            // This removes 49 × 0.36 ≈ 17.6 per second, about 0.4 s to reach zero at any frame rate.
            base.gameObject.GetComponent<Light>().intensity -= Time.deltaTime * this.Sqr * 0.36f;
            if (base.gameObject.GetComponent<Light>().intensity <= 0f)
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
    }
}
