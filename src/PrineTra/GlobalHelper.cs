/*
 * Runs host discovery and hands the remote client's callbacks to the UI. While the HostList screen
 * is current, Update starts a discovery at most once a second of game time, and onHostsDiscovered
 * redraws HostListUI only when the text built from the hosts has changed. Leaving that screen
 * resets both the text and the timer, so coming back discovers at once and redraws in full. A
 * disconnect seen on the Connected screen returns to the host list and shows a pop-up.
 */
using System.Collections.Generic;
using UnityEngine;
using CaldaRen;
using nlib;
using NativeComm.callback;
using NativeComm.remote;

namespace PrineTra
{
	public class GlobalHelper : MonoBehaviour, IRemoteClientListener
	{
		public static GlobalHelper instance;
		public static string remoteAppId = "duel.remote";

		RemoteClient remoteClient;
		float nextDiscoveryTime;
		string shownHosts;

		void Awake()
		{
			instance = this;
		}

		public RemoteClient RemoteClientInstance()
		{
			if (remoteClient == null)
				remoteClient = new RemoteClient(this);
			return remoteClient;
		}

		void Update()
		{
			if (UIController.Instance.current.screenID != ScreenID.HostList)
			{
				// HostListUI drops its buttons when hidden, so the next list is shown again in full.
				shownHosts = null;
				nextDiscoveryTime = 0;
			}
			else if (Time.time >= nextDiscoveryTime)
			{
				nextDiscoveryTime = Time.time + 1f;
				RemoteClientInstance().discover();
			}
		}

		public void onHostsDiscovered(List<CustomDiscoveryServiceInfo> hosts)
		{
			UIController ui = UIController.Instance;
			// An empty host list gives the empty string, which differs from the null left after
			// leaving the screen, so an empty result is still drawn once.
			string found = string.Empty;
			foreach (CustomDiscoveryServiceInfo info in hosts)
				found += info.gameId + "|" + info.name + "|" + info.address + "|" + info.port + "\n";

			// Rebuilding the buttons every second would reset the selection.
			if (ui.current.screenID != ScreenID.HostList || found == shownHosts)
				return;

			shownHosts = found;
			ui.GetComponentInChildren<HostListUI>(true).UpdateDiscoveryInfo(hosts);
		}

		public void onStringData(string data)
		{
			UIController.Instance.GetComponentInChildren<ConnectedUI>(true).SetAvatarData(data);
		}

		public void onDisconnected()
		{
			UIController ui = UIController.Instance;
			if (ui.current.screenID != ScreenID.Connected)
				return;

			ui.ShowScreen(ScreenID.HostList, ScreenFlags.None);
			ui.ShowScreen(ScreenID.PopUp, ScreenFlags.None);
			ui.GetComponentInChildren<PopUpUI>(true).SetMessage("The connection to the host was lost.");
		}
	}
}
