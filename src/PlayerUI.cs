/*
 * Floats a widget above one player in screen space, showing that player's colour, input device
 * icon, lives as hearts, a reaction time or fault text, and a blinking marker while disconnected.
 * FixedUpdate moves it to the player's uiHolder on every physics step and checks the connection,
 * while the colour, icon and hearts are refreshed only on enable or by an explicit AttachToPlayer
 * call. The label fade and the disconnect blink run as coroutines under StopAllCoroutines, so
 * starting or resetting one cancels the other.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour
{
    public Player p;

    public Transform connectedUI;
    public Sprite[] heartIcons;
    public Image[] hearts;
    public Image playerColor;
    public Sprite[] deviceIcons;
    public Image inputDeviceIcon;
    public Text timeLabel;

    public Transform disconnectedUI;

    public Vector3 offset;

    RectTransform rectTransform;
    string faultTxt = "FAULT";
    string lateTxt = "TOO LATE";

    void OnEnable() {
        // The RectTransform is cached before AttachToPlayer, which writes to it; p must already be
        // assigned here.
        rectTransform = transform.GetComponent<RectTransform>();
        connectedUI.gameObject.SetActive(true);
        disconnectedUI.gameObject.SetActive(false);
        AttachToPlayer();
    }

    void FixedUpdate() {
        UpdateUI();
    }

    void UpdateUI() {
        AttachToPlayer(true);
        
        if (!p.isConnected) {
            Disconnected();
        }
    }

    /// <summary>
    /// deviceIcons needs at least three sprites; Device and Touch share index 2, and any other type
    /// hides the icon.
    /// </summary>
    void SetDeviceIcon(InputHelper.InputDeviceTypes deviceType) {
        inputDeviceIcon.gameObject.SetActive(true);

        switch (deviceType) {
            case InputHelper.InputDeviceTypes.Remote:
                inputDeviceIcon.sprite = deviceIcons[0];
                break;
            case InputHelper.InputDeviceTypes.Controller:
                inputDeviceIcon.sprite = deviceIcons[1];
                break;
            case InputHelper.InputDeviceTypes.Device:
                inputDeviceIcon.sprite = deviceIcons[2];
                break;
            case InputHelper.InputDeviceTypes.Touch:
                inputDeviceIcon.sprite = deviceIcons[2];
                break;
            default:
                inputDeviceIcon.gameObject.SetActive(false);
                break;
        }
    }

    public void ResetLabel() {
        // This also stops a running disconnect blink.
        StopAllCoroutines();
        timeLabel.text = string.Empty;
        timeLabel.color = Color.white;
    }

    public void FadeOutReset() {
        // Fault and too-late texts vanish at once; only times fade.
        if (timeLabel.text == faultTxt || timeLabel.text == lateTxt) {
            ResetLabel();
            return;
        }

        FadeOutLabel();
    }

    public void ShowTimeLabel() {
        ResetLabel();
        // Rich text shrinks the decimals and the unit, e.g. 123.4567 ms formats as "123.457",
        // giving "123<size=20>.457</size><size=18>ms</size>".
        timeLabel.text = p.shootTime.TotalMilliseconds.ToString("F3").Replace(".", "<size=20>.") + "</size><size=18>ms</size>";
    }

    public void ShowTooLateLabel() {
        ResetLabel();
        timeLabel.text = lateTxt;
    }

    public void ShowFaultLabel() {
        ResetLabel();
        timeLabel.text = faultTxt;
    }

    void Disconnected() {
        // While connectedUI is hidden the blink is already running, so the per-step check starts
        // it only once per disconnection.
        if (!connectedUI.gameObject.activeInHierarchy) {
            return;
        }

        connectedUI.gameObject.SetActive(false);

        StopAllCoroutines();
        StartCoroutine("DisconnectedBlinking");
    }

    IEnumerator DisconnectedBlinking() {
        // Toggles every 0.25 s, a 0.5 s cycle, and stops with the marker hidden once p reconnects.
        while (!p.isConnected) {
            disconnectedUI.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.25f);
            disconnectedUI.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.25f);
        }
    }

    void FadeOutLabel() {
        StopAllCoroutines();
        StartCoroutine("FadeOut");
    }

    IEnumerator FadeOut() {
        //reset alpha
        timeLabel.color = Color.white;
        //get color
        Color c = timeLabel.color;
        Color tmp = c;
        float duration = 3;
        float t = 0;

        // Alpha goes from 1 to 0 over 3 s, e.g. 1.5 s in gives 0.5; ResetLabel then clears the
        // text and restores white.
        while (timeLabel.color.a > 0) {
            tmp.a = Mathf.Lerp(c.a, 0, Mathf.Clamp01((t / duration)));
            timeLabel.color = tmp;
            yield return null;
            t += Time.deltaTime;
        }
        ResetLabel();
    }

    /// <summary>
    /// With positionOnly set, just the screen position is updated. Colour, device icon and hearts are
    /// refreshed only on the full call.
    /// </summary>
    public void AttachToPlayer(bool positionOnly = false) {
        Vector3 newPos = offset;
        newPos += p.uiHolder.position;
        // Always keep transform above 2d object
        rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, newPos);

        if (positionOnly) {
            return;
        }

        playerColor.color = p.color;
        SetDeviceIcon(p.inputDeviceType);
        UpdateLivesUI();
    }

    public void UpdateLivesUI() {
        // Hearts below the lives count get the full sprite and the rest the empty one, e.g. 2
        // lives with 3 hearts gives full, full, empty; zero or negative lives empties all.
        for (int i = 0; i < hearts.Length; i++) {
            if (p.lives > i) {
                hearts[i].sprite = heartIcons[0];
            } else {
                hearts[i].sprite = heartIcons[1];
            }
        }
    }

    void OnDisable() {
        ResetLabel();
    }
}
