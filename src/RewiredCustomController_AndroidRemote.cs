using UnityEngine;
using Rewired;
using Rewired.Integration.UnityUI;
using Rewired.Platforms;

/// <summary>
/// This class contains everything an implementation of Rewired.CustomController
/// needs. However, instead of implementing Rewired.CustomController, we will just
/// manipulate it directly as it is already linked separately with Rewired.
/// </summary>
public class RewiredCustomController_AndroidRemote : MonoBehaviour {

	// This is a field you can add to control which player gets this controller
	public int playerId = 0; // the Rewired player id of the first player

	private const string controllerTag = "AndroidRemote"; // the hardware-specific identifier string for this controller

	// Constants which represent the element count for the controller
	// These tell us what the unique ids will be for each button and axis

	private const int buttonCount = 8; // 8 buttons
    private const int axisCount = 0; // no axes

    // The CustomController instance. It is automatically set up after loading.
    // This is used to manipulate the controller.

    private CustomController controller; // this field will just be automatically set

	[System.NonSerialized]
	private bool initialized = false; // your code shouldn't have to access this field

	void Awake() {
		Initialize();
	}

	private void Initialize() {
		// The remote controller is set up only on TV platforms; elsewhere initialized stays false
		// and no update handler is added.
		if (!GlobalController.IsPlatformTV ())
			return;
		// Rewired Player
		Rewired.Player player;
		// A negative playerId selects the Rewired system player.
		if(playerId < 0) player = ReInput.players.GetSystemPlayer();
		else player = ReInput.players.GetPlayer(playerId);

		// Rewired controller

		foreach (CustomController c in player.controllers.CustomControllers) {
			if (c.tag == controllerTag) {
				controller = c;
				break;
			}
		}

		if(controller == null) {
			Debug.LogError("A matching controller was not found for tag \"" + controllerTag + "\"");
			return;
		}

		// Check if element counts match what we expect. If the user hand-edited the file for example, these may not match.
		// It isn't officially supported to change the number of elements, so this means an invalid hand-edit.
		if(controller.buttonCount != buttonCount || controller.axisCount != axisCount) {
			Debug.LogError("Controller has wrong number of elements!");
			return;
		}

		// Set up some things
		ReInput.InputSourceUpdateEvent += OnInputSourceUpdate;

		initialized = true;
	}

	void OnDestroy() {
		ReInput.InputSourceUpdateEvent -= OnInputSourceUpdate;
	}

	// Any code that modifies the controller should be in this method
	private void OnInputSourceUpdate() {
		GetSourceButtonValues();
	}

	private void GetSourceButtonValues() {

		// The button indexes 0 to 7 must match the element order of the custom controller with
		// this tag.
		controller.SetButtonValue(0, Input.GetKey(KeyCode.UpArrow));
		controller.SetButtonValue(1, Input.GetKey(KeyCode.DownArrow));

		controller.SetButtonValue(2, Input.GetKey(KeyCode.LeftArrow));
		controller.SetButtonValue(3, Input.GetKey(KeyCode.RightArrow));

		controller.SetButtonValue(4, Input.GetKey(KeyCode.JoystickButton0));

		controller.SetButtonValue(5, Input.GetKey(KeyCode.Escape));

		controller.SetButtonValue(6, Input.GetKey(KeyCode.Menu));
		controller.SetButtonValue(7, Input.GetKey(KeyCode.KeypadEnter));
	}

	
}
