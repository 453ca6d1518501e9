/*
 * Checks the game rules directly on the player manager Ps and the GameController Gc: seating,
 * opponents, lives, points and removal. Smaller units are checked too: the time label, the object
 * pool, the camera zoom, the light fades and Remap. Most tests seat players through Seat or
 * through menu input. They then set fields such as shootTime or falStart by hand before calling
 * the rule under test.
 */
using System;
using System.Linq;
using CaldaRen;
using UnityEngine;
using Xunit;

public class RuleTests : Game
{
    /// <summary>
    /// Resets the roster and seats n computer players; the returned array fixes the seat order that
    /// the later index checks use.
    /// </summary>
    static Player[] Seat(int n)
    {
        Ps.Reset();
        for (int i = 0; i < n; i++) Ps.AddAI();
        Ps.CreatePlayers();
        return Ps.ps.ToArray();
    }

    [Fact]
    public void SeatsAndOpponents()
    {
        Start();
        // Entry n lists, for each seat, the indexes of its opponents. With 3 players seat 0 faces
        // 1 and 2. With 4 each faces the seat opposite, 0 and 2. With 5 seat 0 faces 2 and 3.
        // Entries 0 and 1 are unused.
        var pairs = new[] { "", "", "1|0", "12|20|01", "2|3|0|1", "23|34|40|01|12" };
        for (int n = 2; n <= 5; n++)
        {
            var ps = Seat(n);
            Assert.Equal(pairs[n], string.Join("|", ps.Select(p => string.Concat(p.opponents.Select(o => Array.IndexOf(ps, o))))));
            for (int i = 0; i < n; i++)
                Assert.Equal(i * (360 / n), ps[i].transform.localRotation.eulerAngles.y % 360, 2);
        }
        // Replacing the computer players frees their templates and objects, however often.
        var old = Ps.ps[0];
        for (int i = 0; i < 10; i++) Ps.AddAI(true);
        Assert.True(old == null);
        Assert.Single(Ps.ps);
        Assert.Equal(7, Ps.pfbsCopy.Count);
    }

    [Fact]
    public void DamageAndPoints()
    {
        Start();
        var ps = Seat(2);
        ps[0].shootTime = TimeSpan.FromMilliseconds(200);
        ps[1].shootTime = TimeSpan.FromMilliseconds(300);
        Ps.CheckPlayers();
        // With 200 ms against 300 ms, only the slower player loses a life, going from 3 to 2.
        Assert.Equal(new[] { 3, 2 }, ps.Select(p => p.lives));
        ps[0].falStart = true;
        Ps.CheckPlayers();
        // A false start costs the false starter a life, even though it was the faster shot.
        Assert.Equal(new[] { 2, 2 }, ps.Select(p => p.lives));
        ps[1].falStart = true;
        Ps.CheckPlayers();
        // When both players start falsely, nobody loses a life.
        Assert.Equal(new[] { 2, 2 }, ps.Select(p => p.lives));

        ps = Seat(3);
        for (int i = 0; i < 3; i++) ps[i].shootTime = TimeSpan.FromMilliseconds(100 * (i + 1));
        ps[1].lives = ps[2].lives = 1;
        ps[0].points = 5;
        Gc.roundPoints = 0;
        // Shots at 100, 200 and 300 ms put both slower players, already at one life, down to zero.
        Ps.CheckPlayers();
        Assert.Equal(2, Gc.roundPoints);
        Assert.Equal(new[] { 3, 0, 0 }, ps.Select(p => p.lives));
        Assert.Equal(new[] { 5, 1, 1 }, ps.Select(p => p.points));
        // The two players at zero lives gain 1 point each and are removed, while the leader keeps
        // its 5 points and stays seated.
        Assert.Equal(new[] { ps[0] }, Ps.ps);
    }

    [Fact]
    public void RemovalBeforeAndDuringAGame()
    {
        Start();
        Do("press Multiplayer", "key Space", "key Return", "key A");
        var gone = Player("cid_2");
        var name = gone.name;
        Ps.RemovePlayerByInputTypeId("cid_2");
        // Before a game starts, removal destroys the player at once and returns its template to
        // pfbsCopy, matched through Unity's "(Clone)" name suffix.
        Assert.True(gone == null);
        Assert.Equal(2, Ps.ps.Count);
        Assert.Equal(6, Ps.pfbsCopy.Count);
        Assert.Contains(Ps.pfbsCopy, t => t.name + "(Clone)" == name);

        Do("press Start");
        var left = Player("cid_1");
        Ps.RemovePlayerByInputTypeId("cid_1");
        // During a game the leaving player is only marked as disconnected and stays in the roster
        // until the round ends.
        Assert.False(left.isConnected);
        Assert.Contains(left, Ps.ps);
        PlayUntil(ScreenID.MultiplayerUI);
        Assert.Same(Player("cid_0"), Gc.roundWinner);
        Assert.True(left == null);
        // With the player gone, the end screen offers no rematch.
        Assert.False(Active(Ui<MultiPlayerUI>().rematchButton));
    }

    [Fact]
    public void TimeLabel()
    {
        Start();
        Do("press Training", "key Space", "press Play");
        var p = Gc.singlePlayer;
        var label = p.pUI.timeLabel;
        p.shootTime = TimeSpan.FromMilliseconds(215.4);
        p.pUI.ShowTimeLabel();
        // 215.4 ms is split into "215" and the three-digit fraction ".400".
        Assert.Equal("215<size=20>.400</size><size=18>ms</size>", label.text);
        p.pUI.FadeOutReset();
        Run(1.5);
        // Halfway through the fade, the label's alpha is near half.
        Assert.InRange(label.color.a, 0.4f, 0.6f);
        Assert.StartsWith("215", label.text);
        Run(1.6);
        Assert.Equal("", label.text);
        p.pUI.ShowFaultLabel();
        p.pUI.FadeOutReset();
        // Resetting after a fault label clears the text at once, without a fade.
        Assert.Equal("", label.text);
    }

    [Fact]
    public void ObjectPooler()
    {
        Start();
        var pool = global::ObjectPooler.Instance;
        var sparks = pool.pooledObjs["Spark"];
        Assert.Equal(3, sparks.Count);
        var at = new Vector3(1, 2, 3);
        for (int i = 0; i < 3; i++) pool.ActivateObjectByNameAtPosition("Spark", at);
        // Activations reuse inactive sparks before the pool grows.
        Assert.Equal(3, sparks.Count);
        Assert.All(sparks, s => Assert.True(s.activeSelf && s.transform.position.Equals(at)));
        sparks[1].SetActive(false);
        pool.ActivateObjectByNameAtPosition("Spark", at);
        Assert.Equal(3, sparks.Count);
        pool.ActivateObjectByNameAtPosition("Spark", at);
        // With all three sparks active, the next request adds a fourth object.
        Assert.Equal(4, sparks.Count);
        Assert.True(sparks[3].activeSelf);
        pool.ActivateObjectByNameAtPosition("Nothing", at);
        // An unknown name creates no pool entry.
        Assert.Equal(new[] { "Spark" }, pool.pooledObjs.Keys);
        Assert.Equal(4, sparks.Count(s => s.activeSelf));
    }

    [Fact]
    public void CameraZoom()
    {
        Start();
        var op = Gc.cameraOperator;
        var cam = Camera.main;
        op.ZoomIn();
        Run(0.5);
        // Halfway through, the field of view lies between 60 and the zoom target.
        Assert.InRange(cam.fieldOfView, 41f, 59f);
        Run(0.6);
        Assert.Equal(op.zoomIn, cam.fieldOfView);
        op.ZoomOut();
        Run(1.1);
        Assert.Equal(60f, cam.fieldOfView);
        op.ZoomIn();
        Run(0.5);
        op.Reset();
        // Reset snaps back to 60 at once and stops the running zoom, so later frames leave it at
        // 60.
        Assert.Equal(60f, cam.fieldOfView);
        Run(0.5);
        Assert.Equal(60f, cam.fieldOfView);
    }

    [Fact]
    public void LightsFadeAway()
    {
        Start();
        GameObject flash = Root("Flash"), flashLong = Root("FlashLong");
        Assert.InRange(flash.GetComponent<Light>().intensity, 0.1f, 6.9f);
        // At 30 fps the fades take as long as at 60.
        Until(() => flash == null, 0.5, frame: 1 / 30f);
        // The long flash outlives the short one.
        Assert.True(flashLong != null);
        Until(() => flashLong == null, 1, frame: 1 / 30f);
    }

    [Fact]
    public void Remap()
    {
        Assert.Equal(50f, ClassExtensions.Remap(5f, 0, 10, 0, 100));
        // 15 is the midpoint of 10..20, so it maps to the midpoint 0 of -1..1.
        Assert.Equal(0f, ClassExtensions.Remap(15f, 10, 20, -1, 1));
    }
}
