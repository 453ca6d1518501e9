/*
 * Shows the single-player round result: on enable it checks whether anyone is alive, then either
 * plays the winner's animation or lays a body in the coffin, leaves exactly one of Play, Next or
 * Restart visible and fills the round indicators. Each frame it ends the game through the current
 * screen's "EndGame" button once no input ids and no players remain.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using CaldaRen;

public class SinglePlayerUI : MonoBehaviour
{
    public Text roundLabel;
    public Transform winLabel;
    public Transform roundUIs;
    public Transform winners;
    public Coffin coffin;

    public Button playBtn;
    public Button nextBtn;
    public Button restartBtn;

    Transform winner;
    bool winRound;

    void OnEnable() {
        Reset();
    }

    public void Reset() {
        // Play is shown first; UpdateUI may hide it on game over, and ShowLoser or ShowWinner may
        // swap in another button, so this order matters.
        ShowButton(playBtn);

        // Must be set before UpdateUI, which reads it to show the win label.
        winRound = GameController.instance.players.IsAlivePlayers(false);
        UpdateUI();

        string nameIDE = GameController.instance.singlePlayer.NameIDE;
        if (winRound) {
            ShowWinner(nameIDE);
            if (GameController.instance.roundCount > 1) {
                AudioController.Instance.PlayPositiveCrowd();
            }
        } else {
            ShowLoser(nameIDE);
            AudioController.Instance.PlayNegativeCrowd();
        }
    }

    /// <summary>
    /// Leaves exactly one of the three buttons active.
    /// </summary>
    void ShowButton(Button btn) {
        playBtn.gameObject.SetActive(false);
        nextBtn.gameObject.SetActive(false);
        restartBtn.gameObject.SetActive(false);
        btn.gameObject.SetActive(true);
    }

    void ShowLoser(string nameIDE) {
        coffin.gameObject.SetActive(true);
        coffin.PlaceBody(nameIDE);
        ShowButton(restartBtn);
    }

    void ShowWinner(string nameIDE) {
        // The found child is kept in winner, which HideWinner later uses; nameIDE must match a
        // child's name under winners.
        winner = winners.Find(nameIDE);
        Animator WinnerAnim = winner.GetComponentInChildren<Animator>(true);

        if (WinnerAnim == null) {
            return;
        }

        WinnerAnim.gameObject.SetActive(true);

        // On the first round the win pose and the Next button are skipped, so Play stays.
        if (GameController.instance.roundCount > 1) {
            WinnerAnim.SetBool("isWin", true);
            ShowButton(nextBtn);
        }

        WinnerAnim.Play("Idle");
    }

    void HideWinner() {
        Animator WinnerAnim = winner.GetComponentInChildren<Animator>(true);
        // The bool is cleared only on an initialized animator before resetting it and hiding the
        // object.
        if (WinnerAnim != null && WinnerAnim.isInitialized) {
            WinnerAnim.SetBool("isWin", false);
            Player.ResetAnimator(WinnerAnim);
            WinnerAnim.gameObject.SetActive(false);
        }

        Animation anim = winner.GetComponentInChildren<Animation>(true);
        if (anim != null) {
            anim.gameObject.SetActive(false);
        }
    }

    void UpdateUI() {
        GameController gameController = GameController.instance;

        bool endGame = gameController.IsGameOver(true);
        playBtn.gameObject.SetActive(!endGame);
        roundLabel.text = string.Empty;
        winLabel.gameObject.SetActive(endGame && winRound);

        if (!endGame) {
            roundLabel.text = "ROUND " + gameController.roundCount;
        }

        PlayerRoundUI[] roundUIs = this.roundUIs.GetComponentsInChildren<PlayerRoundUI>(true);
        // Reversing makes the last child in the hierarchy stand for round 1.
        Array.Reverse(roundUIs);

        List<Player> psSingle = gameController.singlePlayers;

        int cRound = gameController.roundCount;
        int rounds = 1;
        int i = 0;
        foreach (PlayerRoundUI ui in roundUIs) {
            // The indicator for the current round is selected, except round 5 once the game is
            // over.
            ui.isSelected = (rounds == cRound) && !((cRound == 5) && endGame);
            ui.UpdateUI(psSingle[i]);
            i++;
            // The first three indicators take one player each and later ones take two, e.g. five
            // indicators read players 0 to 6.
            if (rounds > 3) {
                ui.UpdateUI(psSingle[i]);
                i++;
            }
            rounds++;
        }
    }

    public void Deactivate(bool endGame) {
        HideWinner();
        // The coffin is cleared and hidden only when the game ends, so between rounds it keeps its
        // contents.
        if (endGame) {
            coffin.Clear();
            coffin.gameObject.SetActive(false);
        }
    }

    void Update() {
        CheckPlayersCount();
    }

    void CheckPlayersCount() {
        int psCount = GlobalController.instance.inputIds.Count;
        int singlePsCount = GameController.instance.players.ps.Count;
        // True only when both counts are zero; while that holds, "EndGame" is pressed again every
        // frame.
        if (singlePsCount + psCount < 1) {
            UIController UI = UIController.Instance;
            UI.extensions.DidPressButton(UI.current.screenID, "EndGame");
        }
    }
}
