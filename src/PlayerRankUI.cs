/*
 * Shows one ranked player's avatar, name and score. When the score has risen since it was last
 * shown, a "+N" badge appears a quarter second after the update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PlayerRankUI : MonoBehaviour {

	public Player player;
    public RawImage avatar;
    public Text name;
    public Text points;
	public Text add;

	public void InitUI () {

        avatar.texture = player.avatarTex2D_half;
        name.text = player.NameIDE;
	}

	public void UpdateUI () {

		int addedPoints = GetNewPoints ();
        points.text = player.points.ToString ();

		if (addedPoints > 0) {
			StartCoroutine ("AddPoints", addedPoints);
		}
	}

	IEnumerator AddPoints (int addedPoints) {

		yield return new WaitForSeconds (0.25f);

		add.text = "+" + addedPoints.ToString();
		add.transform.parent.gameObject.SetActive (true);
	}

	public int GetNewPoints () {

        // The gain is the current points minus the number last written to the text. For example, 7
        // shown and 10 now gives 3. It must be read before UpdateUI overwrites the text.
        return player.points - int.Parse (points.text);
	}

	void OnDisable () {

		StopCoroutine ("AddPoints");
		add.text = string.Empty;
		add.transform.parent.gameObject.SetActive (false);
	}
}
