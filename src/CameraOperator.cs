using UnityEngine;
using System.Collections;

public class CameraOperator : MonoBehaviour {
    public bool zoomActive = false;
    public float zoomIn;
    float zoomOut;
    void Start() {
        // The starting field of view is both the zoom-out target and what Reset restores.
        zoomOut = Camera.main.fieldOfView;
    }
    public void Reset() {
        StopZoom();
        Camera.main.fieldOfView = zoomOut;
    }
    public void ZoomIn(float duration = 1.0f) {
        StopZoom();
        StartCoroutine(CameraZoom(zoomIn, duration));
    }
    public void ZoomOut(float duration = 1.0f) {
        StopZoom();
        StartCoroutine(CameraZoom(zoomOut, duration));
    }
    public void StopZoom() {
        // Stops every coroutine on this component, so at most one zoom runs at a time.
        StopAllCoroutines();
    }
    IEnumerator CameraZoom(float targetFieldOfView, float duration) {
        // With zoomActive off, zoom calls do nothing, but Reset still snaps back.
        if (zoomActive == false) {
            yield break;
        }
        Camera cam = Camera.main;
        float startFieldOfView = cam.fieldOfView;
        float t = 0;
        // The lerp may end a rounding step off the target, so the loop runs on time and the
        // target is set exactly after it.
        while (t < duration) {
            cam.fieldOfView = Mathf.Lerp(startFieldOfView, targetFieldOfView, Mathf.Clamp01(t / duration));
            yield return new WaitForFixedUpdate();
            t += Time.deltaTime;
        }
        cam.fieldOfView = targetFieldOfView;
    }
}
