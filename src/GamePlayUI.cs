/*
 * Drives the in-match HUD: the crosshair, the READY/HOLD/FIRE labels, a one-time info box and
 * per-player widgets built by CreatePlayerUI. Each frame Update reads every Rewired player's Fire
 * button, mouse buttons and first touch, stamps the press time on the matching game player and
 * swaps the crosshair sprite. HideInfoBox only fades the box out once a shot is legal; if called
 * early it flashes the text red instead. Losing focus or pausing the app opens the Paused screen.
 */
using UnityEngine;
using System.Collections;
using CaldaRen;
using UnityEngine.UI;
using Rewired;

public class GamePlayUI : MonoBehaviour
{
    public Transform playerUI;
    public Transform playerUIsHolder;

    public Image readyImg;
    public Image holdImg;
    public Image fireImg;

    public Selectable crossHair;

    public Transform pauseButtonUI;
    public CanvasGroup infoBox;

    UIScreen uiScreen;
    GameController gameController;

    void Awake() {
        gameController = GameController.instance;
        uiScreen = transform.GetComponent<UIScreen>();
    }

    /// <summary>
    /// The box is hidden first so that ShowInfoBox alone decides whether it reappears.
    /// </summary>
    void OnEnable() {
        infoBox.gameObject.SetActive(false);
        // Outside training the first assignment is always false, so on TV platforms the crosshair
        // stays hidden and elsewhere the next line sets it from useRemoteAsController.
        crossHair.GetComponent<Image>().enabled = gameController.isGameTraining && !UseRemoteDeviceOnly();
        if (!gameController.isGameTraining && !GlobalController.IsPlatformTV()) {
            crossHair.GetComponent<Image>().enabled = GlobalController.instance.useRemoteAsController;
        }
        ShowInfoBox();
    }

    /// <summary>
    /// The caller owns the returned widget; p is assigned before SetActive(true) because PlayerUI
    /// reads p when it refreshes.
    /// </summary>
    public PlayerUI CreatePlayerUI(Player p) {
        Transform pUI = Instantiate(playerUI);
        PlayerUI ui = pUI.GetComponent<PlayerUI>();
        ui.transform.SetParent(playerUIsHolder, false);
        ui.p = p;
        ui.gameObject.SetActive(true);
        return ui;
    }

    /// <summary>
    /// True only in training, on a non-mobile platform, when the remote is not used as a
    /// controller; in that case Update does no input handling at all.
    /// </summary>
    bool UseRemoteDeviceOnly() {
        return !GlobalController.IsPlatformMobile() && !GlobalController.instance.useRemoteAsController && gameController.isGameTraining;
    }

    void Update() {

        // No shots are read before the game starts, while paused, or while this screen is not the
        // active one.
        if (!gameController.isGameStarted || !uiScreen.active || gameController.isGamePaused || UseRemoteDeviceOnly()) {
            return;
        }

        GameObject currSelectedObj = UIController.Instance.GetCurrentEventSystem().currentSelectedGameObject;
        // A selected UI element other than the crosshair means the user is navigating buttons, not
        // shooting.
        bool isAnyButtonSelected = currSelectedObj != null && currSelectedObj != crossHair.gameObject;

        int[] rewiredPlayerIds = UIController.Instance.standaloneInputModule.RewiredPlayerIds;
        foreach (var player in ReInput.players.Players) {

            // In training, players excluded from auto assignment are skipped while a button is
            // selected, so their clicks or taps on it are not taken as shots.
            if (isAnyButtonSelected && player.controllers.excludeFromControllerAutoAssignment && gameController.isGameTraining) {
                continue;
            }

            // Mouse buttons 0 and 1 and a new first touch count only for players excluded from
            // auto assignment; any other player fires only through the "Fire" action.
            if (player.isPlaying) {
                if (player.GetButtonDown("Fire") ||
                   (player.controllers.Mouse.GetButtonDown(0) && player.controllers.excludeFromControllerAutoAssignment || 
                    player.controllers.Mouse.GetButtonDown(1) && player.controllers.excludeFromControllerAutoAssignment ||
                    Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && player.controllers.excludeFromControllerAutoAssignment)) {
                    
                    if (gameController.isGameTraining) {
                        // Training always credits the single player's inputTypeId, whichever
                        // Rewired player pressed; otherwise the id is built from the Rewired id,
                        // e.g. player 2 gives "cid_2".
                        gameController.players.SetPlayerTouchByInputTypeId(gameController.singlePlayer.inputTypeId, System.DateTime.Now);
                    } else {
                        gameController.players.SetPlayerTouchByInputTypeId("cid_" + player.id, System.DateTime.Now);
                    }

                    crossHair.targetGraphic.GetComponent<Image>().overrideSprite = crossHair.spriteState.pressedSprite;

                } else if (player.GetButtonUp("Fire") ||
                    (player.controllers.Mouse.GetButtonUp(0) || player.controllers.Mouse.GetButtonUp(1)) && player.controllers.excludeFromControllerAutoAssignment ||
                    (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended && player.controllers.excludeFromControllerAutoAssignment)) {

                    // On release the crosshair falls back to its highlighted sprite, not the
                    // normal one.
                    crossHair.targetGraphic.GetComponent<Image>().overrideSprite = crossHair.spriteState.highlightedSprite;
                }
            }
        }
    }

    void ShowInfoBox() {
        // Each mode has its own shown flag, set by HideInfoBox, so the box appears at most once
        // per mode until those flags are reset.
        if (gameController.isGameTraining && gameController.singlePlayerInfoBoxShown || 
            !gameController.isGameTraining && gameController.multiPlayerInfoBoxShown) {
            return;
        }

        infoBox.alpha = 1;
        infoBox.GetComponentInChildren<Text>(true).color = Color.white;
        infoBox.gameObject.SetActive(true);
    }

    public void HideInfoBox() {
        // A press before the Bang status keeps the box visible and flashes its text red.
        if (gameController.shootStatus != GameController.ShootStatus.Bang) {
            RedInfoBox();
            return;
        }

        if (!gameController.isGameTraining && !gameController.players.canAnyPlayerShoot() || 
             gameController.isGameTraining && !gameController.singlePlayer.canShoot) {
            return;
        }

        if (gameController.isGameTraining) {
            gameController.singlePlayerInfoBoxShown = true;
        } else {
            gameController.multiPlayerInfoBoxShown = true;
        }

        // Stopping first restarts the fade from full opacity when called again.
        StopCoroutine("HideInfoBoxAnim");
        StartCoroutine("HideInfoBoxAnim");
    }

    IEnumerator HideInfoBoxAnim() {
        float duration = 0.5f;
        float t = 0;

        // Alpha falls linearly over 0.5 s, e.g. 0.25 s in gives 0.5; t grows after the yield, so
        // the first frame stays at 1 and the object is disabled one frame after alpha reaches 0.
        while (infoBox.alpha > 0) {
            infoBox.alpha = 1 - Mathf.Clamp01((t / duration));
            yield return null;
            t += Time.deltaTime;
        }

        infoBox.gameObject.SetActive(false);
    }

    void RedInfoBox() {
        // Restarting resets the two-second red period rather than stacking runs.
        StopCoroutine("RedInfoBoxAnim");
        StartCoroutine("RedInfoBoxAnim");
    }

    IEnumerator RedInfoBoxAnim() {
        infoBox.GetComponentInChildren<Text>(true).color = Color.red;
        yield return new WaitForSeconds(2);
        infoBox.GetComponentInChildren<Text>(true).color = Color.white;
    }
    
    /// <summary>
    /// Unknown labels are ignored; repeated calls start parallel coroutines on the same image.
    /// </summary>
    public void ShowLabel(string label) {

        switch (label) {
            case "READY":
                StartCoroutine(ShowingLabel(readyImg));
                break;
            case "HOLD":
                StartCoroutine(ShowingLabel(holdImg));
                break;
            case "FIRE":
                StartCoroutine(ShowingLabel(fireImg));
                break;
            default:
                break;
        }
    }
    
    IEnumerator ShowingLabel(Image label) {

        // The original colour is kept so that it is put back once the fade ends, while the fade
        // itself runs from alpha 1.
        Color c = label.color;
        Color tmp = c;
        tmp.a = 1;
        label.color = tmp;

        label.gameObject.SetActive(true);
        yield return new WaitForSeconds(1);

        float duration = 0.5f;
        float t = 0;

        // Shows at full alpha for 1 s, then fades over 0.5 s.
        while (label.color.a > 0) {
            tmp.a = Mathf.Lerp(1, 0, Mathf.Clamp01((t / duration)));
            label.color = tmp;
            yield return null;
            t += Time.deltaTime;
        }

        label.color = c;
        label.gameObject.SetActive(false);
    }

    void OnApplicationFocus(bool hasFocus) {
        UIController UI = UIController.Instance;
        // Showing Paused only when it is not already current avoids pushing it twice when focus
        // and pause events both fire.
        if (!hasFocus && UI.current.screenID != ScreenID.Paused) {
            UI.ShowScreen(ScreenID.Paused, ScreenFlags.None);
        }
    }

    void OnApplicationPause(bool pauseStatus) {
        UIController UI = UIController.Instance;
        if (pauseStatus && UI.current.screenID != ScreenID.Paused) {
            UI.ShowScreen(ScreenID.Paused, ScreenFlags.None);
        }
    }

    void OnDisable() {
        readyImg.gameObject.SetActive(false);
        holdImg.gameObject.SetActive(false);
        fireImg.gameObject.SetActive(false);
        infoBox.gameObject.SetActive(false);
    } 
}
