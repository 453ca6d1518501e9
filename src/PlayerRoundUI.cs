/*
 * Displays the players grouped under one round entry. Each call appends the player's name on a new
 * line and fills the next avatar slot. The sprite shows whether the entry is selected. Disabling
 * resets the count and hides everything.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerRoundUI : MonoBehaviour {

    public Image uiImage;
    public Sprite normalSprite;
    public Sprite nighlightedSprite;
    public Text label;
    public RawImage[] avatars = new RawImage[2];
    public bool isSelected;
    
    private int addedPlayers;

    public void UpdateUI (Player p) {

        uiImage.sprite = isSelected ? nighlightedSprite : normalSprite;

        if (addedPlayers > 0) {
            label.text += "\n";
        }

        label.text += p.NameIDE;
        label.gameObject.SetActive (true);
        // avatars holds two slots, so UpdateUI can be called at most twice between disables.
        avatars [addedPlayers].texture = p.avatarTex2D_half;
        avatars [addedPlayers].gameObject.SetActive (true);

        addedPlayers++;
    }

    void OnDisable () {

        addedPlayers = 0;
        label.text = string.Empty;
        label.gameObject.SetActive (false);
        avatars [0].gameObject.SetActive (false);
        avatars [1].gameObject.SetActive (false);
    }
}
