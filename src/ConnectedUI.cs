/*
 * Drives a remote-control screen. While enabled, it raises the frame rate to 60 and mutes music.
 * It forwards presses and releases from any Rewired player, either mouse button or the first touch
 * to the remote client, and swaps the crosshair sprite to match. OnDisable restores the frame rate
 * and music, resets the avatar display to its preloader and disconnects the remote client. Input
 * is ignored while a UI element other than the crosshair is selected, or while the UIScreen was
 * inactive as of the last LateUpdate.
 */
using CaldaRen;
using PrineTra;
using nlib;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class ConnectedUI : MonoBehaviour {

    public RawImage avatarUI;
    public Transform avatarPreloader;
    public Selectable crossHair;

    bool musicOn;
    bool isScreenActive = true;
    UIScreen uiScreen;

    void Awake()
    {
        uiScreen = transform.GetComponent<UIScreen>();
    }

    void OnEnable()
    {
        Application.targetFrameRate = 60;
        // Save the previous music setting so that OnDisable can put it back.
        musicOn = GlobalController.instance.musicOn;
        GlobalController.instance.musicOn = false;
    }

    public void SetAvatarData(string ide)
    {
        var avatar = GameController.instance.GetAvatarByPlayerNameIDE(ide);
        avatarUI.texture = avatar;
        avatarPreloader.gameObject.SetActive(false);
        avatarUI.gameObject.SetActive(true);
    }

    void Update()
    {
        GameObject currentSelected;
        currentSelected = UIController.Instance.GetCurrentEventSystem().currentSelectedGameObject;

        // Because && binds tighter than ||, input is skipped when another element is selected, or
        // whenever the screen is inactive.
        if(currentSelected != null && currentSelected != crossHair.gameObject || !isScreenActive){
            return;
        }

        foreach (var player in ReInput.players.Players) {
            if (player.GetButtonDown("Fire") || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)) {
                GlobalHelper.instance.RemoteClientInstance().sendTouchDownEvent(0);
                crossHair.targetGraphic.GetComponent<Image>().overrideSprite = crossHair.spriteState.pressedSprite;
                // The break sends at most one event per frame, even with several players.
                break;
            }
            else if(player.GetButtonUp("Fire") || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)){
                GlobalHelper.instance.RemoteClientInstance().sendTouchUpEvent(0);
                crossHair.targetGraphic.GetComponent<Image>().overrideSprite = crossHair.spriteState.highlightedSprite;
                break;
            }
        }
    }

    void LateUpdate()
    {
        isScreenActive = uiScreen.active;
    }

    void OnDisable()
    {
        avatarUI.texture = null;
        avatarUI.gameObject.SetActive(false);
        avatarPreloader.gameObject.SetActive(true);
        Application.targetFrameRate = GlobalController.instance.targetFrameRate;
        GlobalHelper.instance.RemoteClientInstance().disconnect();
        GlobalController.instance.musicOn = musicOn;
    }
}
