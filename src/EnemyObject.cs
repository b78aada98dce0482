/*
 * Spins an enemy's image while the inherited isActive flag is true, using a 0.1 s interval that
 * starts a short relative rotation tween on every tick. Clearing the container stops the loop. The
 * isNotDestroy flag lets an enemy ignore DestroyObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

public class EnemyObject : WorldObject
{
    [Header("Портал")]
    public CircleCollider2D collider;
    public bool isNotDestroy = false;
    CompositeDisposable disAnima;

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
    }

    public override void ResetObject()
    {
        base.ResetObject();
    }

    public void Animation()
    {
        float timeAnima = 0.1f;
        Observable.Interval(TimeSpan.FromSeconds(timeAnima))
            .TakeUntilDisable(this)
            .StartWith(0)
            .Subscribe(_ =>
            {
                // SetRelative makes each tick add another 45 degrees, so the image turns a full
                // circle every 0.8 s.
                image.transform.DOLocalRotate(Vector3.back*45, timeAnima).SetEase(Ease.Linear).SetRelative();
            })
            .AddTo(disAnima);
    }

    public void StopAnimation()
    {
        disAnima.Clear();
    }

    public override void DestroyObject()
    {
        // With isNotDestroy set, DestroyObject calls are ignored and the object stays.
        if(!isNotDestroy)
            base.DestroyObject();
    }
}
