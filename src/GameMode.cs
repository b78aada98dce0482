/*
 * Runs a play session. OnEnable creates the per-level disposable set, outside build index 0 runs
 * ManyScene for settings and Escape handling, spawns the chosen level with SetLevel and wires the
 * input and timer streams in rx. Holding exactly one of the two rotation buttons turns levelTrans.
 * The timer advances while playing and drives the bar and two star icons against the level's
 * timeStar thresholds. SetLevel tears down existing Level and WorldObject instances, spawns
 * levels[Setting.Inst.gb.choose] and, once its isCompleted turns true, opens pause type 2 after
 * one second. Inst finds the instance lazily.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Linq;
using UniRx;
using UniRx.Triggers;

using DG.Tweening;

public class GameMode : MonoBehaviour {
    // Main
    private static GameMode _inst;

    // World prefabs
    [Header("Объекты")]
    public Transform levelTrans;
    /// <summary>
    /// Level.SetStart re-parents each HeroObject here, out of the spawned level.
    /// </summary>
    public Transform heroPath;
    
    /// <summary>
    /// Indexed by Setting.Inst.gb.choose.
    /// </summary>
    public List<Level> levels;
    public Level currentLevel;

    public Pause pause;    

    [Header("Время и Звезды")]
    public Image timerImageSlider;
    public Image star1Image;
    public Image star2Image;

    [Header("Эффекты")]
    public Transform pathInk;
    public GameObject inkDiePrefab;
    public List<Sprite> inkSprites;

    [Header("Параметры")]
    public FloatReactiveProperty timer;
    [Header("Настройки")]
    public float speedRotation = 150;

    [Header("Состояния")]
    public BoolReactiveProperty isPlay;
    /// <summary>
    /// True from level completion until pause type 2 opens one second later. Restart is ignored
    /// while it is true.
    /// </summary>
    public BoolReactiveProperty isWinNow;

    [Header("Управление и UI")]
    VButton leftBtn, rightBtn;

    // Auto
    CompositeDisposable disLevel;
    /// <summary>
    /// Set from the system language on every enable.
    /// </summary>
    public static bool isRU;

    void OnEnable() {
        // Must exist before SetLevel, which clears it.
        disLevel = new CompositeDisposable();

        isRU = Application.systemLanguage == SystemLanguage.Russian;

        // ManyScene runs its Setting.Inst.Init and Escape handler only outside build index 0.
        if (SceneManager.GetActiveScene().buildIndex != 0) {
            ManyScene();
        }

        SetLevel();
        rx();
    }

    /// <summary>
    /// Every stream ends with TakeUntilDisable and OnEnable calls rx again, so each enable holds
    /// one set of subscriptions.
    /// </summary>
    void rx() {
        // Pause
        VButton.onClick.TakeUntilDisable(this).Where(x => x.nameObject == "pause").Subscribe(_ => {
            pause.PauseOn(0);
        });

        // Restart
        VButton.onClick.TakeUntilDisable(this).Where(x => x.nameObject == "restart" && isWinNow.Value == false).Subscribe(_ => {
            SetLevel();
            // After a restart, an ad plays with a 10% chance when AdmobController is present.
            if (AdmobController.Instance!=null && UnityEngine.Random.value < 0.1f)
            {
                AdmobController.Instance.VideoAdsShow();
            }
        });
        
        Observable.EveryUpdate().TakeUntilDisable(this).Subscribe(_ => {
            // XOR rotates only when exactly one button is held. At speedRotation 150 and a 0.02 s
            // frame that is 3 degrees, with the sign set by the left button. Both held or neither
            // stops the turn sound.
            if (leftBtn.isPush.Value ^ rightBtn.isPush.Value) {
                levelTrans.Rotate(Vector3.back, speedRotation * Time.deltaTime * (leftBtn.isPush.Value ? -1 : 1));

                // Started only when not already playing, so it is not restarted every frame.
                if (!VSound.IsPlaying("turn")) {
                    VSound.Play("turn", false, true, true);
                }
            }
            else {
                VSound.Stop("turn", true);
            }
        });

        // UI Timer
        timer.TakeUntilDisable(this).Sample(TimeSpan.FromSeconds(0.05f)).StartWith(0).Subscribe(x => {
            // Sample limits redraws to one every 0.05 s, and StartWith(0) draws the full bar at
            // once.
            var db = Setting.Inst.db.levelList[Setting.Inst.gb.choose];

            // With timeStar[1] = 40 and x = 10, fill is 0.75; from 40 on it clamps to 0. Star 1
            // stays lit while x < timeStar[1], star 2 while x < timeStar[0].
            timerImageSlider.fillAmount = Mathf.Clamp01(1 - x / db.timeStar[1]);

            star1Image.sprite = Setting.Inst.db.GetSprite("star", x < db.timeStar[1] ? 1 : 0);
            star2Image.sprite = Setting.Inst.db.GetSprite("star", x < db.timeStar[0] ? 1 : 0);
        }).AddTo (this);

        Observable.EveryUpdate().TakeUntilDisable(this).Subscribe(_ => {
            if (isPlay.Value && !currentLevel.isCompleted.Value) {
                // The timer freezes while paused or after completion.
                timer.Value += Time.deltaTime;
            }
        });
    }

    /// <summary>
    /// -1 keeps the current choice, so restart replays the same level.
    /// </summary>
    public void SetLevel(int number = -1) {
        if (number != -1)
            Setting.Inst.gb.choose = number;

        timer.Value = 0;
        SetPositionStar();

        isPlay.Value = true;
        // Drops the previous level's completion subscription before the new level is built.
        disLevel.Clear();
        levelTrans.localRotation = Quaternion.identity;
        pause.gameObject.SetActive(false);
        pause.typePause.Value = 0;

        // Removes every Level and WorldObject in the scene before spawning the new one.
        foreach (var obj in FindObjectsOfType<Level>()) {
            obj.DestroyLevel();
        }

        foreach (var obj in FindObjectsOfType<WorldObject>()) {
            obj.DestroyObject();
        }


        var ob = levels[Setting.Inst.gb.choose].gameObject.spawnObj(levelTrans);
        ob.SetActive(true);
        currentLevel = ob.GetComponent<Level>();

        // Fetched again on each SetLevel, and read by the rotation loop every frame.
        leftBtn = VButton.GetButton("rotation", 0);
        rightBtn = VButton.GetButton("rotation", 1);

        // Take(1) fires once per level. disLevel cancels this on restart, and the one-second delay
        // lets the win play out before pause type 2.
        currentLevel.isCompleted.Where(b => b).Take(1).Subscribe(_ => {
                    isWinNow.Value = true;
                    Observable.Timer(TimeSpan.FromSeconds(1)).TakeUntilDisable(this).Subscribe(__ => {

                        pause.PauseOn(2);

                        isWinNow.Value = false;
                    });
                }).AddTo(disLevel);

        pathInk.SetAsLastSibling();

        // Увеличиваем счётчик попыток уровня
        if (Setting.Inst.ds.levelDataList != null && Setting.Inst.ds.levelDataList.Count > Setting.Inst.gb.choose && Setting.Inst.gb.choose != -1) {
            // Every SetLevel call, restarts included, counts as a try and is saved at once. The
            // guard skips this when choose is outside levelDataList.
            Setting.Inst.ds.levelDataList[Setting.Inst.gb.choose].tryCount += 1;
            Setting.Inst.SaveProgress();
        }

        isWinNow.Value = false;
        // The new attempt starts at normal speed whatever timeScale was before.
        Time.timeScale = 1;
    }

    public void SetPositionStar() {
        var db = Setting.Inst.db.levelList[Setting.Inst.gb.choose];
        // The marker sits at fraction 1 - timeStar[0] / timeStar[1] of 256, which is the bar's
        // fill at the moment the timer reaches timeStar[0]. With {20, 40} that is 0.5, so 128.
        star2Image.rectTransform.anchoredPosition = Vector2.right * (1 - db.timeStar[0] / db.timeStar[1]) * 256;
    }

    public void InkTimerKill(Image img, float time) {
        // After time seconds the image fades over 5 s with InQuad easing and is then destroyed.
        // Disabling its object first cancels the timer.
        Observable.Timer(TimeSpan.FromSeconds(time)).TakeUntilDisable(img.gameObject).Subscribe(_ => {
            img.DOFade(0, 5).SetEase(Ease.InQuad).OnComplete(() => {
                Destroy(img.gameObject);
            });
        });
    }

    public void InkClean() {
        pathInk.destroyAllChild();
    }

    void OnDisable() {
        // Drops the level subscription and destroys all sounds when the mode is switched off.
        disLevel.Clear();
        VSound.DestroyAllSounds();
    }

    void ManyScene() {
        Setting.Inst.Init();

        Observable.EveryUpdate().TakeUntilDisable(gameObject).Subscribe(_ => {
            // Escape works only when typePause is 0: while stopped it resumes, otherwise it opens
            // pause 0.
            if (Input.GetKeyDown(KeyCode.Escape) && pause.typePause.Value == 0) {
                if (!isPlay.Value) {
                    pause.PauseOff();
                }
                else {
                    VSound.Click();
                    pause.PauseOn(0);
                }
            }
        });
    }

    public static GameMode Inst {
        get {
            // Unity's null check also catches a destroyed instance. FindObjectsOfTypeAll includes
            // inactive objects, and the result is null if none exists.
            if (!_inst)
                _inst = Resources.FindObjectsOfTypeAll<GameMode>().FirstOrDefault();
            return _inst;
        }
    }

    void Update() {

    }
    
    
}
