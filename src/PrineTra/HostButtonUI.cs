/*
 * A host-list button: SetAppInfo stores a host and shows its name, and a click connects the shared
 * remote client to that host and switches to the Connected screen.
 */
using UnityEngine;
using UnityEngine.UI;
using CaldaRen;
using nlib;

namespace PrineTra
{
	public class HostButtonUI : MonoBehaviour
	{
		public Text nameLabel;
		public Button button;

		CustomDiscoveryServiceInfo info;

		void Awake()
		{
			button.onClick.AddListener(Connect);
		}

		public void SetAppInfo(CustomDiscoveryServiceInfo info)
		{
			this.info = info;
			nameLabel.text = info.name;
		}

		void Connect()
		{
			GlobalHelper.instance.RemoteClientInstance().connect(info);
			UIController.Instance.ShowScreen(ScreenID.Connected, ScreenFlags.None);
		}
	}
}
