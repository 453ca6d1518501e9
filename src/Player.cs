/*
 * Runs one duel participant for GameController's shootStatus phases. Ready arms a round, TouchDown
 * stores the touch time, and LateUpdate turns that touch into a timed shot during Bang or a false
 * start during Steady. AI players may roll their own false start, or they schedule a shot after
 * GetAiShootTime. SetAnimState maps each phase to animator states and to which weapons and extras
 * are shown, with lives choosing some variants. Damage is only recorded by TakeDamage, and sound,
 * animator and UI apply it when TakeDamageCheck is polled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CaldaRen;

using Random = UnityEngine.Random;

public class Player : MonoBehaviour
{
	public string NameIDE;
	public InputHelper.InputDeviceTypes inputDeviceType;
	public string inputTypeId;
	public Transform model;
	public int posNum;
	public List<Player> opponents;
	public bool canShoot = false;
	AudioSource audioSource;
	DateTime endShootTime;
	public bool isShooted { get; private set; }
	public TimeSpan shootTime = TimeSpan.FromMilliseconds(0);
	public PlayerUI pUI;
	Animator animator;
	public bool isReady;
	public int lives = 3;

	public Texture2D avatarTex2D;
	public Texture2D avatarTex2D_half;

	public Color color;
	public bool isAI, aiShoot, falStart;
	public bool isConnected = true;

	public AudioClip[] dieSFX;

	public int points;

	public ParticleSystem appearPS;
	public AudioClip appearSFX;
	public ParticleSystem shieldPS;
	public AudioClip shieldSFX;

	public Transform uiHolder;
	public Transform primaryWeapon;
	public Transform secondaryWeapon;
	public Transform leftHandHolder, rightHandHolder;

	public Transform[] others;

	public Rewired.Player RewiredPlayer;

	public bool IsInAction()
	{
		return false;
	}

	void OnEnable ()
	{
		Init ();
	}

	/// <summary>
	/// Lets both OnEnable and Activate call Init while the UI and components are still set up only
	/// once.
	/// </summary>
	bool isInit;

	void Init()
	{
		if (isInit)
			return;

		animator = model.GetComponent<Animator>();
		audioSource = GetComponent<AudioSource>();
		// The UI object created here is destroyed in OnDestroy.
		pUI = UIController.Instance.GetComponentInChildren<GamePlayUI> ().CreatePlayerUI (this);

		isInit = true;
	}

	bool isTouchDown;
	/// <summary>
	/// The touch time later becomes the shot end time, and the flag lasts only until the next
	/// LateUpdate clears it.
	/// </summary>
	public void TouchDown(DateTime touchTime)
	{
		isTouchDown = true;
		endShootTime = touchTime;
		GameController.instance.HideInfoBox ();
		Debug.Log ("TouchDown");
	}

	void LateUpdate()
	{
		CheckInput();

		// Clearing the flag after CheckInput means each touch is seen by exactly one input check.
		if (isTouchDown)
			isTouchDown = false;

		// turn the hands up to target enemies
		if (animator.GetCurrentAnimatorStateInfo(1).IsName("HandsUp"))
		{
			// Hands are aimed only when there are two opponents, one per hand.
			if (opponents.Count < 2)
				return;

			leftHandHolder.parent.parent.LookAt(opponents[0].model);
			// After LookAt, the holder's grandparent is offset by -90 degrees around X.
			leftHandHolder.parent.parent.localRotation
				= Quaternion.Euler(leftHandHolder.parent.parent.localRotation.eulerAngles - new Vector3(90, 0, 0));

			rightHandHolder.parent.parent.LookAt(opponents[1].model);
			rightHandHolder.parent.parent.localRotation
				= Quaternion.Euler(rightHandHolder.parent.parent.localRotation.eulerAngles - new Vector3(90, 0, 0));
		}
	}

	bool checkTouchDown()
	{
		return isTouchDown;
	}

	void CheckInput()
	{
		if (GameController.instance.shootStatus == GameController.ShootStatus.Steady)
			isReady = false;

		// A touch during Ready is ignored and keeps canShoot set. A touch in Steady is a false
		// start and one in Bang is a shot, and either one uses up the single attempt for the
		// round.
		if (canShoot && checkTouchDown() && GameController.instance.shootStatus != GameController.ShootStatus.Ready)
		{
            if (GameController.instance.shootStatus == GameController.ShootStatus.Bang)
				Shoot();
			else {
                falStart = true;
				SetAnimState("FalStart");
			}
			canShoot = false;
		}

		// Each frame of Steady gives an AI a 1 in 10000 chance of a false start.
		if (GameController.instance.shootStatus == GameController.ShootStatus.Steady && !aiShoot && isAI && !falStart && Random.Range(0,10000)==777)
		{
			canShoot = false;
			falStart = true;
			SetAnimState("FalStart");
		}

		// Setting aiShoot makes sure only one delayed Shoot is scheduled per round.
		if (GameController.instance.shootStatus == GameController.ShootStatus.Bang && isAI && !aiShoot && !falStart) {
			aiShoot = true;
			Invoke("Shoot", GameController.instance.GetAiShootTime());
		}
	}

	void Shoot()
	{
		canShoot = false;
		// An AI takes its end time from when Invoke fires, while a human keeps the touch time. For
		// example, a touch 250 ms after bangTime gives a shootTime of 250 ms.
		if (isAI)
			endShootTime = DateTime.Now;
		shootTime = endShootTime - GameController.instance.bangTime;
		SetAnimState("Shoot");
	}

	public Vector3 ModelHeadPosition()
	{
		return model.position + Vector3.up;
	}

	/// <summary>
	/// Resets every per-round flag, and it must run before a round because otherwise canShoot stays
	/// false.
	/// </summary>
	public void Ready()
	{
		isReady = true;
		isShooted = false;
		aiShoot = false;
		canShoot = true;
		falStart = false;
		shootTime = TimeSpan.FromMilliseconds(0);
		SetAnimState ("Ready");
    }

    bool takeDamage;
	/// <summary>
	/// With getLive false the player is marked as shot without losing a life.
	/// </summary>
	public void TakeDamage(bool getLive = true)
	{

        if (getLive)
            lives--;
		isShooted = true;
		takeDamage = true;
	}

	public void Reset()
	{
		ShowWeapons(false);
		lives = 3;
        pUI.ResetLabel();
        pUI.UpdateLivesUI();
    }

	public void Activate()
	{
		Init ();
		transform.gameObject.SetActive(true);
		pUI.gameObject.SetActive(true);
		SetAnimState("Appear");
		appearPS.Play();
		audioSource.PlayOneShot(appearSFX);
	}

	public void SetNewPositionByRotation(Quaternion rotation)
	{
		if (Mathf.Abs(transform.localRotation.eulerAngles.y - rotation.eulerAngles.y) > 10)
		{
			// A coroutine can't run on an inactive object, so in that case the rotation is applied
			// at once.
			if (transform.gameObject.activeInHierarchy)
				StartCoroutine(ChangePosition(rotation));
			else
				transform.localRotation = rotation;
		}
		else
		{
			ShowWeapons(false);
            if (animator.isInitialized)
                animator.Play("Default", 1);
        }
	}

	public void Disconnect()
	{
		isConnected = false;
		canShoot = false;
		falStart = true;
	}

	IEnumerator ChangePosition (Quaternion rotation)
	{
		animator.Play("Disappear");
		// A one-frame wait lets the animator enter Disappear before its progress is checked.
		yield return null;
		while (animator.GetCurrentAnimatorStateInfo(0).IsName("Disappear") && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			yield return null;
		transform.localRotation = rotation;
		pUI.AttachToPlayer(false);
		SetAnimState("Reset");
		// Leaves one frame between the Reset and Appear states.
		yield return null;
		SetAnimState("Appear");
	}

	public void Deactivate()
	{
		Deactivate (true);
	}

	public void Deactivate(bool placeToCoffin)
	{
		// Before Init, pUI and animator are unset.
		if (!isInit)
			return;
				
		SetAnimState("Reset");

		transform.gameObject.SetActive(false);
		pUI.gameObject.SetActive(false);

		if (placeToCoffin)
			GameController.instance.arena.PlaceBodyToCoffin (NameIDE);
	}

	public static void ResetAnimator(Animator a)
	{
		a.Play("Default");
		a.Play("Default", 1);
		a.Update(0);
	}

	void SetAnimState(string state)
	{
		switch (state)
		{
			case "Reset":
				ShowWeapons(false);
				// The extras stay visible only while more than one life remains.
				ShowOthers(lives > 1);
				ResetAnimator(animator);
				break;

			case "Appear":
				ShowWeapons(false);
				ShowOthers(lives > 1);
				animator.Play("Appear");
				break;


			case "Ready":
				ShowWeapons(false);
				AttachWeaponToHand();
				// At full lives (3) the player plays Ready, and below that ReadyLoop_1.
				if (lives > 2)
					animator.Play("Ready");
				else
				{
					ShowOthers(lives > 1);
					animator.Play("ReadyLoop_1");
				}
				break;

			case "Shoot":
				pUI.ShowTimeLabel();
				ShowWeapons(true);
				animator.Play("HandUp");
				break;

			case "FalStart":
				pUI.ShowFaultLabel();
				ShowWeapons(true);
				animator.Play("HandUp");
				break;

			case "Win":
				break;

			default:
				break;
		}
	}

	void ShowOthers(bool isVisible)
	{
		foreach (var o in others)
			o.gameObject.SetActive(isVisible);
	}

	public void HideOther()
	{
		ShowOthers(false);
	}

	public bool TakeDamageCheck()
	{
		if (takeDamage)
		{
			takeDamage = false;

			// Picks the clip indexed by the remaining lives: for example, lives 2 plays dieSFX[2].
			if (lives >= 0 && dieSFX.Length > lives)
			{
				AudioClip sfx = dieSFX[lives];
				if (sfx != null)
					audioSource.PlayOneShot(sfx);
			}

			animator.SetInteger("lives", lives);
			animator.Play("TakeDamage");
			pUI.UpdateLivesUI();
			return true;
		}
		else
		{
			// takeDamage is false here, so this branch returns false.
			return takeDamage;
		}
	}

	void AttachWeaponToHand()
	{
		// Moving both weapons back under the body first clears any earlier hand assignment.
		primaryWeapon.SetParent(transform, false);
		secondaryWeapon.SetParent(transform, false);
		animator.SetBool("rightHand", false);
		animator.SetBool("leftHand", false);
		leftHandHolder.localRotation = Quaternion.Euler(Vector3.zero);
		rightHandHolder.localRotation = Quaternion.Euler(Vector3.zero);

		// A facing yaw under 180 puts the primary weapon in the right hand and otherwise in the
		// left. The secondary weapon goes in the other hand only when there are two opponents.
		if (transform.rotation.eulerAngles.y < 180)
		{
			primaryWeapon.SetParent(rightHandHolder, false);
			animator.SetBool("rightHand", true);

			if (opponents.Count > 1)
			{
				secondaryWeapon.SetParent(leftHandHolder, false);
				animator.SetBool("leftHand", true);
			}
		}
		else
		{
			primaryWeapon.SetParent(leftHandHolder, false);
			animator.SetBool("leftHand", true);
			if (opponents.Count > 1)
			{
				secondaryWeapon.SetParent(rightHandHolder, false);
				animator.SetBool("rightHand", true);
			}
		}

	}

	public void StartPointingWeaponsToTarget()
	{
		StartCoroutine("PointWeaponsToTarget");
	}

	IEnumerator PointWeaponsToTarget()
	{
		// wait when aim to enemy
		while (animator.GetCurrentAnimatorStateInfo(1).IsName("HandsUp") && animator.GetCurrentAnimatorStateInfo(1).normalizedTime < 1)
			yield return null;
		WeaponFire();
	}

	public void WeaponFire()
	{
		// A false starter never fires.
		if (falStart)
			return;

		if (opponents.Count == 1)
			transform.GetComponentInChildren<Weapon>().FireTo(opponents[0]);

		if (opponents.Count == 2)
		{
			leftHandHolder.GetComponentInChildren<Weapon>().FireTo(opponents[0]);
			rightHandHolder.GetComponentInChildren<Weapon>().FireTo(opponents[1]);
		}
	}

	void ShowWeapons(bool active = true)
	{
		// The weapon is deactivated before its holder is hidden.
		if (!active)
			primaryWeapon.GetComponentInChildren<Weapon>(true).Deactivate();
		primaryWeapon.gameObject.SetActive(active);

		// The secondary weapon is toggled only when both hand flags are set, which happens after
		// AttachWeaponToHand with two opponents.
		if (animator != null && animator.isInitialized && animator.GetBool("leftHand") && animator.GetBool("rightHand"))
		{
			if (!active)
				secondaryWeapon.GetComponentInChildren<Weapon>(true).Deactivate();
			secondaryWeapon.gameObject.SetActive(active);
		}
	}

	void OnDestroy()
	{
		if (pUI != null)
			Destroy(pUI.gameObject);
	}

	public void Win ()
	{
		SetAnimState("Win");
	}

	public void Shield ()
	{
		audioSource.PlayOneShot (shieldSFX);
		shieldPS.playbackSpeed = 3;
		shieldPS.Play ();
	}

}
