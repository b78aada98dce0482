/*
 * Shows a fading text toast whenever any code pushes a message into the static showEvent subject,
 * which each enabled toast subscribes to. The fades and the hide timer ignore time scale, so
 * toasts still work while the game is paused.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class VToast : MonoBehaviour {

	public CanvasGroup canvasGroup;
	public Text uiText;

	public static Subject<string> showEvent = new Subject<string>();

	public float showTime = 1;

	private float animaTime = 0.2f;

	private CompositeDisposable disTimer;

	void OnEnable()
	{
		if(canvasGroup == null)
			canvasGroup = GetComponent<CanvasGroup>();

		canvasGroup.alpha = 0;

		if(disTimer == null)
			disTimer = new CompositeDisposable();

		if(uiText == null)
			uiText = GetComponentInChildren<Text>();

		showEvent.TakeUntilDisable(this).Subscribe(Show);
	}

	void Show(string msg)
	{
		// Cancels any pending hide, so a new message is shown for the full showTime.
		disTimer.Clear();
		uiText.text = msg;
		canvasGroup.DOFade(1, animaTime).SetUpdate(true);
		Observable.Timer(TimeSpan.FromSeconds(showTime), Scheduler.MainThreadIgnoreTimeScale)
			.TakeUntilDisable(this)
			.Subscribe(_ =>
		          {
		              canvasGroup.DOFade(0, animaTime).SetUpdate(true);
		          })
			.AddTo(disTimer);
	}

}
