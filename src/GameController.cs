/*
 * Runs the game rules and handles every UI button: DidPressButton maps each "Screen/Button" pair
 * to a screen change or a game action. Training pits one human against the other seven characters
 * in a fixed order over five rounds, while multiplayer brings back every character at the start of
 * each round. A round goes from StartRound to the Shootout coroutine, which moves from Ready to
 * Steady to Bang and then waits for the shots. Shootouts repeat until IsGameOver(false) holds,
 * after which EndRound shows the results. StopGame stops every coroutine and pending invoke on
 * this object and on players before resetting, so no queued shootout can run later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CaldaRen;

using Random = UnityEngine.Random;

public class GameController : MonoBehaviour, IUIControllerExtensions {

	public static GameController instance;

	public Players players;
	public Arena arena;
	public CameraOperator cameraOperator;
	/// <summary>
	/// Even if nobody can shoot any more, Bang lasts at least this long.
	/// </summary>
	public int minRoundTimeMilliseconds = 900;

	public enum ShootStatus { Ready, Steady, Bang }

	[HideInInspector] public ShootStatus shootStatus;
	[HideInInspector] public DateTime bangTime;
	[HideInInspector] public bool isGameTraining, isGameStarted, isGamePaused;
	[HideInInspector] public bool singlePlayerInfoBoxShown, multiPlayerInfoBoxShown;
	[HideInInspector] public int roundCount, roundPoints;
	[HideInInspector] public Player singlePlayer, roundWinner;
	// The training opponents in round order: one in rounds 1 to 3, two in rounds 4 and 5.
	[HideInInspector] public List<Player> singlePlayers;

	GamePlayUI gamePlayUI;
	SinglePlayerUI singlePlayerUI;
	MultiPlayerUI multiPlayerUI;
	// Taken before CheckPlayers, which drops the dead from ps.
	List<Player> shootoutPlayers = new List<Player>();

	void Awake() {
		instance = this;
	}

	void Start() {
		UIController ui = UIController.Instance;
		ui.extensions = this;
		gamePlayUI = ui.GetComponentInChildren<GamePlayUI>(true);
		singlePlayerUI = ui.GetComponentInChildren<SinglePlayerUI>(true);
		multiPlayerUI = ui.GetComponentInChildren<MultiPlayerUI>(true);
		players.Reset();
	}

	public void DidPressButton(ScreenID screenID, string sender) {
		UIController ui = UIController.Instance;
		if (sender == "EndGame") {
			EndGame();
			return;
		}

		// The key joins screen and sender, for example "SingleplayerUI/Next". Pairs not listed
		// here do nothing.
		switch (screenID + "/" + sender) {
			case "MainMenu/Training":
				ui.ShowScreen(ScreenID.ConnectPopUp, ScreenFlags.None);
				break;
			case "MainMenu/Multiplayer":
				ui.ShowScreen(ScreenID.Lobby, ScreenFlags.None);
				break;
			case "MainMenu/Remote":
			case "Connected/Back":
				ui.ShowScreen(ScreenID.HostList, ScreenFlags.None);
				break;
			case "ConnectPopUp/Back":
			case "PopUp/OK":
			case "Paused/Resume":
				ui.current.Hide(true);
				break;
			case "Lobby/Start":
				isGameTraining = false;
				roundCount = 1;
				AnalyticsHelper.MultiplayerStarted(players.ps);
				StartRound();
				break;
			case "Lobby/Back":
				players.Reset();
				ui.ShowScreen(ScreenID.MainMenu, ScreenFlags.None);
				break;
			case "HostList/Back":
				ui.ShowScreen(ScreenID.MainMenu, ScreenFlags.None);
				break;
			case "GamePlay/Pause":
				ui.ShowScreen(ScreenID.Paused, ScreenFlags.None);
				break;
			case "SingleplayerUI/Restart":
				RestartTraining();
				break;
			case "SingleplayerUI/Play":
			case "SingleplayerUI/Next":
			case "MultiplayerUI/Rematch":
				// Play, Next and Rematch all check whether the whole game is over, and end it
				// instead of starting another round.
				if (IsGameOver(true)) {
					EndGame();
				} else {
					NextRound();
				}
				break;
		}
	}

	public void CreateSinglePlayerGame() {
		isGameTraining = true;
		roundCount = 1;
		// Needs at least one player who has joined. After the seven AI players are added, they
		// become the fixed opponent list and are removed from ps, so ps holds only the human until
		// a round adds opponents.
		singlePlayer = players.ps[0];
		// The other seven characters, drawn once for the whole training.
		for (int i = 0; i < 7; i++) {
			players.AddAI();
		}
		singlePlayers = players.AiPlayers();
		players.ps.RemoveAll(p => p.isAI);
		AnalyticsHelper.TrainingStarted(singlePlayer);
		UIController.Instance.ShowScreen(ScreenID.SingleplayerUI, ScreenFlags.None);
	}

	void RestartTraining() {
		Player p = singlePlayer;
		if (!p.isConnected) {
			EndGame();
			return;
		}
		StopGame();
		// Hidden first, so that its OnEnable sets the screen up for the new game.
		UIController.Instance.current.Hide(false);
		players.AddPlayer(p.inputDeviceType, p.inputTypeId, p.RewiredPlayer);
		CreateSinglePlayerGame();
	}

	/// <summary>
	/// Rounds 1 to 3 take index roundCount - 1, which is 0, 1 or 2. Round 4 takes indices 3 and 4
	/// and round 5 takes 5 and 6, so all seven opponents are used once.
	/// </summary>
	List<Player> RoundOpponents() {
		if (roundCount <= 3) {
			return singlePlayers.GetRange(roundCount - 1, 1);
		}
		return singlePlayers.GetRange(roundCount * 2 - 5, 2);
	}

	void NextRound() {
		if (isGameTraining) {
			// Training restores the human to 3 lives and adds this round's opponents. Multiplayer
			// rebuilds ps from every Player beneath players, inactive ones included, resetting
			// each.
			singlePlayerUI.Deactivate(false);
			singlePlayer.lives = 3;
			players.ps.AddRange(RoundOpponents());
		} else {
			multiPlayerUI.Deactivate();
			players.ps.Clear();
			foreach (Player p in players.GetComponentsInChildren<Player>(true)) {
				p.Reset();
				players.ps.Add(p);
			}
		}
		StartRound();
	}

	void StartRound() {
		roundPoints = 0;
		ClearArena();
		isGameStarted = true;
		// Players find GamePlayUI for their badges only while it is active.
		UIController.Instance.ShowScreen(ScreenID.GamePlay, ScreenFlags.None);
		players.CreatePlayers();
		players.ActivateAllPlayers(0.25f);
		// Waits longer for larger fields: 4 players give 1.5 + 0.25 * 4 = 2.5 s before Ready.
		StartCoroutine(Shootout(1.5f + 0.25f * players.ps.Count));
	}

	IEnumerator Shootout(float delay) {
		yield return new WaitForSeconds(delay);

		// Set before Ready(), or computer players would still see the last Bang and fire.
		shootStatus = ShootStatus.Ready;
		foreach (Player p in players.ps) {
			p.Ready();
		}
		gamePlayUI.ShowLabel("READY");
		yield return new WaitForSeconds(1.5f);

		shootStatus = ShootStatus.Steady;
		gamePlayUI.ShowLabel("HOLD");
		cameraOperator.ZoomIn();
		yield return new WaitForSeconds(Random.Range(1f, 3f));

		shootStatus = ShootStatus.Bang;
		bangTime = DateTime.Now;
		gamePlayUI.ShowLabel("FIRE");

		float time = 0;
		// Runs until nobody can shoot and at least 900 ms have passed. From 3 s on, anyone still
		// able to shoot is marked as a false start.
		while (players.canAnyPlayerShoot() || time * 1000 < minRoundTimeMilliseconds) {
			if (time >= 3) {
				foreach (Player p in players.ps) {
					if (p.canShoot) {
						// Too late loses like a false start.
						p.canShoot = false;
						p.falStart = true;
						p.pUI.ShowTooLateLabel();
					}
				}
			}
			yield return null;
			// Time is added after the frame yield, so it counts the frames actually waited.
			time += Time.deltaTime;
		}
		shootStatus = ShootStatus.Ready;

		// The snapshot lets players who were just removed still aim and be deactivated later.
		shootoutPlayers = new List<Player>(players.ps);
		players.CheckPlayers();
		foreach (Player p in shootoutPlayers) {
			if (!p.falStart) {
				p.StartPointingWeaponsToTarget();
			}
		}

		yield return new WaitForSeconds(1.5f);
		cameraOperator.ZoomOut();

		// ReCreatePlayers calls PlayersRecreationDone, which starts the next shootout, unless the
		// round is over; then it returns without a word.
		while (players.IsInvoking("ReCreatePlayers")) {
			yield return null;
		}
		// Checked only after recreation has stopped, so a round that is not over goes on through
		// PlayersRecreationDone and never reaches EndRound here.
		if (IsGameOver(false)) {
			EndRound();
		}
	}

	public void PlayersRecreationDone(float delay) {
		foreach (Player p in shootoutPlayers) {
			// Players out of lives in the last shootout are deactivated here, and every remaining
			// badge fades back.
			if (p.lives < 1) {
				p.Deactivate();
			}
		}
		foreach (Player p in players.ps) {
			p.pUI.FadeOutReset();
		}
		// Leaves time for the reseating animations.
		StartCoroutine(Shootout(delay + 2.5f));
	}

	void EndRound() {
		isGameStarted = false;
		cameraOperator.Reset();
		// Only active Players are found here. Each is deactivated, with dead ones flagged as such.
		foreach (Player p in players.GetComponentsInChildren<Player>()) {
			p.Deactivate(p.lives < 1);
		}

		UIController ui = UIController.Instance;
		if (isGameTraining) {
			// Training moves to the next round only if the human survived and the current round is
			// below 5, so after a loss Next replays the same round.
			if (players.ps.Contains(singlePlayer) && roundCount < 5) {
				roundCount++;
			}
			ui.ShowScreen(ScreenID.SingleplayerUI, ScreenFlags.None);
		} else if (players.ps.Count > 0) {
			// The first player left in ps wins the round and collects its points.
			roundWinner = players.ps[0];
			roundWinner.points += roundPoints;
			roundCount++;
			ui.ShowScreen(ScreenID.MultiplayerUI, ScreenFlags.None);
		} else {
			// Everybody left.
			EndGame();
		}
	}

	/// <summary>
	/// With isGameEnd true, asks whether the whole game is over; with false, whether the current
	/// round is over. In training the game ends when the human is out or all round-5 opponents are
	/// dead. In multiplayer it ends when fewer than 2 connected players remain, inactive ones
	/// included.
	/// </summary>
	public bool IsGameOver(bool isGameEnd) {
		if (isGameTraining) {
			bool playerOut = !players.ps.Contains(singlePlayer);
			if (isGameEnd) {
				return playerOut || roundCount == 5 && RoundOpponents().TrueForAll(p => p.lives < 1);
			}
			return playerOut || !players.IsAliveAiPlayers();
		}
		if (isGameEnd) {
			return players.GetComponentsInChildren<Player>(true).Count(p => p.isConnected) < 2;
		}
		return players.ps.Count < 2;
	}

	void EndGame() {
		StopGame();
		UIController.Instance.ShowScreen(ScreenID.MainMenu, ScreenFlags.None);
	}

	void StopGame() {
		// The analytics report and the results screen reset both use the mode that is ending,
		// before any state is cleared.
		if (isGameTraining) {
			AnalyticsHelper.TrainingEnded(singlePlayer, roundCount);
			singlePlayerUI.Deactivate(true);
		} else {
			AnalyticsHelper.MultiplayerEnded(new List<Player>(players.GetComponentsInChildren<Player>(true)), roundCount);
			multiPlayerUI.Deactivate();
		}
		StopAllCoroutines();
		players.StopAllCoroutines();
		players.CancelInvoke();
		isGameStarted = false;
		shootStatus = ShootStatus.Ready;
		cameraOperator.Reset();
		ClearArena();
		players.Reset();
	}

	void ClearArena() {
		arena.coffin.Clear();
		arena.coffin.gameObject.SetActive(false);
	}

	public void HideInfoBox() {
		gamePlayUI.HideInfoBox();
	}

	// Seconds after FIRE; a press in the first frames after FIRE beats it.
	public float GetAiShootTime() {
		return Random.Range(0.25f, 0.6f);
	}

	public Texture2D GetAvatarByPlayerNameIDE(string nameIDE) {
		// Searches the prefabs linearly and returns null when no character has that NameIDE.
		foreach (Transform t in players.pfbs) {
			Player p = t.GetComponent<Player>();
			if (p.NameIDE == nameIDE) {
				return p.avatarTex2D;
			}
		}
		return null;
	}
}
