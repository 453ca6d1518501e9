/*
 * Opens the input portal for maxPlayers while enabled and checks every frame; once GameController
 * players plus network input ids reach that count, it closes the portal, hides this screen and
 * starts a single-player game.
 */
using UnityEngine;
using CaldaRen;

public class ConnectPopUpUI : MonoBehaviour {

	int maxPlayers = 1;
	
	void OnEnable()
	{
		GlobalController.instance.OpenInputPortal (maxPlayers);
	}

	void Update ()
	{
		CheckPlayersCount ();
	}

	void CheckPlayersCount()
	{
		var networkCount = GlobalController.instance.inputIds.Count;
		var totalCount = GameController.instance.players.ps.Count;
		if (totalCount + networkCount >= maxPlayers)
		{
			GlobalController.instance.CloseInputPortal ();
			transform.GetComponent<UIScreen>().Hide (false);
			GameController.instance.CreateSinglePlayerGame ();
		}
	}

	void OnDisable ()
	{
		GlobalController.instance.CloseInputPortal();
	}
}
