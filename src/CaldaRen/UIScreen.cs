/*
 * Defines screen IDs, the interface that takes button presses, and the screen component itself. A
 * screen can hide itself, give front place back to the screen it covered and, if asked, show that
 * screen again. Every button press goes, with the screen's ID, to whatever extensions the
 * controller holds.
 */
using UnityEngine;

namespace CaldaRen
{
	public enum ScreenID { MainMenu, ConnectPopUp, Lobby, GamePlay, SingleplayerUI, MultiplayerUI, Paused, HostList, Connected, PopUp }

	public enum ScreenFlags { None }

	public interface IUIControllerExtensions
	{
		void DidPressButton(ScreenID screenID, string sender);
	}

	public class UIScreen : MonoBehaviour
	{
		public ScreenID screenID;
		public bool isPopup;

		// The screen a popup was opened over; it stays visible under the popup.
		internal UIScreen covered;

		public bool active
		{
			get { return UIController.Instance.current == this; }
		}

		public void Hide(bool showCovered)
		{
			UIController ui = UIController.Instance;
			gameObject.SetActive(false);
			if (ui.current == this)
				ui.current = covered;
			if (showCovered)
				ui.ShowScreen(covered.screenID, ScreenFlags.None);
		}

		public void HandleButtonPress(string sender)
		{
			UIController.Instance.extensions.DidPressButton(screenID, sender);
		}
	}
}
