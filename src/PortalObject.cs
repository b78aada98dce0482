/*
 * Animates a portal with DOTween loops timed by UniRx: the main image spins while isActive is
 * true, and the ink images puff outward again and again while isOpen is false. Both reactive
 * properties emit their current value when subscribed, so OnEnable starts the matching loop at
 * once. Setting isOpen to true stops the puffs and blows the ink away over one second.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PortalObject : WorldObject
{
	[Header("Портал")] public CircleCollider2D collider;
	public List<Image> inkImageList;

	[Header("Состояния")] public BoolReactiveProperty isOpen;
	private CompositeDisposable disAnima;
	private CompositeDisposable disInkAnima;
	private List<Sequence> inkSeqList;

	private void OnEnable()
	{
		disAnima = new CompositeDisposable();
		disInkAnima = new CompositeDisposable();

		isActive
			.TakeUntilDisable(this)
			.Subscribe(b =>
			{
				if (b)
					Animation();
				else
					StopAnimation();
			});

		isOpen
			.TakeUntilDisable(this)
			.Subscribe(b =>
			{
				if (b)
				{
					disInkAnima.Clear();

					float t = 1;
					VSound.Play("portal_clear");
					for (int i = 0; i < inkSeqList.Count; i++)
					{
						if (inkSeqList[i] != null) inkSeqList[i].Kill();
						// Each ink image fades out over t = 1 second while turning a further -360
						// to -720 degrees around Z.
						inkSeqList[i].Join(inkImageList[i].DOFade(0, t).SetEase(Ease.InBack));
						inkSeqList[i].Join(inkImageList[i].transform
							.DOLocalRotate(Vector3.forward * Random.Range(-720f, -360f), t)
							.SetRelative().SetEase(Ease.InQuad));
					}
				}
				else
				{
					inkSeqList = new List<Sequence>();
					for (int i = 0; i < inkImageList.Count; i++)
						inkSeqList.Add(DOTween.Sequence());

					for (int i = 0; i < inkImageList.Count; i++)
					{
						// Periods are staggered per image, for example 1.5 s for index 0 and 1.7 s
						// for index 2, so the puffs drift out of step.
						float timeAnima = 1.5f + 0.1f * i;
						int ii = i;
						Observable.Interval(TimeSpan.FromSeconds(timeAnima))
							.TakeUntilDisable(this)
							.StartWith(0)
							.Subscribe(_ =>
							{
								// Each tick puts the image back at the centre, at full size and
								// opaque. The puff tween lasts as long as the interval, so one
								// puff ends just as the next begins.
								inkImageList[ii].transform.localPosition = Vector3.zero;
								inkImageList[ii].transform.localScale = Vector3.one;
								inkImageList[ii].color = Color.white;

								inkSeqList[ii] = DOTween.Sequence();
								// The drift target is random within a tenth of mainRect's size,
								// for example ±20 units on a rect 200 units wide.
								inkSeqList[ii].Append(inkImageList[ii].transform
									.DOLocalMove(Vector3.right * Random.Range(-mainRect.rect.width / 10, mainRect.rect.width / 10)
									             + Vector3.up * Random.Range(-mainRect.rect.height / 10, mainRect.rect.height / 10), timeAnima)
									.SetEase(Ease.InQuad));
								inkSeqList[ii].Join(inkImageList[ii].transform
									.DOScale(3f, timeAnima)
									.SetEase(Ease.OutQuart));
								inkSeqList[ii].Join(inkImageList[ii].DOFade(0, timeAnima)
									.SetEase(Ease.InQuart));
								inkSeqList[ii].Join(inkImageList[ii].transform
									.DOLocalRotate(Vector3.forward * Random.Range(-180f, 180f), timeAnima)
									.SetEase(Ease.Linear).SetRelative());
							})
							.AddTo(disInkAnima);
					}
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

	// Анимация ==========================================================================================	
	public void Animation()
	{
		float timeAnima = 0.5f;
		// Each 0.5 s tick adds a relative 9 degree turn that lasts 0.5 s, which gives a steady
		// spin of 18 degrees per second.
		Observable.Interval(TimeSpan.FromSeconds(timeAnima))
			.TakeUntilDisable(this)
			.StartWith(0)
			.Subscribe(_ =>
			{
				image.transform
					.DOLocalRotate(Vector3.back * 9f, timeAnima)
					.SetEase(Ease.Linear).SetRelative();
			})
			.AddTo(disAnima);
	}

	public void StopAnimation()
	{
		disAnima.Clear();
	}

	void OnDisable()
	{
		StopAnimation();
	}
}
