/*
 * Fires a shot at a Player: an optional "Fire" animation, the particle systems under ps and an
 * optional sound play, then a coroutine flies one reused bullet from its home parent to the
 * target's head. On arrival it runs the target's damage check and calls Shield when isShooted is
 * false. Start stores the bullet's home parent so BulletFly and OnDisable can reset it there.
 */
using UnityEngine;
using System.Collections;

public class Weapon : MonoBehaviour {

    public Animator animator;
    public AudioSource audioSource;

    public Transform ps;
    public Transform bullet;
    public AudioClip shootSFX;

    Player target;
    Transform bulletParent;



    void Start () {

        bulletParent = bullet.parent;
    }



    public void FireTo (Player to) {

        target = to;

        if (animator != null) animator.Play("Fire");


        // Stopping by name before PlayParticles restarts the flight lets a new shot replace a
        // bullet still in flight.
        StopCoroutine("BulletFly");
        PlayParticles();
    }


    void PlayParticles () {

        foreach (var particle in ps.GetComponentsInChildren<ParticleSystem>()) {

            particle.Play();
        }



        if (audioSource != null) {

            audioSource.PlayOneShot(shootSFX);
        }

        StartCoroutine("BulletFly");
    }



    IEnumerator BulletFly () {

        bullet.parent = bulletParent;
        bullet.localPosition = Vector3.zero;
        bullet.localScale = Vector3.one;

        // Unparenting keeps the flight in world space, unaffected by the weapon moving.
        bullet.parent = null;

        bullet.gameObject.SetActive(true);

        Vector3 targetPos = target.model.TransformPoint(target.model.localPosition + Vector3.back*5);

        float minDuration = GameController.instance.minRoundTimeMilliseconds;
        float duration = minDuration + 100f;
        // Speed covers the starting head distance in duration ms, e.g. 500 ms minimum gives 600
        // ms, so 12 units gives 20 units per second.
        float bulletSpeed = Vector3.Distance(bullet.position, target.ModelHeadPosition())/(duration/1000f);
        while (Vector3.Distance(bullet.position, target.ModelHeadPosition()) > 1) {

            bullet.position = Vector3.MoveTowards(bullet.position, target.ModelHeadPosition(), bulletSpeed * Time.deltaTime);

            bullet.LookAt(target.ModelHeadPosition());
            yield return null;
        }
        target.TakeDamageCheck();
        if (!target.isShooted)
        {
            target.Shield();
            
        }

        bullet.gameObject.SetActive(false);
    }


    public void Deactivate () {

        if (animator == null || !animator.isInitialized) return;

        animator.Play("Idle");
        // Update(0) applies the Idle pose in this frame.
        animator.Update(0);
    }
    
    void OnDisable(){

        if (bullet == null) return;
        
        bullet.parent = bulletParent;
        bullet.localPosition = Vector3.zero;
        
        bullet.gameObject.SetActive(false);
    }
}
