/*
 * Runs the end-of-round screen. Enabling it plays crowd audio, shows the round winner's animated
 * figure and rebuilds the ranking list. The list is sorted by points, and each player's rank row
 * is created on demand and reused after that. The rematch button, labelled with the round count,
 * is shown only while more than one player remains. Deactivate hides the winner figure and the
 * visible rank rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MultiPlayerUI : MonoBehaviour {

	public Transform playerRankUI;
	public Transform rankingUI;
    public Transform winners;
    public Transform rematchButton;
    private Transform winner;

    void OnEnable() {

        AudioController.Instance.PlayPositiveCrowd ();
        ShowWinner ();
        UpdateRankingUI ();
    }

    void ShowWinner () {

        string name = GameController.instance.roundWinner.NameIDE;
        // The winner figure is the child of winners named after the round winner. If there is no
        // such child, nothing is shown and HideWinner does nothing later.
        winner = winners.Find (name);

        if (winner == null)
            return;
        
        // Passing true finds inactive children, which is needed because the animator's object may
        // still be hidden and is activated here.
        Animator a = winner.GetComponentInChildren<Animator> (true);

        if (a == null)
            return;

        a.gameObject.SetActive (true);
        a.SetBool ("isWin", true);
        a.Play ("Idle");

        Animation b = winner.GetComponentInChildren<Animation> (true);

        if (b == null)
            return;

        b.gameObject.SetActive (true);
    }
    
    void HideWinner () {

        if (winner == null)
            return;
        
        // This search skips inactive children, so an animator that is already hidden is left
        // alone.
        Animator a = winner.GetComponentInChildren<Animator> ();

        if (a != null) {

            a.SetBool ("isWin", false);
            Player.ResetAnimator (a);
            a.gameObject.SetActive (false);
        }

        Animation b = winner.GetComponentInChildren<Animation> ();

        if (b != null) {

            b.gameObject.SetActive (false);
        }
    }

    public void HideUnactivePlayerUIs () {

        GameController g = GameController.instance;
        g.players.RemovePlayersToRemove (true);
        List<Player> players = new List<Player>(g.players.GetComponentsInChildren<Player> (true));

        bool active = players.Count > 1;

        // The button is toggled and the selection reset only when visibility actually changes.
        if (active != rematchButton.gameObject.activeInHierarchy) {
            rematchButton.gameObject.SetActive (active);
            CaldaRen.UIController.Instance.SetFirstSelectedButton ();
        }
            
        PlayerRankUI[] playerUIs = rankingUI.GetComponentsInChildren<PlayerRankUI> ();

        foreach (PlayerRankUI player in playerUIs) {
            player.gameObject.SetActive (players.Contains (player.player));
        }
    }

	void UpdateRankingUI () {

        GameController g = GameController.instance;
        g.players.RemovePlayersToRemove (true);
		List<Player> players = new List<Player>(g.players.GetComponentsInChildren<Player> (true));
		List<Player> orderedList = new List<Player> ();
        rematchButton.GetComponentInChildren<Text>().text = "ROUND " + g.roundCount;
        rematchButton.gameObject.SetActive (players.Count > 1); // Only can be clicked if more than 1 players

		// This is a selection sort: each pass removes the player with the most points. On a tie,
		// the player whose rank row shows the larger unseen gain wins. For example, if A and B
		// both have 5 points and A's row still shows 3 while B's shows 5, A comes first.
		while (players.Count > 0) {

			Player highest = null;

			foreach (Player player in players) {

				if (highest == null)
					highest = player;
				else if (player.points > highest.points)
					highest = player;
				else if (player.points == highest.points && GetPlayerRankUI (player).GetNewPoints () > GetPlayerRankUI (highest).GetNewPoints ())
					highest = player;
			}

			orderedList.Add (highest);
			players.Remove (highest);
		}

		foreach (Player player in orderedList) {

			PlayerRankUI ui = GetPlayerRankUI (player);
			// Moving each row to the end in descending order leaves the sibling order equal to the
			// ranking.
			ui.transform.SetAsLastSibling ();
			ui.gameObject.SetActive (true);
			ui.UpdateUI ();
		}
	}

	PlayerRankUI GetPlayerRankUI (Player p) {

		// Inactive rows are included so that a hidden row is reused instead of being duplicated.
		PlayerRankUI[] uis = rankingUI.GetComponentsInChildren<PlayerRankUI> (true);

		foreach (PlayerRankUI ui in uis) {

			if (p == ui.player) {
				return ui;
			}
		}

		// If not found, add

		Transform newTransform = Instantiate (playerRankUI);
		newTransform.SetParent (rankingUI, false);

		PlayerRankUI newPlayerRankUI = newTransform.GetComponent<PlayerRankUI> ();
		newPlayerRankUI.player = p;
		newPlayerRankUI.InitUI ();
		return newPlayerRankUI;
	}

	void HideAllPlayerUIs () {

		PlayerRankUI[] playerUIs = rankingUI.GetComponentsInChildren<PlayerRankUI> ();

		foreach (PlayerRankUI player in playerUIs) {
			player.gameObject.SetActive (false);
		}
	}

	public void Deactivate () {

        HideWinner ();
		HideAllPlayerUIs ();
	}
}
