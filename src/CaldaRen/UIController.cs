/*
 * Keeps exactly one non-popup screen in front. Awake gathers every UIScreen beneath it, inactive
 * ones included. ShowScreen finds a screen by ID and either hides all others or, for a popup,
 * records the screen it covers, then makes it current and active. Each switch reports the screen
 * name to analytics and gives selection to the screen's first interactable control.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired.Integration.UnityUI;

namespace CaldaRen
{
	public class UIController : MonoBehaviour
	{
		public static UIController Instance;

		public RewiredStandaloneInputModule standaloneInputModule;
		public IUIControllerExtensions extensions;

		public UIScreen current { get; internal set; }

		UIScreen[] screens;

		void Awake()
		{
			Instance = this;
			screens = GetComponentsInChildren<UIScreen>(true);
		}

		void Start()
		{
			ShowScreen(ScreenID.MainMenu, ScreenFlags.None);
		}

		public void ShowScreen(ScreenID screenID, ScreenFlags flags)
		{
			UIScreen screen = Array.Find(screens, s => s.screenID == screenID);
			if (screen.isPopup)
			{
				// Showing the popup that is already current keeps the screen recorded earlier,
				// rather than recording the popup over itself.
				if (screen != current)
					screen.covered = current;
			}
			else
			{
				foreach (UIScreen s in screens)
				{
					if (s != screen)
						s.gameObject.SetActive(false);
				}
			}
			current = screen;
			// Already shown (e.g. back from a popup): SetActive(true) changes nothing and OnEnable does not run again.
			screen.gameObject.SetActive(true);
			AnalyticsHelper.OpenScreen(screenID.ToString());
			SetFirstSelectedButton();
		}

		public EventSystem GetCurrentEventSystem()
		{
			return standaloneInputModule.GetComponent<EventSystem>();
		}

		public void SetFirstSelectedButton()
		{
			GameObject first = null;
			// Only active controls are searched. If none is interactable, the selection is cleared
			// to null.
			foreach (Selectable s in current.GetComponentsInChildren<Selectable>())
			{
				if (s.interactable)
				{
					first = s.gameObject;
					break;
				}
			}
			GetCurrentEventSystem().SetSelectedGameObject(first);
		}
	}
}
