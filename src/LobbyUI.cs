/*
 * Builds a row of lobby slots and updates it every frame from the joined players, filling one slot
 * per player in list order and emptying the rest. Start is only allowed with at least two players.
 * Enabling the screen opens the input portal sized to maxPlayers, and disabling it closes the
 * portal; both also reset the labels to the waiting state. Pressing start with fewer than two
 * players shows the cannot-start label for two seconds instead of passing the press on to the
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof (CaldaRen.UIScreen))]
public class LobbyUI : MonoBehaviour {

	public int maxPlayers;
	public Transform slotsPanel;
	public Transform slotUI;
	public List<SlotUI> slots;
	public Transform waitingPlayersLabel;
	public Transform cannotStartLabel;
	public Selectable startButtonText;
	public int minPlayers = 2;

	void OnEnable() {

		SwitchLabels (true);

		GlobalController.instance.OpenInputPortal(maxPlayers);
	}
	
	// Use this for initialization
	void Start() {

		PlaceSlots ();
	}
	
	// Update is called once per frame
	void Update () {

		UpdateUI ();
	}

	void UpdateUI () {

        int length = GameController.instance.players.ps.Count;

		for (int i=0; i<slots.Count; i++) {

			if (i < length)
				slots[i].FullSlot (GameController.instance.players.ps[i]);
			else
				slots[i].EmptySlot ();
		}

		// This only reselects the first button on the frame the start button becomes interactable,
		// such as when the count goes from 1 to 2. Doing it every frame would keep resetting the
		// focus.
		if (!startButtonText.interactable && length > 1) {
			CaldaRen.UIController.Instance.SetFirstSelectedButton ();
		}
            
		startButtonText.interactable = length > 1;

	}

	void PlaceSlots () {

		slots = new List<SlotUI> ();

		for (int i=0; i<maxPlayers; i++) {

			Transform slot = Instantiate (slotUI);
			slot.SetParent (slotsPanel, false);

			SlotUI slotManager = slot.GetComponent<SlotUI>();
			slots.Add (slotManager);
			// slotNum is taken after the slot is added, so slots are numbered from 1.
			slots[i].slotNum = slots.Count;
			
			// Set active
			slot.gameObject.SetActive (true);
		}
	}

	public void StartMultiplayerGame (string sender) {

        if (GameController.instance.players.ps.Count > 1) {
			GetComponent<CaldaRen.UIScreen> ().HandleButtonPress (sender);
		}
		else {
			// Stopping the coroutine first restarts the two-second timer when start is pressed
			// again.
			StopCoroutine ("ShowCannotStartLabel");
			StartCoroutine ("ShowCannotStartLabel");
		}
	}

	public void DisconnectAllPlayers () {

		GlobalController.instance.RemoteHostInstance ().disconnectAllClients ();
	}

	IEnumerator ShowCannotStartLabel () {

		SwitchLabels (false);

		yield return new WaitForSeconds (2.0f);

		SwitchLabels (true);
	}

	void SwitchLabels (bool waitingLabelVisible) {

		waitingPlayersLabel.gameObject.SetActive (waitingLabelVisible);
		cannotStartLabel.gameObject.SetActive (!waitingLabelVisible);
	}

	void OnDisable() {

		SwitchLabels (true);

		GlobalController.instance.CloseInputPortal();
	}
}
