using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rewired;
using InputHelper;
using nlib;
using NativeComm.callback;
using NativeComm.remote;
using PrineTra;

public class GlobalController : MonoBehaviour, IRemoteHostListener {

	public static GlobalController instance;

	public bool musicOn = true;
	public bool useRemoteAsController;
	public int targetFrameRate = 60;
	public List<string> inputIds = new List<string>();

	RemoteHost remoteHost;
	int portalMaxPlayers; // 0 while the input portal is closed

	void Awake() {
		instance = this;
	}

	void Start() {
		Application.targetFrameRate = targetFrameRate;
		// A phone is a remote itself, not a host for other phones.
		if (!IsPlatformMobile()) {
			RemoteHostInstance();
		}
	}

	public static bool IsPlatformTV() {
		return Application.platform == RuntimePlatform.tvOS;
	}

	public static bool IsPlatformMobile() {
		return Application.isMobilePlatform;
	}

	public RemoteHost RemoteHostInstance() {
		if (remoteHost == null) {
			CustomDiscoveryServiceInfo info = new CustomDiscoveryServiceInfo();
			info.gameId = GlobalHelper.remoteAppId;
			info.name = Environment.MachineName;
			remoteHost = new RemoteHost(info, this);
		}
		return remoteHost;
	}

	public void OpenInputPortal(int max) {
		portalMaxPlayers = max;
		// Phones connected before the portal opened join at once.
		foreach (string id in inputIds) {
			JoinDevice(id);
		}
	}

	public void CloseInputPortal() {
		portalMaxPlayers = 0;
	}

	void Update() {
		Players players = GameController.instance.players;

		foreach (Rewired.Player rp in ReInput.players.Players) {
			if (players.ps.Count < portalMaxPlayers && rp.GetButtonDown("Fire")) {
				// On the TV, Fire of the player that owns the remote's custom controller comes from the remote.
				bool remote = IsPlatformTV() && rp.controllers.CustomControllers.Any(c => c.tag == "AndroidRemote");
				players.AddPlayer(remote ? InputDeviceTypes.Remote : InputDeviceTypes.Controller, "cid_" + rp.id, rp);
			}
		}

		if (players.ps.Count < portalMaxPlayers && IsPlatformMobile() && Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) {
			players.AddPlayer(InputDeviceTypes.Touch, InputTypeIds.Touch);
		}
	}

	void JoinDevice(string id) {
		Players players = GameController.instance.players;
		// A phone past a full arena still goes to AddPlayer, which disconnects it.
		if (players.ps.Count < portalMaxPlayers || portalMaxPlayers > 0 && players.ps.Count >= players.arena.maxPlayers) {
			players.AddPlayer(InputDeviceTypes.Device, id);
		}
	}

	public void onClientConnected(byte clientId) {
		string id = "did_" + clientId;
		inputIds.Add(id);
		JoinDevice(id);
	}

	public void onClientDisconnected(byte clientId) {
		inputIds.Remove("did_" + clientId);
		GameController.instance.players.RemovePlayerByInputTypeId("did_" + clientId);
	}

	public void onTouchDown(byte clientId, int touchId, DateTime eventTime) {
		GameController.instance.players.SetPlayerTouchByInputTypeId("did_" + clientId, eventTime);
	}

	public void onTouchUp(byte clientId, int touchId, DateTime eventTime) {
	}
}
