/*
 * Activates the shared coffin and shows the named character's body in it.
 */
using UnityEngine;

public class Arena : MonoBehaviour {

	public int maxPlayers = 8;
	public Coffin coffin;

	public void PlaceBodyToCoffin(string nameIDE) {
		coffin.gameObject.SetActive(true);
		coffin.PlaceBody(nameIDE);
	}
}
