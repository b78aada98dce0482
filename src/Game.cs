/*
 * Runs the menu scene. Awake sets the static instance, initialises Setting, wires the button and
 * lock-button streams, and starts the music if it is not already playing. Screens live in
 * screenCanvasGroup: index 0 gets the "start" state animation, index 1 gets the "choose" animation
 * plus the level grid, and index 2 is reached from index 1 when isGameScene is false. Every screen
 * swap here goes through changeScreen, which blocks input on both groups until its transition
 * ends. ShowLevels paints one page of 12 level buttons from saved progress, and Update maps Escape
 * to back or quit.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;


public class Game : MonoBehaviour {

    // Main
    public static Game instance;
    /// <summary>
    /// When true, "play" loads the next scene through LoadScreen.Load instead of sliding to screen
    /// 1.
    /// </summary>
    public bool isNotChoose = false;

    [Header("Экраны")]
    public System.Collections.Generic.List<CanvasGroup> screenCanvasGroup;
    /// <summary>
    /// Its width is the slide distance for mode 2 in changeScreen.
    /// </summary>
    public RectTransform mainCanvasRect;

    [Header("Настройки")]
    public bool isGameScene = true;

    [Header("Уровни")]
    public IntReactiveProperty selectLevelPage;
    public System.Collections.Generic.List<Transform> levelList;

    void Awake() {
        // Last Awake wins; the field points at the most recently awakened menu.
        instance = this;

        // Must run before rxSubscribe, which can call changeScreen and ShowLevels right away, and
        // those read Setting data.
        Setting.Inst.Init();
        rxSubscribe();

        // Restores normal speed on load, so the scaled-time DOTween transitions can run.
        Time.timeScale = 1f;

        // Звук
        if (!VSound.IsPlaying("music")) {
            // Started only when absent, so reloading the menu keeps the current track going.
            VSound.VAudioSource mainMusic = VSound.Play("music", true, true, false);

            mainMusic.isMusic = true;
        }
        // Устанавливаем время ожидания экрана на неограниченное
        Screen.sleepTimeout = -1;
    }


    private void rxSubscribe() {
        // cd holds only the two cheat subscriptions, kept apart from the ones tied to this
        // object's lifetime.
        CompositeDisposable cd = new CompositeDisposable();
        if (GameObject.Find("cheatBtn")) {
            var cheatImage = GameObject.Find("cheatBtn").GetComponent<Image>();
            // Delay fires OnLockAllItem five seconds after a press, unless a pointer-up clears cd
            // first and disposes the pending call.
            cheatImage.OnPointerDownAsObservable().Delay(TimeSpan.FromSeconds(5)).Subscribe(__ => {

                Setting.Inst.OnLockAllItem();
            }).AddTo(cd);

            cheatImage.OnPointerUpAsObservable().Subscribe(_ => {
                cd.Clear();
            }).AddTo(cd);
        }


        // Button Play/More/Back
        VButton.onClick.Where(x => x.nameObject == "play").Subscribe(_ => {
            // Slides from screen 0 to screen 1, or skips the chooser when isNotChoose is set.
            if (!isNotChoose)
                changeScreen(screenCanvasGroup[1], screenCanvasGroup[0], 2);
            else
                LoadScreen.Load();
        }).AddTo(this);
        
        VButton.onClick.Where(x => x.nameObject == "more").Subscribe(_ => {
            Analytics.CustomEvent("more_games");
            // The store search is built from the second entry of the accounts list.
            Application.OpenURL("market://search?q=pub:" + Setting.Inst.ab.GetAccounts().value[1]);
        }).AddTo(this);
        
        VButton.onClick.Where(x => x.nameObject == "policy").Subscribe(_ => {
            // Opens the fifth entry of the same accounts list.
            Application.OpenURL(Setting.Inst.ab.GetAccounts().value[4]);
        }).AddTo(this);

        VButton.onClick.Where(x => x.nameObject == "back_choose").Subscribe(_ => {
            // back_choose returns from screen 1 to 0 and back_play from screen 2 to 0, each
            // sliding in the reverse direction.
            changeScreen(screenCanvasGroup[0], screenCanvasGroup[1], 2);
        }).AddTo(this);

        VButton.onClick.Where(x => x.nameObject == "back_play").Subscribe(_ => {
            changeScreen(screenCanvasGroup[0], screenCanvasGroup[2], 2);
        }).AddTo(this);

        // Выбор Уровня
        VButtonLock.onClickLockButton.Where(x => x.nameObject == "choose").Subscribe(x => {
            // Передаём номер уровня
            Setting.Inst.gb.choose = x.id;
            // Outside the game scene, choosing a level moves on to screen 2 instead of loading.
            if (!isGameScene) {
                changeScreen(screenCanvasGroup[2], screenCanvasGroup[1], 2);
            }
            else {
                VSound.Click();
                // The load waits 0.1 s after the click sound is triggered.
                Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(_ => LoadScreen.Load());
            }
        }).AddTo(this);

        // A level opened on its button is shown at once.
        foreach (var level in levelList)
            level.GetComponent<VButtonLock>().numLock.Where(x => x == 0).Subscribe(_ => ShowLevels()).AddTo(this);

        // Time.time counts from application start, so any menu load more than two seconds in
        // switches straight to screen 1 at once (mode 0).
        if (Time.time > 2) {
            changeScreen(screenCanvasGroup[1], screenCanvasGroup[0]);
        }
    }

    /// <summary>
    /// Both groups stay non-interactable until the transition ends: at once in mode 0, or after the
    /// 0.3 s timer in modes 1 and 2. Update checks interactable, so Escape is ignored during a
    /// slide.
    /// </summary>
    public void changeScreen(CanvasGroup show, CanvasGroup hide, int mode = 0) {
        // mode 0 = switch
        // mode 1 = alpha
        // mode 2 = move

        hide.interactable = false;
        show.interactable = false;

        // Resets any alpha left at 0 by an earlier mode-1 fade-out, so modes 0 and 2 show a
        // visible screen.
        show.alpha = 1;

        switch (mode) {
            case 0: hide.gameObject.SetActive(false);
                show.gameObject.SetActive(true);

                hide.interactable = true;
                show.interactable = true;

                break;
            // Crossfade: show starts transparent, and both fades and the timer share the same 0.3
            // s.
            case 1: show.alpha = 0;
                show.gameObject.SetActive(true);

                show.DOFade(1, 0.3f);
                hide.DOFade(0, 0.3f);

                Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ => {
                    hide.gameObject.SetActive(false);

                    hide.interactable = true;
                    show.interactable = true;
                });

                break;
            case 2:
                // Direction comes from list order. Showing index 1 over index 0 gives 1 > 0, so
                // show enters from +width and hide leaves toward -width. Going from 1 back to 0
                // reverses both.
                bool mode2 = screenCanvasGroup.FindIndex(x => x == show) > screenCanvasGroup.FindIndex(x => x == hide);

                show.transform.localPosition = new Vector3(mainCanvasRect.rect.width * (mode2 ? 1 : -1), 0);
                show.gameObject.SetActive (true);

                show.transform.DOLocalMoveX(0, 0.3f);
                hide.transform.DOLocalMoveX(-mainCanvasRect.rect.width * (mode2 ? 1 : -1), 0.3f);

                Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ => {
                    hide.gameObject.SetActive(false);
                    // After it is hidden, the group goes back to the centre so it rests at zero
                    // next time.
                    hide.transform.localPosition = Vector3.zero;

                    hide.interactable = true;
                    show.interactable = true;
                });

                break;
        }

        // The screen's state animation is reset to 0, then played once the 0.3 s transition has
        // finished.
        if (show == screenCanvasGroup[0]) {

            VStateAnimator.SetStateValue("start", 0);
            
            Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ => {
                VStateAnimator.PlayAnima("start", 0.3f, 0, 1);
            });
        }

        if (show == screenCanvasGroup[1]) {

            VStateAnimator.SetStateValue("choose", 0);

            Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ => {
                VStateAnimator.PlayAnima("choose", 0.3f, 0, 1);
            });

            // The grid is repainted on every visit to screen 1, so new unlocks and times show up.
            ShowLevels();
        }
    }

    void ShowLevels() {
        // Page 1, for example, covers i = 12 to 23, shown as levels 13 to 24.
        for (int i = 12 * selectLevelPage.Value; i < 12 * selectLevelPage.Value + 12; i++) {
            Text numberText = levelList[i].GetChild(1).GetComponent<Text>();
            Image lvlBtn = levelList[i].GetComponent<Image>();

            // Locked levels hide their number and stop catching taps; an ad or a purchase opens
            // the level's "choose" item instead.
            if (Setting.Inst.ds.levelDataList[i].isLock && Setting.Inst.GetSaveLockValue("choose" + i)) {
                // Reached only when both the level data's isLock and the saved "choose" + i flag
                // are set; if either is cleared, the level shows as open.
                numberText.gameObject.SetActive(false);
                lvlBtn.raycastTarget = false;
            }
            else {
                numberText.gameObject.SetActive(true);
                lvlBtn.raycastTarget = true;
                // Numbers shown are 1-based: index 0 displays "1".
                numberText.text = (i + 1).ToString();

                // Stars are the children of the number text. A negative time means no recorded
                // completion. Child 0 lights for any recorded time, child 1 when time ≤
                // timeStar[1], and child 2 when time ≤ timeStar[0]. With timeStar {20, 40} and
                // time 30, stars 0 and 1 light and star 2 stays dark.
                for (int j = 0; j < numberText.transform.childCount; j++) {
                    var starImage = numberText.transform.GetChild(j).GetComponent<Image>();
                    
                    if (j == 0) 
                        starImage.sprite = Setting.Inst.db.GetSprite("star", Setting.Inst.ds.levelDataList[i].time < 0 ? 0 : 1);

                    if (j == 1)
                        starImage.sprite = Setting.Inst.db.GetSprite("star", Setting.Inst.ds.levelDataList[i].time > Setting.Inst.db.levelList[i].timeStar[1] || Setting.Inst.ds.levelDataList[i].time < 0 ? 0 : 1);

                    if (j == 2)
                        starImage.sprite = Setting.Inst.db.GetSprite("star", Setting.Inst.ds.levelDataList[i].time > Setting.Inst.db.levelList[i].timeStar[0] || Setting.Inst.ds.levelDataList[i].time < 0 ? 0 : 1);
                }
            }
        }
    }

    public void btnShowAds()
    {
        VSound.Click();

        // Opens the ad popup offering coinForAds coins.
        VAdsPopup.Init(0, Setting.Inst.db.coinForAds, 0, 0);

        // Take(1) credits the coins at most once per call, then saves. AddTo ties the subscription
        // to VAdsPopup.disPopup.
        VAdsPopup.eventOk.Take(1).Subscribe (_ => {
            Setting.Inst.COIN.Value += Setting.Inst.db.coinForAds;
            Setting.Inst.SaveProgress();
        }).AddTo (VAdsPopup.disPopup);
    }

    void Update () {

        // From screen 0, Escape quits. From screen 1 or 2, it slides back to 0, but only while
        // that screen is interactable. Mode 2 activates screen 0 immediately, so the second check
        // then sees it active and one press starts at most one transition.
        if (Input.GetKeyDown (KeyCode.Escape)) {
            if (screenCanvasGroup[0].gameObject.activeSelf)
                Application.Quit ();

            if (!screenCanvasGroup[0].gameObject.activeSelf && screenCanvasGroup[1].gameObject.activeSelf && screenCanvasGroup[1].interactable) {
                VSound.Click ();
                changeScreen(screenCanvasGroup[0], screenCanvasGroup[1], 2);
            }

            if (!screenCanvasGroup[0].gameObject.activeSelf && screenCanvasGroup[2].gameObject.activeSelf && screenCanvasGroup[2].interactable) {
                VSound.Click ();
                changeScreen(screenCanvasGroup[0], screenCanvasGroup[2], 2);
            }
        }
        
    }

    [ContextMenu("Очистить Prefs")]
    void deletePrefs() {
        // Editor context-menu action that wipes every PlayerPrefs key, saved progress included.
        PlayerPrefs.DeleteAll();
    }
}
