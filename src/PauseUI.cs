/*
 * While enabled, this pauses game time, mutes music and marks the game paused. On disable it
 * restores the saved music state and time, and it clears the paused flag half a second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseUI : MonoBehaviour {

    private bool musicOn;

    void OnEnable () {

        musicOn = GlobalController.instance.musicOn;
        GlobalController.instance.musicOn = false;
        GameController.instance.isGamePaused = true;
        Time.timeScale = 0f;
    }

    void OnDisable () {

        GlobalController.instance.musicOn = musicOn;
        Time.timeScale = 1f;
        Invoke ("Resume", 0.5f);
    }

    void Resume () {

        GameController.instance.isGamePaused = false;
    }
}
