/*
 * Exercises the game end to end through the Play base class. Every fact calls Start, some with a
 * number, then feeds Run script steps such as tap, press, release, key, touch, ink, click, move,
 * answer and wait, and checks found objects, logged lines, saved progress and shared engine state.
 * Log checks match prefixes such as "sound: ", "analytics: ", "ad shown: " and "scene loaded: ".
 * Several facts probe a timing with one wait just short of and one just past the expected moment,
 * so both sides are asserted. The facts that change Advertisement.adsOff or the UI culture set
 * them back.
 */
using System;
using System.Globalization;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// One test for each thing the game does, through the host's scenes and events.
public class JobTests : Play
{
    [Fact]
    public void MenuStartCreatesProgressStartsMusicAndShowsStartScreen()
    {
        Start();
        Assert.True(Logged("sound: music"));
        // The LoadProgress result and the live ds data are both checked: in each, only the first
        // level is open.
        var again = Setting.Inst.LoadProgress();
        Assert.False(again.levelDataList[0].isLock);
        Assert.All(again.levelDataList.Skip(1), l => Assert.True(l.isLock));
        Assert.All(Setting.Inst.ds.levelDataList.Skip(1), l => Assert.True(l.isLock));
        Assert.Equal(Vector3.one, Find("anim_start").transform.localScale);
        NoExceptions();
    }

    [Fact]
    public void PlaySlidesToLevelsWithNumbersStarsAndHiddenLocks()
    {
        Start();
        // A best time of 12 on the first level is expected to give two full stars and one empty
        // star on its card.
        Setting.Inst.ds.levelDataList[0].time = 12;
        Run("tap play", "wait 1");
        Assert.Null(Find("start"));
        var number = Find("choose0").transform.GetChild(1);
        Assert.Equal("1", number.GetComponent<Text>().text);
        Assert.Equal(new[] { "star_full", "star_full", "star_empty" }, Enumerable.Range(0, 3).Select(j => number.GetChild(j).GetComponent<Image>().sprite.name));
        // choose1 is still locked, so its number child is hidden and its image takes no pointer
        // hits.
        Assert.False(Find("choose1").transform.GetChild(1).gameObject.activeSelf);
        Assert.False(Find<Image>("choose1").raycastTarget);
        Assert.Equal(Vector3.one, Find("anim_choose").transform.localScale);
        NoExceptions();
    }

    [Fact]
    public void MoreGamesAndPolicyOpenTheirUrls()
    {
        Start();
        Run("tap more", "tap policy", "tap PolicyLink");
        Assert.True(Logged("analytics: more_games"));
        // The policy page is opened twice, once by policy and once by PolicyLink, hence the count
        // of 2.
        Assert.True(Logged("url: market://search?q=pub:LanreNor"));
        Assert.Equal(2, Count("url: https://privacy.example/policy"));
    }

    [Fact]
    public void BackButtonAndEscapeReturnToStartAndEscapeThereQuits()
    {
        Start();
        Run("tap play", "wait 1", "tap back_choose", "wait 1");
        Assert.NotNull(Find("start"));
        Assert.Null(Find("choose"));
        // Escape on the level choice returns to the start screen without quitting; only Escape on
        // the start screen quits.
        Run("tap play", "wait 1", "key Escape", "wait 1");
        Assert.NotNull(Find("start"));
        Assert.False(Engine.quit);
        Run("key Escape");
        Assert.True(Logged("quit"));
        Assert.True(Engine.quit);
    }

    [Fact]
    public void ChoosingALevelKeepsItsNumberFillsTheLoaderAndOpensScene1()
    {
        Start();
        // Level 1 and its save item are unlocked first, so that choose1 can be tapped.
        Setting.Inst.ds.levelDataList[1].isLock = false;
        Setting.Inst.OnLockSaveItem("choose1");
        Run("tap play", "wait 1", "tap choose1", "wait 0.1");
        var fill = Find<Image>("progress");
        // After a further 0.04 s the loader image is expected at 0.9, scene 1 is loaded and level
        // index 1 is the chosen one.
        Run("wait 0.04");
        Assert.Equal(0.9f, fill.fillAmount);
        Assert.True(Logged("scene loaded: 1"));
        Assert.Equal(1, Setting.Inst.gb.choose);
        Assert.Equal("Level1(Clone)", GameMode.Inst.currentLevel.name);
        NoExceptions();
    }

    [Fact]
    public void HoldingCheatFiveSecondsUnlocksEveryItem()
    {
        Start();
        // Held for 5.1 s, just past five seconds, every item lock is cleared, and a level as far
        // as choose3 can then be played.
        Run("press cheatBtn", "wait 5.1");
        Assert.All(Saved.itemLockList, i => Assert.False(i.isLock));
        Run("release cheatBtn", "tap play", "wait 1", "tap choose3", "wait 1");
        Assert.Equal("Level3(Clone)", GameMode.Inst.currentLevel.name);
    }

    [Fact]
    public void AdsButtonGivesCoinsAfterTheAdAndSavesThem()
    {
        Start();
        Run("tap ads");
        Assert.Equal("+50", Find<Text>("message").text);
        Run("tap popup_ok");
        Assert.True(Logged("ad shown: rewardedVideo"));
        Assert.Equal(50, Setting.Inst.COIN.Value);
        Assert.Equal(50, Saved.coin);
        Assert.Null(Find("Popup"));
    }

    [Fact]
    public void LevelStartSpawnsLevelMovesHeroesClosesPortalAndCountsTry()
    {
        Start(1);
        var level = GameMode.Inst.currentLevel;
        Assert.Equal("Level0(Clone)", level.name);
        Assert.Equal("Heroes", Find("hero").transform.parent.name);
        Assert.False(level.portal.isOpen.Value);
        Assert.Equal(2, level.needCollect.Value);
        Assert.Equal(1, Saved.levelDataList[0].tryCount);
        NoExceptions();
    }

    [Fact]
    public void HoldingOneRotationButtonTurnsTheLevelBothStop()
    {
        Start(1);
        var level = GameMode.Inst.levelTrans;
        Run("press rotation0", "wait 1");
        // One second with rotation0 alone turns the level 150 degrees.
        Assert.Equal(150, level.localEulerAngles.z, 1);
        Assert.True(Logged("sound: turn"));
        Run("release rotation0", "press rotation1", "wait 1", "press rotation0", "wait 1");
        // rotation1 alone for a second turns it back by 150, and with both held it stays put, so z
        // is 0 modulo 360; IEEERemainder maps 360 to 0 for the comparison.
        Assert.Equal(0, Math.IEEERemainder(level.localEulerAngles.z, 360), 1);
        Assert.False(VSound.IsPlaying("turn"));
    }

    [Fact]
    public void TimerRunsAndBarAndStarsFollowTimeStar()
    {
        Start(1);
        Assert.Equal(128, Find<Image>("star2").rectTransform.anchoredPosition.x, 1);
        // At 11 s the timer reads 11 and the bar 0.45, with star1 still full and star2 already
        // empty.
        Run("wait 11");
        Assert.Equal(11, GameMode.Inst.timer.Value, 1);
        Assert.Equal(0.45f, Find<Image>("timer").fillAmount, 2);
        Assert.Equal("star_full", Find<Image>("star1").sprite.name);
        Assert.Equal("star_empty", Find<Image>("star2").sprite.name);
    }

    [Fact]
    public void CollectingPopsItemsAndTheLastOpensThePortal()
    {
        Start(1);
        var level = GameMode.Inst.currentLevel;
        // A second touch on the same item counts for nothing: needCollect drops by one and pop and
        // bite each sound once.
        Run("touch hero collect0", "touch hero collect0");
        Assert.Equal(1, level.needCollect.Value);
        Assert.False(level.portal.isOpen.Value);
        Assert.Equal(1, Count("sound: pop"));
        Assert.Equal(1, Count("sound: bite"));
        Run("touch hero collect1");
        Assert.Equal(0, level.needCollect.Value);
        Assert.True(level.portal.isOpen.Value);
        Assert.Equal(1, Count("sound: drink"));
        Assert.True(Logged("sound: portal_clear"));
    }

    [Fact]
    public void PortalAbsorbsHeroSavesBestTimeAndNextLevelThenWinOverlay()
    {
        Start();
        ToLevel(0);
        // Once both items are taken and a second has passed, touching the portal reparents the
        // hero under it; the overlay is absent 0.9 s later and shown by 1.1 s.
        Run("touch hero collect0", "touch hero collect1", "wait 1", "touch hero portal");
        Assert.Equal("portal", Find("hero").transform.parent.name);
        Run("wait 0.9");
        Assert.Null(Find("Pause"));
        Run("wait 0.2");
        Assert.Equal("LEVEL COMPLETED!", Title);
        var saved = Saved;
        // The win saves the timer as the level's time, unlocks level 1 and its choose1 item, and
        // reports the first completion with its try count.
        Assert.Equal(GameMode.Inst.timer.Value, saved.levelDataList[0].time);
        Assert.False(saved.levelDataList[1].isLock);
        Assert.False(saved.itemLockList.Single(i => i.nameObjId == "choose1").isLock);
        Assert.True(Logged("analytics: FirstLevelCompleted level=0 tryCount=1"));
        NoExceptions();
    }

    [Fact]
    public void EnemyContactSplashesAndShowsFailedOverlayAfter2_5s()
    {
        Start(1);
        Run("touch hero enemy");
        Assert.True(Logged("sound: die"));
        Assert.NotNull(Find("inkDie(Clone)"));
        // The failed overlay appears between 2.4 s and 2.6 s after the enemy touch, has no
        // close_pause button and leaves timeScale at 0.
        Run("wait 2.4");
        Assert.Null(Find("Pause"));
        Run("wait 0.2");
        Assert.Equal("FAILED!", Title);
        Assert.Null(Find("close_pause"));
        Assert.True(Logged("sound: lose"));
        Assert.Equal(0, Time.timeScale);
        NoExceptions();
    }

    [Fact]
    public void PauseButtonAndEscapeStopTimeCloseAndEscapeResume()
    {
        Start(1);
        Run("wait 1", "tap pause");
        Assert.Equal("PAUSE", Title);
        var time = GameMode.Inst.timer.Value;
        Run("wait 1");
        Assert.Equal(time, GameMode.Inst.timer.Value);
        Run("tap close_pause");
        Assert.Null(Find("Pause"));
        Assert.Equal(1, Time.timeScale);
        // Escape in play opens the pause overlay with time stopped, and a second Escape closes it
        // and resumes play.
        Run("key Escape");
        Assert.Equal(0, Time.timeScale);
        Run("key Escape");
        Assert.Null(Find("Pause"));
        Assert.True(GameMode.Inst.isPlay.Value);
        Setting.Inst.OnLockSaveItem("choose1");
        // After next on the failed overlay, Escape opens the pause overlay in the new level.
        Run("touch hero enemy", "wait 2.6", "tap next", "key Escape", "wait 0.1");
        Assert.Equal("PAUSE", Title);
    }

    [Fact]
    public void RestartStartsTheLevelAgain()
    {
        Start(1);
        // Restart after one item brings back both items, zeroes the timer and counts a second try.
        Run("touch hero collect0", "wait 1", "tap restart");
        Assert.Equal(2, GameMode.Inst.currentLevel.needCollect.Value);
        Assert.Equal(0, GameMode.Inst.timer.Value);
        Assert.Equal(2, Saved.levelDataList[0].tryCount);
        NoExceptions();
    }

    [Fact]
    public void OverlayNextOpensNextLevelAndMenuReturnsToLevelChoice()
    {
        Start();
        ToLevel(0);
        Win();
        Run("tap next");
        Assert.Equal(1, Setting.Inst.gb.choose);
        Assert.Equal("Level1(Clone)", GameMode.Inst.currentLevel.name);
        Assert.Null(Find("Pause"));
        // menu from the pause overlay loads scene 0 and shows the level choice.
        Run("tap pause", "tap menu", "wait 0.1");
        Assert.True(Logged("scene loaded: 0"));
        Assert.NotNull(Find("choose"));
        NoExceptions();
    }

    [Fact]
    public void InkImagesFadeAndGoAndTheNextLevelCleansThem()
    {
        Start(1);
        var ink = GameMode.Inst.pathInk;
        // One ink step after the enemy touch adds one image under pathInk; 10.5 s after restart it
        // has faded and gone.
        Run("touch hero enemy", "ink 10 20");
        Assert.Equal(1, ink.childCount);
        Assert.Equal(1, Count("sound: splash"));
        Run("tap restart", "wait 10.5");
        Assert.Equal(0, ink.childCount);
        Setting.Inst.OnLockSaveItem("choose1");
        // Ink made 2.6 s before next is gone once the next level opens.
        Run("touch hero enemy", "wait 0.1", "ink 10 20", "wait 2.6", "tap next");
        Assert.Equal(0, ink.childCount);
        NoExceptions();
    }

    [Fact]
    public void LockedLevelsOpenByAdOrCoinsOrGiveCoinsForAnAdAndCanBePlayed()
    {
        Start();
        var s = Setting.Inst;
        Text Number(int i) => Find("choose" + i).transform.GetChild(1).GetComponent<Text>();
        // With 0 of 100 coins the coin lock offers 50 for an ad; popup_ok gives 50 while choose2
        // stays locked.
        Run("tap play", "wait 1", "tap choose2/coin");
        Assert.Equal("0 / 100\n+50", Find<Text>("message").text);
        Run("tap popup_ok");
        Assert.Equal(50, s.COIN.Value);
        Assert.True(s.GetSaveLockValue("choose2"));
        // A further ad brings the coins to 100, and the coin lock spends them: -100 is shown, 0 is
        // saved, number 3 appears and the coin child goes.
        Run("tap ads", "tap popup_ok", "tap choose2/coin");
        Assert.Equal("-100", Find<Text>("message").text);
        Run("tap popup_ok");
        Assert.Equal(0, Saved.coin);
        Assert.Equal("3", Number(2).text);
        Assert.Null(Find("choose2/coin"));
        // The plain lock on choose1 opens once the ad question is confirmed, showing number 2, and
        // the level can then be played.
        Run("tap choose1/lock");
        Assert.Equal("Open new element for viewing ads?", Find<Text>("message").text);
        Run("tap popup_ok");
        Assert.True(Number(1).gameObject.activeSelf);
        Assert.Equal("2", Number(1).text);
        Run("tap choose1", "wait 1");
        Assert.Equal("Level1(Clone)", GameMode.Inst.currentLevel.name);
        NoExceptions();
    }

    [Fact]
    public void SwitchesTogglePersistExcludeAndMute()
    {
        Start();
        Run("tap sound", "wait 0.1");
        // Default 1 makes a missing key read as on, so 0 proves the switch was saved off.
        Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled", 1));
        Assert.Equal("sound_off", Find<Image>("sound").sprite.name);
        Assert.True(VSound.FindVAudioSource("Back").source.mute);
        Assert.False(VSound.FindVAudioSource("music").source.mute);
        Run("tap music");
        Assert.True(VSound.FindVAudioSource("music").source.mute);
        Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled", 1));
        // Turning the camera on turns the light off and the other way round.
        VPreferences.cameraEnabled.Value = true;
        Assert.False(VPreferences.lightEnabled.Value);
        VPreferences.lightEnabled.Value = true;
        Assert.False(VPreferences.cameraEnabled.Value);
    }

    [Fact]
    public void SoundsPlayReuseStopPauseFadeAndOnlyMusicSurvivesALoad()
    {
        Start();
        var pop = VSound.Play("pop");
        // Playing pop again while it plays returns the same source unless isUnique is false; a
        // second later, once it has finished, even a non-unique play reuses it.
        Assert.Same(pop, VSound.Play("pop"));
        Assert.NotSame(pop, VSound.Play("pop", isUnique: false));
        Run("wait 1");
        Assert.Same(pop, VSound.Play("pop", isUnique: false));
        VSound.Pause("pop");
        Assert.False(VSound.IsPlaying("pop"));
        VSound.Play("turn", true);
        VSound.Stop("turn");
        Assert.False(VSound.IsPlaying("turn"));
        VSound.VolumeFade("music", 1, 1, 0);
        Run("wait 0.5");
        // Half a second into VolumeFade the music volume is near 0.5.
        Assert.Equal(0.5f, VSound.FindVAudioSource("music").source.volume, 1);
        ToLevel(0);
        // Loading a level drops the pop source while the music keeps playing.
        Assert.Null(VSound.FindVAudioSource("pop"));
        Assert.True(VSound.IsPlaying("music"));
    }

    [Fact]
    public void ToastShowsAMessageThenFades()
    {
        Start();
        VToast.showEvent.OnNext("hello");
        Run("wait 0.3");
        Assert.Equal("hello", Find("Toast").GetComponentInChildren<Text>().text);
        // The toast is fully visible at 0.3 s and faded out by 1.3 s.
        Assert.Equal(1, Find<CanvasGroup>("Toast").alpha);
        Run("wait 1");
        Assert.Equal(0, Find<CanvasGroup>("Toast").alpha);
        Start(1);
        Run("tap pause");
        // Shown while the game is paused, the toast still fades within 1.3 s.
        VToast.showEvent.OnNext("paused");
        Run("wait 1.3");
        Assert.Equal(0, Find<CanvasGroup>("Toast").alpha);
    }

    [Fact]
    public void LanguageFollowsTheSystem()
    {
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            // The stub chooses Russian when the UI culture name starts with ru; finally restores
            // the culture, so later steps see English again.
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            Start();
            Assert.Equal("Поверни\nуровень", Title);
            Assert.Equal("Да", LanguageController.GetString("yes"));
            Start(1);
            Run("tap pause");
            Assert.Equal("ПАУЗА", Title);
        }
        finally { CultureInfo.CurrentUICulture = culture; }
        Start();
        Assert.Equal("Rotate the level", Title);
        Assert.Equal("Yes", LanguageController.GetString("yes"));
        // A key with no translation comes back as the key itself.
        Assert.Equal("other", LanguageController.GetString("other"));
    }

    [Fact]
    public void AndroidExtrasToastAlertsAndButtonCallbacks()
    {
        Start();
        var extras = Object.FindObjectsOfType<AndroidExtras>().Single();
        extras.showToast("hi");
        extras.showAlertDialog("Done", "OK");
        extras.showAlertDialog("Sure?", "Yes", "No");
        Run("answer ok", "answer cancel");
        Assert.True(Logged("toast: hi"));
        Assert.True(Logged("dialog: Done [OK]"));
        Assert.True(Logged("dialog: Sure? [Yes] [No]"));
        Assert.True(Logged("log: positive clicked"));
        Assert.True(Logged("log: negative clicked"));
        // Once the object is inactive an answer no longer reaches it, so the positive count stays
        // at 1.
        extras.gameObject.SetActive(false);
        Run("answer ok");
        Assert.Equal(1, Count("log: positive clicked"));
    }

    [Fact]
    public void VideoAdsAtMostOneEvery120sAndOnlyWhenReady()
    {
        Start();
        Run("wait 1");
        var admob = AdmobController.Instance;
        // Within the first second no video ad shows; after 120 s more one call shows and an
        // immediate second call is held back.
        admob.VideoAdsShow();
        Assert.Equal(0, Count("ad shown"));
        Run("wait 120");
        admob.VideoAdsShow();
        admob.VideoAdsShow();
        Assert.Equal(1, Count("ad shown: video"));
        // With no ad ready nothing shows even past the interval, and that attempt does not restart
        // the wait: the first call once ads are back shows at once.
        Advertisement.adsOff = true;
        Run("wait 121");
        admob.VideoAdsShow();
        Advertisement.adsOff = false;
        Assert.Equal(1, Count("ad shown: video"));
        admob.VideoAdsShow();
        Assert.Equal(2, Count("ad shown: video"));
    }

    [Fact]
    public void TapOrShotOnTheTargetLeavesSplattersAMissNone()
    {
        Start(2);
        // With the stub's 1080 by 1920 screen and an orthographic size of 5, x 924 is 384 pixels
        // right of centre, 384 × 5 / 960 = 2 world units, inside the 1 to 3 range checked for the
        // two splatters.
        Run("click 924 960", "wait 0.1");
        var splats = Object.FindObjectsOfType<Splatter>();
        Assert.Equal(2, splats.Length);
        foreach (var s in splats)
        {
            Assert.Contains(s.GetComponent<SpriteRenderer>().sprite, s.sprites);
            Assert.InRange(s.transform.position.x, 1, 3);
            var z = s.transform.eulerAngles.z;
            Assert.Equal(Math.Round(z), z, 2);
        }
        // A click at centre x, 540 pixels above the middle, adds no splatter; after Shooter moves
        // 3 down, the first click adds two more.
        Run("click 540 1500", "wait 0.1");
        Assert.Equal(2, Object.FindObjectsOfType<Splatter>().Length);
        Run("move Shooter 0 -3", "click 924 960", "wait 0.1");
        Assert.Equal(4, Object.FindObjectsOfType<Splatter>().Length);
    }

    [Fact]
    public void StateAnimatorBlendsStatesAndTweensByName()
    {
        Start();
        var anim = Find("anim_start").transform;
        // State value 0 gives position (0, -200) and half scale, 1 gives the origin and full
        // scale, and 1.5 leaves the scale at one.
        VStateAnimator.SetStateValue("start", 0);
        Assert.Equal(new Vector3(0, -200), anim.localPosition);
        Assert.Equal(Vector3.one * 0.5f, anim.localScale);
        VStateAnimator.SetStateValue("start", 1);
        Assert.Equal(Vector3.zero, anim.localPosition);
        Assert.Equal(Vector3.one, anim.localScale);
        VStateAnimator.SetStateValue("start", 1.5f);
        Assert.Equal(Vector3.one, anim.localScale);
        // Half a second into PlayAnima, y is -100, halfway from -200 to 0, and by 1.1 s the tween
        // has reached the origin.
        VStateAnimator.PlayAnima("start", 1, 0, 1);
        Run("wait 0.5");
        Assert.Equal(-100, anim.localPosition.y, 1);
        Run("wait 0.6");
        Assert.Equal(Vector3.zero, anim.localPosition);
    }

    [Fact]
    public void DragThresholdScalesWithScreenDpi()
    {
        Start();
        Run("wait 0.1");
        // The stub screen's dpi of 420 is expected to raise the drag threshold from the stub
        // default of 10 to 12.
        Assert.Equal(12, Find<EventSystem>("EventSystem").pixelDragThreshold);
    }
}
