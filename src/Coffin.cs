using UnityEngine;

// Holds one inactive body per character, named by its NameIDE.
public class Coffin : MonoBehaviour {

	public void PlaceBody(string nameIDE) {
		transform.Find(nameIDE).gameObject.SetActive(true);
	}

	public void Clear() {
		foreach (Transform body in transform) {
			body.gameObject.SetActive(false);
		}
	}
}
