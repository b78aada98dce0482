/*
 * Shows the in-game overlay for three cases held in typePause: a pause, a failed level and a
 * completed level. PauseOn stops gameplay and scaled time, sets the icon, text, sound and a
 * possible ad for the case, then activates the object. OnEnable then resets the animated
 * transforms, wires the menu, next and close buttons and starts looping tweens. PauseOff and the
 * close button restore play and hide the overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.EventSystems;
using UniRx.Triggers;
using UnityEngine.Analytics;

public class Pause : MonoBehaviour
{
	public Image backgroundImage;
	public RectTransform mainPadRect;
	public Button nextBtn, // next level
		closeBtn;

	public Image lockNextImage;
	/// <summary>
	/// True when the level after Setting.Inst.gb.choose is not marked locked in saved data; the
	/// subscription in OnEnable hides lockNextImage while it is true.
	/// </summary>
	public BoolReactiveProperty isCanNext = new BoolReactiveProperty( false );

	public IntReactiveProperty typePause = new IntReactiveProperty(0); // 0-пауза ; 1-level failed; 2-level complite

	[Header("Анимация")]
	public Transform backAnimaTrans;
	public Image iconAnimaImage;

	public List<Sprite> icon0pauseSprites,
		icon1loseSprites,
		icon2winSprites;

	[Header("Текст")]
	public Text pauseText;

	// Use this for initialization
	void OnEnable ()
	{
		SetStart();

		// The Subject is static and shared by every VButton, so the filter on nameObject picks the
		// menu button; TakeUntilDisable drops this subscription when the overlay hides, so it is
		// not stacked again on the next enable.
		VButton.onClick // для паузы и конца игры
			.TakeUntilDisable( this )
			.Where( x => x.nameObject == "menu" )
			.Subscribe( _ => {
				SceneManager.LoadSceneAsync( 0 );
			} )
			;
		nextBtn.OnPointerClickAsObservable()
			.TakeUntilDisable( this )
			.Subscribe( _ => {
				VSound.Click();

				// An unlocked next level loads directly; otherwise an ad popup in mode 3 must be
				// accepted first. Take(1) grants the reward once, and AddTo ties the subscription
				// to the popup's disposables.
				if ( isCanNext.Value ) {
					GameMode.Inst.InkClean();
					GameMode.Inst.SetLevel( Setting.Inst.gb.choose + 1 );
				} else {
					VAdsPopup.Init( 3 );
					VAdsPopup.eventOk.Take(1).Subscribe( __ => {
						Setting.Inst.OnLockSaveItem( "choose" + (Setting.Inst.gb.choose + 1), false);
						Setting.Inst.ds.levelDataList[Setting.Inst.gb.choose + 1].isLock = false;
						Setting.Inst.SaveProgress();

						// Setting this hides lockNextImage through the isCanNext subscription, so
						// the next click loads the level.
						isCanNext.Value = true;

						Dictionary<string, object> dic = new Dictionary<string, object>();
						dic.Add( "number", Setting.Inst.gb.choose + 1 );
						Analytics.CustomEvent( "rewardLevel", dic );
					} ).AddTo( VAdsPopup.disPopup );
				}
			} )
			;
		VButton.onClick // для паузы и конца игры
			.TakeUntilDisable( this )
			.Where( x => x.nameObject == "close_pause" )
			.Where( x => typePause.Value == 0 )
			.Subscribe( _ => {
				GameMode.Inst.isPlay.Value = true;

				Time.timeScale = 1f;
				PauseOff();
			} )
			;
		isCanNext.TakeUntilDisable( this )
			.Subscribe( b => lockNextImage.gameObject.SetActive( !b ) );

		// SetUpdate(true) runs these tweens on unscaled time, so they keep moving while PauseOn
		// holds Time.timeScale at 0; the shared id "pause" lets OnDisable kill all four at once.
		backAnimaTrans.DORotate( Vector3.back * 360, 5f, RotateMode.FastBeyond360 )
			.SetId( "pause" )
			.SetEase( Ease.Linear )
			.SetLoops( -1 )
			.SetUpdate( true )
			;

		backAnimaTrans.DOScale( 1.25f, 1f )
			.SetId( "pause" )
			.SetEase( Ease.InOutSine )
			.SetLoops( -1, LoopType.Yoyo )
			.SetUpdate( true )
			;

		iconAnimaImage.transform.DORotate( Vector3.forward * 30, 0.75f, RotateMode.Fast )
			.SetId( "pause" )
			.SetEase( Ease.InOutQuad )
			.SetLoops( -1, LoopType.Yoyo )
			.SetUpdate( true )
			;

		iconAnimaImage.transform.DOScale( 0.8f, 0.85f )
			.SetId( "pause" )
			.SetEase( Ease.InOutQuad )
			.SetLoops( -1, LoopType.Yoyo )
			.SetUpdate( true )
			;
	}

	// End
	void OnDisable()
	{
		DOTween.Kill( "pause" );
	}

	// Внутренние методы

	private void SetStart()
	{
		// Sets the starting state of the next-level lock and resets rotations and scales, so the
		// looping tweens start from the same pose each time the overlay opens.
		isCanNext.Value = !Setting.Inst.GetSaveLockValue( "choose" + (Setting.Inst.gb.choose + 1) );

		// Set init values
		backAnimaTrans.localRotation = Quaternion.identity;
		iconAnimaImage.transform.localRotation = Quaternion.Euler( Vector3.back * 30 );

		backAnimaTrans.localScale = Vector3.one;
		iconAnimaImage.transform.localScale = Vector3.one;
	}

	// Public
	public void PauseOn( int typePause = 0 )
	{
		this.typePause.Value = typePause;
		GameMode.Inst.isPlay.Value = false;

		// A time scale of 0 freezes scaled gameplay time until PauseOff or the close button sets
		// it back to 1.
		Time.timeScale = 0f;

		if (typePause == 0) {
			iconAnimaImage.sprite = icon0pauseSprites[ Random.Range( 0, icon0pauseSprites.Count ) ];
			pauseText.text = GameMode.isRU ? "ПАУЗА" : "PAUSE";

			// Random.value lies in [0, 1), so an ad is attempted on about one pause in ten. A
			// failed level attempts one whenever the controller exists.
			if (AdmobController.Instance != null && Random.value < 0.1f) {
				AdmobController.Instance.VideoAdsShow();
			}
		} else if (typePause == 1) {
			iconAnimaImage.sprite = icon1loseSprites[ Random.Range( 0, icon1loseSprites.Count ) ];
			pauseText.text = GameMode.isRU ? "НЕУДАЧА!" : "FAILED!";
			VSound.Play("lose", pitch: true);

			if (AdmobController.Instance != null) {
				AdmobController.Instance.VideoAdsShow();
			}
		} else if (typePause == 2) { // Level complite
			iconAnimaImage.sprite = icon2winSprites[ Random.Range( 0, icon2winSprites.Count ) ];
			pauseText.text = GameMode.isRU ? "УРОВЕНЬ ПРОЙДЕН!" : "LEVEL COMPLETED!";
			VSound.Play("win", pitch: true);

			float t = 2f;
			// The panel starts 1200 units up and drops to y 50 in t/2 = 1 second, while the
			// background fades from alpha 0 to 0.5 over 2 seconds.
			mainPadRect.anchoredPosition = Vector3.up * 1200;
			backgroundImage.color = new Color(0, 0, 0, 0);

			backgroundImage.DOFade( 0.5f, t )
				.SetEase( Ease.OutBack )
				.SetUpdate( true )
				;

			mainPadRect.DOAnchorPosY( 50f, t / 2f )
				.SetEase( Ease.OutBack )
				.SetUpdate( true )
				;
		}

		// Activating the object runs OnEnable if it was inactive.
		gameObject.SetActive( true );
		// The next button shows only while choose is below 11: choose 0 through 10 show it, and 11
		// or more hide it.
		nextBtn.gameObject.SetActive( Setting.Inst.gb.choose < 11 );
		closeBtn.gameObject.SetActive(typePause == 0);
	}

	public void PauseOff()
	{
		GameMode.Inst.isPlay.Value = true;

		// The close handler calls this after setting the same two values itself.
		Time.timeScale = 1f;
		gameObject.SetActive( false );
	}
}
