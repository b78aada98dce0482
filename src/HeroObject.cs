/*
 * Controls the player character through reactive physics events subscribed on each enable.
 * Collisions with the enemy layer start the death sequence, and any other collision plays ground
 * sounds scaled by impact. Trigger entries activate a CollectObject, or send the hero into the
 * portal once the level's needCollect count is zero or below. The Rigidbody2D is simulated only
 * while isActive is true, and dropping below local Y -670 also starts the death sequence.
 * AnimationDie reads a null collision as a fall, and the collider's enabled flag keeps the fall
 * path from running after the collider was turned off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

public class HeroObject : WorldObject
{
    [Header("Собирать")]
    [Header("Ресурсы")]
    public CircleCollider2D collider;
    public Rigidbody2D rigid;

    private void OnEnable()
    {
        this.gameObject.OnCollisionEnter2DAsObservable()
            .TakeUntilDisable(this).Subscribe(c =>
            {
                if (c.gameObject.layer == LayerMask.NameToLayer("enemy"))
                {
                    AnimationDie(c);
                }
                else
                {
                    // One sound per contact point, with volume normalImpulse / 10: an impulse of 5
                    // plays at 0.5, and 10 or more reaches AudioSource's maximum of 1.
                    for (int i = 0; i < c.contacts.Length; i++)
                    {
                        var sound = VSound.Play("ground" + UnityEngine.Random.Range(1,7));
                        sound.source.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
                        sound.source.volume = c.contacts[i].normalImpulse / 10f;
                    }
                }
            });
        this.gameObject.OnTriggerEnter2DAsObservable() 
            .TakeUntilDisable(this).Subscribe(c =>
            {
                if (c.gameObject.layer == LayerMask.NameToLayer("collect"))
                {
                    c.GetComponent<CollectObject>().Activate();
                }
                // Portal entry counts only once needCollect has dropped to zero or below.
                if (c.gameObject.layer == LayerMask.NameToLayer("portal") && GameMode.Inst.currentLevel.needCollect.Value<=0)
                {
                    Level.heroPortalEvent.OnNext(this.gameObject);
                    Activate();
                }
            });

        isActive.TakeUntilDisable(this).Subscribe(b =>
        {
            rigid.simulated = b;
        });

        // Take(1) limits the fall check to one firing per enable.
        this.transform
            .ObserveEveryValueChanged(t => t.localPosition.y)
            .TakeUntilDisable(this)
            .Where(y=>y<-670)
            .Take(1)
            .Subscribe(y =>
            {
                AnimationDie(null);
            });
    }

    public override void Activate()
    {
        base.Activate();
        float time = 0.5f;
        // Reparenting to the portal makes DOLocalMove to zero pull the hero into the portal's
        // centre over 0.5 s while it fades and shrinks to half size.
        this.mainRect.SetParent(GameMode.Inst.currentLevel.portal.transform);
        this.mainRect.DOLocalMove(Vector3.zero, time);
        image.DOFade(0, time).SetEase(Ease.InQuad);
        this.mainRect.DOScale(0.5f, time).SetEase(Ease.InQuad);
        // Turning the collider off stops further collisions and triggers, and it also makes a
        // later fall check return early.
        collider.enabled = false;
        VSound.Play("rabbit");
    }

    public void AnimationDie(Collision2D c)
    {
        if (c != null)
        {
            // Enemy hit: the hero is pushed along the first contact normal, and the splash is
            // spawned at the contact point, turned by the angle from the enemy to the hero.
            rigid.AddForce(c.contacts[0].normal*10f, ForceMode2D.Impulse);
            GameObject inkDie = VLab.spawnObj(GameMode.Inst.inkDiePrefab, position: c.contacts[0].point, rotation: Vector3.one);
            inkDie.transform.rotation = Quaternion.Euler(Vector3.forward * VLab.AngleForTwoPoint(c.gameObject.transform.position, this.gameObject.transform.position, 90));
            Destroy(inkDie, 2f);
            // When the ad controller exists, about one death in ten shows a video ad.
            if (AdmobController.Instance != null)
            {
                if(UnityEngine.Random.value<0.1f)
                    AdmobController.Instance.VideoAdsShow();
            }
            // The failed overlay opens 2.5 s later, after the splash and bounce play out.
            Observable.Timer(TimeSpan.FromSeconds(2.5))
                        .TakeUntilDisable(this)
                        .Subscribe(_ =>
                        {
                            GameMode.Inst.pause.PauseOn(1);
                        });
            collider.enabled = false;
        }
        else if (!collider.enabled)
        {
            // A fall with the collider already off does nothing, so the sequence doesn't repeat
            // after an enemy hit or a portal entry.
            return;
        }
        else
        {
            collider.enabled = false;
            // Fall path: the hero is pushed upward, and the splash is aimed as if it came from
            // directly below.
            rigid.AddForce(Vector2.up * 10f, ForceMode2D.Impulse);
            GameObject inkDie = VLab.spawnObj(GameMode.Inst.inkDiePrefab, position: this.gameObject.transform.position, rotation: Vector3.one);
            inkDie.transform.rotation = Quaternion.Euler(Vector3.forward * VLab.AngleForTwoPoint(this.gameObject.transform.position - Vector3.up, this.gameObject.transform.position, 90));
            Destroy(inkDie, 2f);
            if (AdmobController.Instance != null)
            {
                if (UnityEngine.Random.value < 0.1f)
                    AdmobController.Instance.VideoAdsShow();
            }
            Observable.Timer(TimeSpan.FromSeconds(2.5))
                        .TakeUntilDisable(this)
                        .Subscribe(_ =>
                        {
                            GameMode.Inst.pause.PauseOn(1);
                        });
        }
        var sound = VSound.Play("die");
        sound.source.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
    }
}
