/*
 * Runs the remote-phone path end to end against the game's own host. A client either picks the
 * host from the discovery list or connects straight to it. It becomes an input id and then a
 * seated player. It is removed again when either side leaves or the arena is full. Every test
 * drives the game only through the Game base helpers and then asserts on GlobalController, Ps and
 * the shown UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaldaRen;
using nlib;
using NativeComm;
using NativeComm.callback;
using NativeComm.remote;
using PrineTra;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PhoneTests : Game
{
    /// <summary>
    /// Points at this process's own NativeComm address and port under the app's remote id, so a
    /// client connecting here reaches the running game.
    /// </summary>
    static CustomDiscoveryServiceInfo Host() =>
        new CustomDiscoveryServiceInfo { gameId = GlobalHelper.remoteAppId, name = "tv", address = NativeCommSettings.Address, port = NativeCommSettings.Port };

    [Fact]
    public void PhoneJoinsThroughHostListGetsAvatarAndLeaves()
    {
        Start();
        Do("press Remote");
        Shown(ScreenID.HostList);
        var list = Ui<HostListUI>();
        Func<Text[]> hosts = () => list.layoutUI.GetComponentsInChildren<Text>();
        Until(() => hosts().Length > 0, 5, true);
        // Before any list is injected, discovery has found only the local machine.
        Assert.Equal(new[] { Environment.MachineName }, hosts().Select(t => t.text));
        var other = Host();
        other.gameId = "other.game";
        // The entry whose gameId differs is dropped, so only the matching "tv" host appears.
        list.UpdateDiscoveryInfo(new List<CustomDiscoveryServiceInfo> { other, Host() });
        // One frame lets the list rebuild its Text children before they are read.
        EngineHost.Frame(1 / 60f);
        Assert.Equal(new[] { "tv" }, hosts().Select(t => t.text));
        Do("press tv");
        Shown(ScreenID.Connected);
        Until(() => GlobalController.instance.inputIds.Count == 1, 5, true);
        // A connected phone is only an input id until the portal opens and seats it as a player.
        Assert.Empty(Ps.ps);
        GlobalController.instance.OpenInputPortal(8);
        var phone = Ps.ps.Single();
        Assert.Equal(GlobalController.instance.inputIds[0], phone.inputTypeId);
        // Phone inputs carry the "did_" prefix, while keyboard or controller inputs use "cid_".
        Assert.StartsWith("did_", phone.inputTypeId);
        Assert.Equal(InputHelper.InputDeviceTypes.Device, phone.inputDeviceType);
        var avatar = Ui<ConnectedUI>().avatarUI;
        Until(() => Active(avatar), 5, true);
        Assert.Same(phone.avatarTex2D, avatar.texture);
        Do("press Back");
        Shown(ScreenID.HostList);
        Until(() => Ps.ps.Count == 0 && GlobalController.instance.inputIds.Count == 0, 5, true);
        // Unity's overloaded == reports a destroyed object as null, so this checks that the player
        // object was destroyed.
        Assert.True(phone == null);
    }

    [Fact]
    public void PhoneShootsByTap()
    {
        Start();
        Do("press Multiplayer");
        var client = GlobalHelper.instance.RemoteClientInstance();
        client.connect(Host());
        Until(() => Ps.ps.Count == 1, 5, true);
        Do("key Space", "press Start");
        var phone = Ps.ps.Find(p => p.inputTypeId.StartsWith("did_"));
        Until(() => Gc.shootStatus == GameController.ShootStatus.Bang, 10);
        // Touching down after the Bang signal counts as a valid shot.
        client.sendTouchDownEvent(0);
        Until(() => phone.shootTime.TotalMilliseconds > 0, 5, true);
        Assert.False(phone.falStart);
        // The label shows the whole milliseconds, then a three-digit fraction at size 20 and the
        // unit at size 18.
        Assert.Matches(@"^\d+<size=20>\.\d{3}</size><size=18>ms</size>$", phone.pUI.timeLabel.text);
    }

    [Fact]
    public void HostDroppingPhoneShowsPopUp()
    {
        Start();
        Do("press Remote");
        Until(() => Ui<HostListUI>().layoutUI.GetComponentsInChildren<Text>().Length > 0, 5, true);
        Do("press " + Environment.MachineName);
        Until(() => GlobalController.instance.inputIds.Count == 1, 5, true);
        // A host-side drop sends the phone UI to a pop-up laid over the still active host list.
        GlobalController.instance.RemoteHostInstance().disconnectAllClients();
        Until(() => Cur.screenID == ScreenID.PopUp, 5, true);
        var msg = Ui<PopUpUI>().msg;
        Assert.NotEqual("", msg.text);
        Assert.True(Active(Ui<HostListUI>()));
        Do("press OK");
        Shown(ScreenID.HostList);
        // Confirming the pop-up clears its message.
        Assert.Equal("", msg.text);
    }

    [Fact]
    public void LobbyBackDisconnectsPhones()
    {
        Start();
        Do("press Multiplayer");
        var phone = new Phone();
        new RemoteClient(phone).connect(Host());
        // Once seated, the phone is sent its player's NameIDE as string data.
        Until(() => Ps.ps.Count == 1 && phone.data == Ps.ps[0].NameIDE, 5, true);
        Do("press Back");
        Shown(ScreenID.MainMenu);
        Until(() => phone.ended && GlobalController.instance.inputIds.Count == 0, 5, true);
        Assert.Empty(Ps.ps);
    }

    /// <summary>
    /// Test listener that records what the host sends; the fields are volatile so the polling
    /// checks see values written by the callbacks.
    /// </summary>
    class Phone : IRemoteClientListener
    {
        public volatile bool ended;
        public volatile string data;
        public void onHostsDiscovered(List<CustomDiscoveryServiceInfo> hosts) { }
        public void onStringData(string d) { data = d; }
        public void onDisconnected() { ended = true; }
    }

    [Fact]
    public void FullArenaRefusesPhone()
    {
        Start();
        Do("press Multiplayer", "key Space");
        // With one seat and the keyboard player in it, the phone has no room.
        Gc.arena.maxPlayers = 1;
        GlobalController.instance.OpenInputPortal(1);
        var phone = new Phone();
        new RemoteClient(phone).connect(Host());
        Until(() => phone.ended, 5, true);
        // A refused phone is disconnected without ever receiving its player data.
        Assert.Null(phone.data);
        Until(() => GlobalController.instance.inputIds.Count == 0, 5, true);
        Assert.Equal("cid_0", Ps.ps.Single().inputTypeId);
    }
}
