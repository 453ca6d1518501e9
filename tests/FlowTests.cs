/*
 * Drives the game end to end through the Game base class: tests boot the scenes, press buttons and
 * keys through text commands, step simulated frames, and then check the current screen, the UI
 * widgets, the players and the analytics lines written to the captured console.
 */
using System;
using System.Linq;
using CaldaRen;
using UnityEngine;
using Xunit;

public class FlowTests : Game
{
    [Fact]
    public void StartsToMainMenuThroughInitCore()
    {
        Boot();
        // Straight after Boot and before any frame, no UIController exists yet but the InitCore
        // root does; the menu appears only once frames are stepped.
        Assert.True(UIController.Instance == null);
        Assert.NotNull(Root("InitCore"));
        Until(() => UIController.Instance != null && Cur != null, 1);
        Shown(ScreenID.MainMenu);
        Assert.True(Root("InitCore") == null);
        Assert.Contains("Init Core...\nLoadSceneAsync...\n", Out.ToString());
        Assert.Contains("Analytics: Open.Screen Name=MainMenu", Out.ToString());
    }

    [Fact]
    public void TrainingWonRoundByRound()
    {
        Start();
        Do("press Training");
        Shown(ScreenID.ConnectPopUp);
        Do("key Space");
        Shown(ScreenID.SingleplayerUI);
        var ui = Ui<SinglePlayerUI>();
        Assert.Equal("ROUND 1", ui.roundLabel.text);
        // The round widgets are read in reverse child order, and one label can hold several names
        // split by line breaks; the flattened list must equal the computer opponents' names in
        // order.
        var names = ui.roundUIs.GetComponentsInChildren<PlayerRoundUI>().Reverse().SelectMany(r => r.label.text.Split('\n'));
        Assert.Equal(Gc.singlePlayers.Select(p => p.NameIDE), names);
        Assert.Equal(8, names.Append(Gc.singlePlayer.NameIDE).Distinct().Count());
        Assert.True(Active(ui.playBtn) && !Active(ui.nextBtn) && !Active(ui.restartBtn));
        Do("press Play");
        // Trace: the first pass plays round 1 and then expects "ROUND 2"; the pass for 5 plays
        // round 4. The last PlayUntil after the loop plays round 5, which shows the win label and
        // empties the round label.
        for (int round = 2; round <= 5; round++)
        {
            PlayUntil(ScreenID.SingleplayerUI, "key Space");
            Assert.Equal("ROUND " + round, ui.roundLabel.text);
            Assert.True(Active(ui.nextBtn) && !Active(ui.winLabel));
            Do("press Next");
        }
        PlayUntil(ScreenID.SingleplayerUI, "key Space");
        Assert.True(Active(ui.winLabel));
        Assert.Equal("", ui.roundLabel.text);
    }

    [Fact]
    public void TrainingLostByFaultAndTooLate()
    {
        Start();
        Do("press Training", "key Space", "press Play");
        Player me = Gc.singlePlayer, ai = Gc.singlePlayers[0];
        Until(() => Gc.shootStatus == GameController.ShootStatus.Steady, 10);
        // Fire is pressed while the status is still Steady, before FIRE, so the shot counts as a
        // fault.
        Do("key Space");
        Assert.Equal("FAULT", me.pUI.timeLabel.text);
        Until(() => me.lives < 3 || ai.falStart && Gc.shootStatus == GameController.ShootStatus.Ready, 10);
        // If the opponent also started early, no life is expected to be lost; otherwise one of the
        // three is gone.
        Assert.Equal(ai.falStart ? 3 : 2, me.lives);
        Until(() => me.pUI.timeLabel.text == "TOO LATE", 20);
        // No command is given at fire from here on, so each shot ends as TOO LATE until all lives
        // are gone.
        PlayUntil(ScreenID.SingleplayerUI);
        Assert.Equal(0, me.lives);
        var ui = Ui<SinglePlayerUI>();
        Assert.True(Active(ui.coffin.transform.Find(me.NameIDE)));
        Assert.True(Active(ui.restartBtn) && !Active(ui.playBtn) && !Active(ui.nextBtn));
        Do("press Restart");
        Shown(ScreenID.SingleplayerUI);
        // After Restart the player keeps the same controller id and the game returns to round 1.
        Assert.Equal("cid_0", Gc.singlePlayer.inputTypeId);
        Assert.Equal("ROUND 1", ui.roundLabel.text);
        Assert.True(Active(ui.playBtn) && !Active(ui.coffin));
    }

    [Fact]
    public void TrainingAnalytics()
    {
        Start();
        Do("press Training", "key Space");
        Assert.Contains("Analytics: Training.Started CharacterName=" + Gc.singlePlayer.NameIDE + ", ControllerType=Controller\n", Out.ToString());
        Do("press EndGame");
        Shown(ScreenID.MainMenu);
        Assert.Contains("Analytics: Training.Ended RoundNumber=1, LivesNumber=3\n", Out.ToString());
        // Ending training from the menu leaves the player list empty.
        Assert.Empty(Ps.ps);
    }

    [Fact]
    public void MultiplayerRoundRankingAndRematch()
    {
        Start();
        Do("press Multiplayer", "key Space", "key Return");
        Run(0.1);
        var lobby = Ui<LobbyUI>();
        Assert.Equal(8, lobby.slots.Count);
        for (int i = 0; i < 8; i++)
        {
            // Filled slots show a player's name and avatar, and an empty slot shows its one-based
            // number, so index 2 shows "3".
            Assert.Equal(i < 2 ? Ps.ps[i].NameIDE : (i + 1).ToString(), lobby.slots[i].label.text);
            Assert.Equal(i < 2, Active(lobby.slots[i].avatar));
        }
        Player first = Player("cid_0"), second = Player("cid_1");
        Do("press Start");
        Shown(ScreenID.GamePlay);
        Assert.Contains("Analytics: Multiplayer.Started PlayersCount=2, UseRemote=True, DeviceControllersCount=0, JoystickControllersCount=2\n", Out.ToString());
        // Only Return is pressed at fire, so the player on cid_1 wins, and the points become 0 and
        // 1.
        PlayUntil(ScreenID.MultiplayerUI, "key Return");
        Assert.Same(second, Gc.roundWinner);
        Assert.Equal(new[] { 0, 1 }, new[] { first.points, second.points });
        Run(0.3);
        var ui = Ui<MultiPlayerUI>();
        var ranks = ui.rankingUI.GetComponentsInChildren<PlayerRankUI>();
        // The ranking lists the round winner first, and only the winner's row shows the "+1".
        Assert.Equal(new[] { second, first }, ranks.Select(r => r.player));
        Assert.Equal(new[] { "1", "0" }, ranks.Select(r => r.points.text));
        Assert.True(Active(ranks[0].add) && ranks[0].add.text == "+1" && !Active(ranks[1].add));
        Assert.True(Active(ui.winners.Find(second.NameIDE)));
        Assert.Equal("ROUND 2", ui.rematchButton.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Do("press Rematch");
        Shown(ScreenID.GamePlay);
        // A rematch refills both players' lives to 3 and keeps the same two players.
        Assert.Equal(new[] { 3, 3 }, Ps.ps.Select(p => p.lives));
        Assert.Equal(2, Ps.ps.Count);
        Until(() => Gc.shootStatus == GameController.ShootStatus.Bang, 10);
        // At FIRE the camera's field of view drops below 60, and ending the game from the pause
        // screen puts it back to 60.
        Assert.True(Camera.main.fieldOfView < 60);
        Do("press Pause", "press EndGame");
        Shown(ScreenID.MainMenu);
        Assert.Equal(60f, Camera.main.fieldOfView);
        Assert.Contains("Analytics: Multiplayer.Ended PlayersCount=2, RoundNumber=2\n", Out.ToString());
    }

    [Fact]
    public void LobbyCannotStartWithOnePlayer()
    {
        Start();
        Do("press Multiplayer", "key Space", "press Start");
        var lobby = Ui<LobbyUI>();
        Shown(ScreenID.Lobby);
        Assert.True(Active(lobby.cannotStartLabel) && !Active(lobby.waitingPlayersLabel));
        // The cannot-start label is still shown at 1.9 s and has given way to the waiting label by
        // 2.1 s.
        Run(1.9);
        Assert.True(Active(lobby.cannotStartLabel));
        Run(0.2);
        Assert.True(!Active(lobby.cannotStartLabel) && Active(lobby.waitingPlayersLabel));
    }

    [Fact]
    public void PauseOnFocusLossAndResume()
    {
        Start();
        Do("press Training", "key Space", "press Play", "focus");
        Shown(ScreenID.Paused);
        Assert.True(Active(Ui<GamePlayUI>()));
        Assert.True(!GlobalController.instance.musicOn && Time.timeScale == 0 && Gc.isGamePaused);
        var t = Time.time;
        // Getting focus back does not resume the game: time stays frozen over 30 frames, and only
        // one Paused screen event is logged.
        Do("focus");
        for (int i = 0; i < 30; i++) EngineHost.Frame(1 / 60f);
        Assert.Equal(t, Time.time);
        Assert.Single(Out.ToString().Split('\n'), l => l.EndsWith("Name=Paused"));
        Assert.True(AudioController.Instance.music.mute);
        Do("press Resume");
        Shown(ScreenID.GamePlay);
        Assert.True(GlobalController.instance.musicOn && Time.timeScale == 1 && Gc.isGamePaused);
        // After Resume the game stays paused for a short while: it is still paused at 0.4 s and
        // running by 0.55 s, with the music unmuted.
        Run(0.4);
        Assert.True(Gc.isGamePaused);
        Run(0.15);
        Assert.False(Gc.isGamePaused);
        Assert.False(AudioController.Instance.music.mute);
    }

    [Fact]
    public void TvRemoteOkIsFire()
    {
        Start();
        // On Linux, joystick button 0 is not fire, so the popup stays and no player joins; on tvOS
        // the same key starts training with the Remote device.
        Do("press Training", "key JoystickButton0");
        Shown(ScreenID.ConnectPopUp);
        Assert.Empty(Ps.ps);
        Do("press Back");
        Shown(ScreenID.MainMenu);
        Start(RuntimePlatform.tvOS);
        Do("press Training", "key JoystickButton0");
        Shown(ScreenID.SingleplayerUI);
        Assert.Equal(InputHelper.InputDeviceTypes.Remote, Gc.singlePlayer.inputDeviceType);
        Assert.Equal("cid_0", Gc.singlePlayer.inputTypeId);
    }
}
