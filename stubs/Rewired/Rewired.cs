// Stand-in for Rewired (a commercial Unity input asset): players with a keyboard "Fire" key, player 0 also with a custom controller, configured by the scene's InputManager.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired {
    // Rewired's configuration in the scene: one player per fire key; player 0 owns keyboard, mouse, touch and the custom controller.
    public class InputManager : MonoBehaviour {
        public KeyCode[] fireKeys;
        public string remoteTag = "AndroidRemote";
        public int remoteButtonCount = 8;
        public int remoteFireButton = 4;

        void Awake() {
            ReInput.Setup(this);
        }

        void OnDestroy() {
            ReInput.Reset();
        }
    }

    public static class ReInput {
        public static readonly PlayerHelper players = new PlayerHelper();
        public static event Action InputSourceUpdateEvent;

        public class PlayerHelper {
            public readonly List<Player> Players = new List<Player>();
            readonly Player system = new Player(9999999, 0);

            public Player GetPlayer(int id) { return Players[id]; }
            public Player GetSystemPlayer() { return system; }
        }

        internal static void Setup(InputManager m) {
            Reset();
            for (int i = 0; i < m.fireKeys.Length; i++) {
                Player p = new Player(i, m.fireKeys[i]);
                if (i == 0) {
                    p.controllers.excludeFromControllerAutoAssignment = true;
                    p.controllers.CustomControllers.Add(new CustomController(m.remoteTag, m.remoteButtonCount, m.remoteFireButton));
                }
                players.Players.Add(p);
            }
            EngineHost.EarlyUpdate += Update;
            EngineHost.Cleared += Reset;
        }

        internal static void Reset() {
            players.Players.Clear();
            InputSourceUpdateEvent = null;
            EngineHost.EarlyUpdate -= Update;
            EngineHost.Cleared -= Reset;
        }

        // Controllers are fed first, then the actions read them.
        static void Update() {
            if (InputSourceUpdateEvent != null) InputSourceUpdateEvent();
            foreach (Player p in players.Players) p.Update();
        }
    }

    public class Player {
        public readonly int id;
        public bool isPlaying = true;
        public readonly ControllerHelper controllers = new ControllerHelper();
        readonly KeyCode fireKey;
        bool held, down, up;

        internal Player(int id, KeyCode fireKey) {
            this.id = id;
            this.fireKey = fireKey;
        }

        /// <summary>
        /// Only the action named "Fire" answers in this stub, from the fire key or the custom
        /// controllers' fire button; Rewired answers for any action defined in its Input Manager.
        /// </summary>
        public bool GetButtonDown(string action) { return action == "Fire" && down; }
        public bool GetButtonUp(string action) { return action == "Fire" && up; }

        internal void Update() {
            bool h = Input.GetKey(fireKey);
            foreach (CustomController c in controllers.CustomControllers) h |= c.buttons[c.fireButton];
            down = h && !held;
            up = !h && held;
            held = h;
        }

        public class ControllerHelper {
            /// <summary>
            /// Nothing in this stub reads this flag, while in Rewired it keeps the player out of
            /// automatic joystick assignment.
            /// </summary>
            public bool excludeFromControllerAutoAssignment;
            public readonly Mouse Mouse = new Mouse();
            public readonly List<CustomController> CustomControllers = new List<CustomController>();
        }
    }

    public class Mouse {
        public bool GetButtonDown(int button) { return Input.GetMouseButtonDown(button); }
        public bool GetButtonUp(int button) { return Input.GetMouseButtonUp(button); }
    }

    public class CustomController {
        public readonly string tag;
        public readonly int buttonCount;
        public readonly int axisCount = 0;
        internal readonly bool[] buttons;
        internal readonly int fireButton;

        internal CustomController(string tag, int buttonCount, int fireButton) {
            this.tag = tag;
            this.buttonCount = buttonCount;
            this.fireButton = fireButton;
            buttons = new bool[buttonCount];
        }

        public void SetButtonValue(int index, bool value) { buttons[index] = value; }
    }
}

namespace Rewired.Integration.UnityUI {
    public class RewiredStandaloneInputModule : MonoBehaviour {
        public int[] RewiredPlayerIds = { 0 };
    }
}

namespace Rewired.Platforms {
    // Only imported by the game's scripts.
    internal static class Platforms { }
}
