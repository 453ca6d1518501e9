/*
 * Shows one slot: a player's name, avatar texture and color when filled, or the slot number with
 * the avatar hidden and white color when empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotUI : MonoBehaviour {

	public int slotNum;
	public Text label;
	public RawImage avatar;
	public Image colorImage;

	public void FullSlot(Player p) {
		label.text = p.NameIDE;
		avatar.texture = p.avatarTex2D_half;
		avatar.gameObject.SetActive(true);
		colorImage.color = p.color;
	}

	public void EmptySlot() {
		label.text = slotNum.ToString();
		avatar.texture = null;
		avatar.gameObject.SetActive(false);
		colorImage.color = Color.white;
	}
}
