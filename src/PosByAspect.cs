/*
 * Scales its starting X by the camera aspect divided by 1.777 on each enable.
 */
using UnityEngine;

public class PosByAspect : MonoBehaviour {

	Vector3 defPos;
	void Awake()
	{
		defPos = transform.localPosition;
	}

	void OnEnable ()
	{
		transform.localPosition = new Vector3 (defPos.x * (Camera.main.aspect / 1.777f), defPos.y, defPos.z);
	}
}
