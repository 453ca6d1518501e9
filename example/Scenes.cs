/*
 * Builds the game's scenes in code. Register gives Scene0 and Scene1 to EngineHost as builder
 * callbacks, and Scene1 creates input, camera, lights, the arena, the eight characters, the
 * controllers and then the UI with its ten screens, filling each component's fields. The small
 * helpers share three static fields: the flag ui decides whether new objects get a RectTransform,
 * and the sprite S and clip Clip are placeholders assigned wherever art or sound is needed. Scene1
 * therefore sets all three before building anything. Every screen is built inactive and waits for
 * the UI controller to show it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaldaRen;
using PrineTra;
using Rewired;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The build's scene list: scene 0 starts the remote library, scene 1 is the main scene laid out
// in code as the editor would have it. Missing art is a blank placeholder.
public static class Scenes
{
    /// <summary>
    /// The character IDs, which also name the children PerChar creates and the bodies Coffin looks
    /// up by name. Index i pairs with Colors[i]; there are eight of each, one human plus the seven
    /// training opponents.
    /// </summary>
    public static readonly string[] Names = { "Dusty", "Slim", "Rosa", "Hank", "Mae", "Jesse", "Lou", "Kit" };
    static readonly Color[] Colors = {
        new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 0.9f), new Color(0.2f, 0.8f, 0.3f), new Color(0.9f, 0.8f, 0.2f),
        new Color(0.6f, 0.3f, 0.8f), new Color(0.9f, 0.5f, 0.1f), new Color(0.2f, 0.8f, 0.8f), new Color(0.9f, 0.4f, 0.7f) };
    static Sprite S;
    static AudioClip Clip;
    static bool ui; // objects made now are UI objects (RectTransform)

    public static void Register() => EngineHost.RegisterScenes(Scene0, Scene1);

    static void Scene0() => Go("InitCore").AddComponent<InitCore>();

    /// <summary>
    /// With worldPositionStays false, the new object keeps local coordinates under its parent.
    /// Objects asked to be off are made, parented and only then deactivated.
    /// </summary>
    static GameObject Go(string n, Transform p = null, bool on = true)
    {
        var g = ui ? new GameObject(n, typeof(RectTransform)) : new GameObject(n);
        if (p != null) g.transform.SetParent(p, false);
        if (!on) g.SetActive(false);
        return g;
    }

    static T Add<T>(string n, Transform p, bool on = true) where T : Component => Go(n, p, on).AddComponent<T>();

    static Text Txt(string n, Transform p, string s = "", bool on = true)
    {
        var t = Add<Text>(n, p, on);
        t.text = s;
        return t;
    }

    // One inactive child per character, named by its NameIDE (winners and coffins).
    static Transform PerChar(string n, Transform p, bool animation, bool on = true)
    {
        var t = Go(n, p, on).transform;
        foreach (var c in Names)
        {
            var g = Go(c, t, false);
            g.AddComponent<Animator>();
            if (animation) g.AddComponent<Animation>();
        }
        return t;
    }

    static UIScreen Screen(Transform p, ScreenID id, bool popup = false)
    {
        // Named after the enum value and inactive until the UI controller shows it.
        var s = Add<UIScreen>(id.ToString(), p, false);
        s.screenID = id;
        s.isPopup = popup;
        return s;
    }

    // A Button named after its sender; by default it passes the press to its screen.
    static Button Btn(UIScreen s, string n, Action a = null)
    {
        var b = Add<Button>(n, s.transform);
        // With no action given, the press goes to its screen with the button's name as sender.
        // GameController then matches "Screen/Name", so Training on MainMenu arrives as
        // "MainMenu/Training".
        b.onClick.AddListener(() => { if (a != null) a(); else s.HandleButtonPress(n); });
        return b;
    }

    static Selectable CrossHair(Transform p)
    {
        // A Selectable whose Image is its target, using the placeholder sprite for both pressed
        // and highlighted states.
        var c = Add<Selectable>("CrossHair", p);
        c.targetGraphic = c.gameObject.AddComponent<Image>();
        c.spriteState = new SpriteState { pressedSprite = S, highlightedSprite = S };
        return c;
    }

    static Image Cue(string s, Transform p)
    {
        // The image starts inactive, and its Text child shows the cue's own name. Poll therefore
        // prints READY, HOLD or FIRE only while that image is shown.
        var i = Add<Image>(s, p, false);
        Txt("Text", i.transform, s);
        return i;
    }

    static Transform Gun(string n, Transform p)
    {
        // Builds an inactive holder named n, holding "Weapon" with an animator, an audio source, a
        // Smoke point with particles and an inactive Bullet. It returns the holder, not the
        // Weapon.
        var w = Add<Weapon>("Weapon", Go(n, p, false).transform);
        w.animator = w.gameObject.AddComponent<Animator>();
        w.audioSource = w.gameObject.AddComponent<AudioSource>();
        w.shootSFX = Clip;
        w.ps = Go("Smoke", w.transform).transform;
        Add<ParticleSystem>("Particles", w.ps);
        w.bullet = Go("Bullet", w.transform, false).transform;
        return w.transform.parent;
    }

    // Arm -> Forearm -> Hand: the arm is what the player turns towards a target.
    static Transform Hand(string n, Transform m) => Go("Hand" + n, Go("Forearm" + n, Go("Arm" + n, m).transform).transform).transform;

    /// <summary>
    /// Builds one inactive character under holder: the model sits 5 units back, the UI holder 2.5
    /// above it, with two arms, two guns, particles and the placeholder sounds. The full avatar is
    /// named "avatar " plus the name so that Poll prints it; the half avatar has no name and is
    /// skipped.
    /// </summary>
    static Transform Character(int i, Transform holder)
    {
        var n = Names[i];
        var p = Add<Player>(n, holder, false);
        var t = p.transform;
        p.gameObject.AddComponent<AudioSource>();
        p.NameIDE = n;
        p.color = Colors[i];
        p.opponents = new List<Player>();
        p.model = Add<Animator>("Model", t).transform;
        p.model.localPosition = new Vector3(0, 0, -5);
        p.uiHolder = Go("UIHolder", p.model).transform;
        p.uiHolder.localPosition = new Vector3(0, 2.5f, 0);
        p.leftHandHolder = Hand("L", p.model);
        p.rightHandHolder = Hand("R", p.model);
        p.primaryWeapon = Gun("Gun1", t);
        p.secondaryWeapon = Gun("Gun2", t);
        p.appearPS = Add<ParticleSystem>("AppearPS", t);
        p.shieldPS = Add<ParticleSystem>("ShieldPS", t);
        p.others = new[] { Go("Hat", p.model).transform };
        p.appearSFX = p.shieldSFX = Clip;
        p.dieSFX = new[] { Clip, Clip, Clip };
        p.avatarTex2D = new Texture2D(1, 1) { name = "avatar " + n };
        p.avatarTex2D_half = new Texture2D(1, 1);
        return t;
    }

    static void Scene1()
    {
        // Fresh placeholders are made each time this scene is built, before any helper uses them.
        S = new Sprite();
        Clip = new AudioClip();
        // World objects made from here get a plain Transform.
        ui = false;

        var im = Go("Rewired Input Manager").AddComponent<InputManager>();
        // Space, Return, A and L all count as fire keys.
        im.fireKeys = new[] { KeyCode.Space, KeyCode.Return, KeyCode.A, KeyCode.L };
        im.gameObject.AddComponent<RewiredCustomController_AndroidRemote>();

        var es = Go("EventSystem");
        es.AddComponent<EventSystem>();
        // Kept here because the UI controller needs it later to find the event system.
        var input = es.AddComponent<RewiredStandaloneInputModule>();

        var cam = Go("Main Camera").AddComponent<Camera>();
        cam.fieldOfView = 60;
        var op = cam.gameObject.AddComponent<CameraOperator>();
        op.zoomActive = true;
        op.zoomIn = 40;

        Go("Flash").AddComponent<Light>().gameObject.AddComponent<lightScript>();
        Go("FlashLong").AddComponent<Light>().gameObject.AddComponent<lightScriptLong>();

        var arena = Go("Arena").AddComponent<Arena>();
        // One coffin, inactive at first, holds an inactive body for each character. The training
        // results screen gets this same object further down.
        arena.coffin = PerChar("Coffin", arena.transform, false, false).gameObject.AddComponent<Coffin>();
        Go("Windmill", arena.transform).AddComponent<BetterRotationScript>();

        var holder = Go("Characters").transform;
        // All eight characters are built in Names order. pfbs and pfbsCopy are separate lists
        // holding the same transforms.
        var pfbs = Enumerable.Range(0, Names.Length).Select(i => Character(i, holder)).ToList();
        var players = Go("Players").AddComponent<Players>();
        players.arena = arena;
        players.pfbs = pfbs;
        players.pfbsCopy = new List<Transform>(pfbs);
        players.ps = new List<Player>();
        players.ais = new List<Player>();

        var pool = Go("ObjectPooler").AddComponent<ObjectPooler>();
        // A single inactive Spark is the pool's template: 3 copies are made up front and more are
        // made when needed.
        pool.objsData = new[] { new ObjectPooler.ObjData { obj = Go("Spark", pool.transform, false), amount = 3, willGrow = true } };

        var c = Go("Controllers");
        c.AddComponent<GlobalController>().useRemoteAsController = true;
        c.AddComponent<GlobalHelper>();
        // The game controller gets the players, arena and camera operator here.
        var gc = c.AddComponent<GameController>();
        gc.players = players;
        gc.arena = arena;
        gc.cameraOperator = op;
        var au = c.AddComponent<AudioController>();
        au.music = c.AddComponent<AudioSource>();
        au.crowd = c.AddComponent<AudioSource>();
        au.positiveCrowd = au.negativeCrowd = Clip;

        // Everything from here on is UI, so each object gets a RectTransform.
        ui = true;
        var uc = Go("UI").AddComponent<UIController>();
        uc.standaloneInputModule = input;
        var U = uc.transform;

        // The three main-menu buttons use the default routing to the game controller.
        var s = Screen(U, ScreenID.MainMenu);
        s.gameObject.AddComponent<MainUI>();
        Add<Image>("Logo", s.transform).gameObject.AddComponent<PosByAspect>();
        Btn(s, "Training"); Btn(s, "Multiplayer"); Btn(s, "Remote");

        // Popups keep the screen below them visible.
        s = Screen(U, ScreenID.ConnectPopUp, true);
        s.gameObject.AddComponent<ConnectPopUpUI>();
        Txt("Message", s.transform, "Press Fire to join");
        Btn(s, "Back");

        var ls = Screen(U, ScreenID.Lobby);
        var lt = ls.transform;
        var lobby = ls.gameObject.AddComponent<LobbyUI>();
        lobby.maxPlayers = 8;
        lobby.slotsPanel = Go("Slots", lt).transform;
        // The lobby's slot template starts inactive, with a label, an avatar and a color image.
        var slot = Add<SlotUI>("Slot", lt, false);
        slot.label = Txt("Label", slot.transform);
        slot.avatar = Add<RawImage>("Avatar", slot.transform);
        slot.colorImage = Add<Image>("Color", slot.transform);
        lobby.slotUI = slot.transform;
        lobby.waitingPlayersLabel = Txt("Waiting", lt, "Waiting for players: press Fire").transform;
        lobby.cannotStartLabel = Txt("CannotStart", lt, "At least 2 players are needed", false).transform;
        // Start calls the lobby directly rather than the default routing. Back first disconnects
        // every player and then sends "Lobby/Back", which resets the players and returns to the
        // main menu.
        var start = Btn(ls, "Start", () => lobby.StartMultiplayerGame("Start"));
        lobby.startButtonText = Add<Selectable>("Label", start.transform);
        Btn(ls, "Back", () => { lobby.DisconnectAllPlayers(); ls.HandleButtonPress("Back"); });

        s = Screen(U, ScreenID.GamePlay);
        var st = s.transform;
        var gp = s.gameObject.AddComponent<GamePlayUI>();
        gp.crossHair = CrossHair(st);
        gp.pauseButtonUI = Btn(s, "Pause").transform;
        gp.readyImg = Cue("READY", st);
        gp.holdImg = Cue("HOLD", st);
        gp.fireImg = Cue("FIRE", st);
        gp.infoBox = Add<CanvasGroup>("InfoBox", st);
        Txt("Text", gp.infoBox.transform, "Press Fire as soon as FIRE shows");
        gp.playerUIsHolder = Go("PlayerUIs", st).transform;
        // The badge template starts inactive. Connected is shown with three hearts, a color and a
        // device icon; Disconnected starts hidden.
        var pu = Add<PlayerUI>("PlayerUI", st, false);
        pu.connectedUI = Go("Connected", pu.transform).transform;
        pu.disconnectedUI = Go("Disconnected", pu.transform, false).transform;
        pu.hearts = Enumerable.Range(0, 3).Select(i => Add<Image>("Heart", pu.connectedUI)).ToArray();
        pu.heartIcons = new[] { S, S };
        pu.deviceIcons = new[] { S, S, S };
        pu.playerColor = Add<Image>("Color", pu.connectedUI);
        pu.inputDeviceIcon = Add<Image>("Device", pu.connectedUI);
        pu.timeLabel = Txt("Time", pu.transform);
        gp.playerUI = pu.transform;

        s = Screen(U, ScreenID.SingleplayerUI);
        st = s.transform;
        var sp = s.gameObject.AddComponent<SinglePlayerUI>();
        sp.roundLabel = Txt("Round", st);
        sp.winLabel = Txt("Win", st, "TRAINING WON", false).transform;
        sp.roundUIs = Go("Rounds", st).transform;
        for (int r = 5; r > 0; r--) // the script reverses the rows: the last one is round 1
        {
            // Made in the order Round5 down to Round1. Each row has an image, a hidden names label
            // and two hidden avatars.
            var row = Add<PlayerRoundUI>("Round" + r, sp.roundUIs);
            row.uiImage = row.gameObject.AddComponent<Image>();
            row.normalSprite = row.nighlightedSprite = S;
            row.label = Txt("Names", row.transform, "", false);
            row.avatars = new[] { Add<RawImage>("Avatar1", row.transform, false), Add<RawImage>("Avatar2", row.transform, false) };
        }
        sp.winners = PerChar("Winners", st, false);
        sp.coffin = arena.coffin;
        sp.playBtn = Btn(s, "Play");
        sp.nextBtn = Btn(s, "Next");
        sp.restartBtn = Btn(s, "Restart");
        // EndGame needs no screen of its own; the game controller checks for it before looking at
        // the screen.
        Btn(s, "EndGame");

        s = Screen(U, ScreenID.MultiplayerUI);
        st = s.transform;
        var mp = s.gameObject.AddComponent<MultiPlayerUI>();
        mp.rankingUI = Go("Ranking", st).transform;
        var rk = Add<PlayerRankUI>("Rank", st, false);
        rk.avatar = Add<RawImage>("Avatar", rk.transform);
        rk.name = Txt("Name", rk.transform);
        rk.points = Txt("Points", rk.transform, "0");
        rk.add = Txt("Add", Go("Gain", rk.transform, false).transform);
        mp.playerRankUI = rk.transform;
        // Unlike the training winners, these per-character children also get a legacy Animation.
        mp.winners = PerChar("Winners", st, true);
        var rematch = Btn(s, "Rematch");
        Txt("Text", rematch.transform);
        mp.rematchButton = rematch.transform;
        Btn(s, "EndGame");

        s = Screen(U, ScreenID.Paused, true);
        s.gameObject.AddComponent<PauseUI>();
        Btn(s, "Resume"); Btn(s, "EndGame");

        s = Screen(U, ScreenID.HostList);
        var hl = s.gameObject.AddComponent<HostListUI>();
        hl.layoutUI = Go("Hosts", s.transform).transform;
        // The host template starts inactive and has its own Button with no listener added here.
        var hb = Add<HostButtonUI>("Host", s.transform, false);
        hb.button = hb.gameObject.AddComponent<Button>();
        hb.nameLabel = Txt("Name", hb.transform);
        hl.hostButtonUI = hb.transform;
        Btn(s, "Back");

        s = Screen(U, ScreenID.Connected);
        var cu = s.gameObject.AddComponent<ConnectedUI>();
        cu.crossHair = CrossHair(s.transform);
        cu.avatarUI = Add<RawImage>("Avatar", s.transform, false);
        cu.avatarPreloader = Go("Preloader", s.transform).transform;
        Btn(s, "Back");

        s = Screen(U, ScreenID.PopUp, true);
        s.gameObject.AddComponent<PopUpUI>().msg = Txt("Message", s.transform);
        Btn(s, "OK");
        // Reset so that objects built later are plain again.
        ui = false;
    }
}
