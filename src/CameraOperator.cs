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
        // Clamp01 makes the lerp hit the target exactly once t reaches duration, so this equality
        // test ends the loop.
        while (cam.fieldOfView != targetFieldOfView) {
            cam.fieldOfView = Mathf.Lerp(startFieldOfView, targetFieldOfView, Mathf.Clamp01(t / duration));
            yield return new WaitForFixedUpdate();
            t += Time.deltaTime;
        }
    }
}
