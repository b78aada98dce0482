/*
 * Runs a pickup's idle animation while the inherited isActive flag is true, and handles its
 * collection. The id field chooses both the animation and the extra sound: 0 gets a
 * squash-and-stretch loop and a bite sound, 1 gets a swing loop and a drink sound. On activation
 * the pickup shows its ink effect, hides its image and publishes its GameObject on
 * Level.collectEvent. Each enable creates a fresh CompositeDisposable, and Animation adds its
 * interval subscriptions to it. StopAnimation and OnDisable clear that container, which ends the
 * loops.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

public class CollectObject : WorldObject
{
    [Header("Собирать")]
    public CapsuleCollider2D collider;
    public int id;
    public GameObject inkEffectObj;
    CompositeDisposable disAnima;
    private float randTempValue;

    private void OnEnable()
    {
        disAnima = new CompositeDisposable();
        isActive.TakeUntilDisable(this).Subscribe(b =>
        {
            if (b)
            {
                Animation();
            }
            else
            {
                StopAnimation();
            }
        });
    }

    public override void Activate()
    {
        base.Activate();
        inkEffectObj.SetActive(true);
        Level.collectEvent.OnNext(this.gameObject);
        image.gameObject.SetActive(false);
        var sound = VSound.Play("pop");
        sound.source.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
        if (id == 0)
        {
            // Integer Random.Range excludes its upper bound, so id 0 picks bite1 to bite4 and id 1
            // below picks drink1 or drink2.
            sound = VSound.Play("bite" + UnityEngine.Random.Range(1,5));
            sound.source.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
        }
        if (id == 1)
        {
            sound = VSound.Play("drink" + UnityEngine.Random.Range(1, 3));
            sound.source.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
        }
    }

    public override void ResetObject()
    {
        // Shows the image again, since Activate hid it.
        image.gameObject.SetActive(true);
        base.ResetObject();
    }

    public void Animation()
    {
        float timeAnima = 0.5f;
        if (id == 0)
        {
            image.transform.localScale = Vector3.one;
            // StartWith(0) fires the first tick at once, and the random Delay of up to 0.5 s keeps
            // pickups that start together out of step.
            Observable.Interval(TimeSpan.FromSeconds(timeAnima))
                .TakeUntilDisable(this.gameObject)
                .StartWith(0)
                .Delay(TimeSpan.FromSeconds(UnityEngine.Random.value/2f))
                .Subscribe(_ =>
                    {
                        // Alternates squash and stretch: a width below 1 grows to 1.05–1.1,
                        // otherwise it shrinks to 0.9–0.95, and height gets 2 - x, so x 1.08 gives
                        // y 0.92.
                        float x = image.transform.localScale.x < 1 ? UnityEngine.Random.Range(1.05f, 1.1f) : UnityEngine.Random.Range(0.9f, 0.95f);
                        image.transform.DOScaleX(x, timeAnima).SetEase(Ease.InOutSine);
                        image.transform.DOScaleY(2 - x, timeAnima).SetEase(Ease.InOutSine);
                            
                    })
                .AddTo(disAnima);
        }
        if (id == 1)
        {
            // Tilt of 10 to 30 degrees with a random sign. Each 1 s tick (timeAnima * 2) rotates
            // to the mirrored angle and back as a two-loop yoyo of 0.5 s halves.
            randTempValue = UnityEngine.Random.Range(10f, 30f) * (UnityEngine.Random.value<0.5f ? 1f : -1f);
            image.transform.localRotation = Quaternion.Euler(Vector3.forward * randTempValue);
            Observable.Interval(TimeSpan.FromSeconds(timeAnima * 2))
                .TakeUntilDisable(this.gameObject)
                .StartWith(0)
                .Delay(TimeSpan.FromSeconds(UnityEngine.Random.value / 2f))
                .Subscribe(_ =>
                    {
                        image.transform.DOLocalRotate(Vector3.back * randTempValue, timeAnima)
                            .SetEase(Ease.InOutSine)
                            .SetLoops(2, LoopType.Yoyo);
                    })
                .AddTo(disAnima);
        }
    }

    public void StopAnimation()
    {
        disAnima.Clear();
    }

    private void OnDisable()
    {
        disAnima.Clear();
    }
}
