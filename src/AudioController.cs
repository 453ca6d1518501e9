using UnityEngine;

public class AudioController : MonoBehaviour {

	public static AudioController Instance;

	public AudioSource music;
	public AudioSource crowd;
	public AudioClip positiveCrowd;
	public AudioClip negativeCrowd;

	void Awake() {
		Instance = this;
	}

	void Update() {
		// musicOn is switched off and back by the pause and phone-remote screens.
		music.mute = !GlobalController.instance.musicOn;
	}

	public void PlayPositiveCrowd() {
		crowd.PlayOneShot(positiveCrowd);
	}

	public void PlayNegativeCrowd() {
		crowd.PlayOneShot(negativeCrowd);
	}
}
