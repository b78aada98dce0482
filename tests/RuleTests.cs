/*
 * Checks saving, locking, ads, level timing, death and lookup fallbacks by driving the host with
 * event strings and then asserting on Setting state, scene objects, the saved DataSave and engine
 * log lines. Each test begins with Start, so the tests do not share game state. They run one at a
 * time because the host, the engine log and preferences are static.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The rules, branches and error paths that the jobs rest on.
public class RuleTests : Play
{
    [Fact]
    public void Progress_RoundTripsThroughSettingAndSurvivesAMenuLoad()
    {
        Start();
        var s = Setting.Inst;
        var before = s.ds;
        s.COIN.Value = 7;
        s.ds.version = 3;
        s.ds.levelDataList[3] = new DataSave.LevelData(42.5f, false, 4);
        s.OnLockSaveItem("choose2");
        Run("tap play", "wait 1", "tap back_choose", "wait 1");
        // Reloading the menu builds a new save object, so the NotSame check proves the values
        // below came back through storage rather than from memory.
        Engine.LoadScene(0);
        var ds = Setting.Inst.ds;
        Assert.NotSame(before, ds);
        Assert.Equal((7, 3, 13), (ds.coin, ds.version, ds.levelDataList.Count));
        Assert.Equal((42.5f, false, 4), (ds.levelDataList[3].time, ds.levelDataList[3].isLock, ds.levelDataList[3].tryCount));
        // Level 4 was never touched and keeps the defaults: time -1, locked, no tries.
        Assert.Equal((-1f, true, 0), (ds.levelDataList[4].time, ds.levelDataList[4].isLock, ds.levelDataList[4].tryCount));
        // Only the item unlocked through OnLockSaveItem("choose2") reads as unlocked.
        Assert.Equal(new[] { true, false, true }, ds.itemLockList.Take(3).Select(i => i.isLock));
        Assert.DoesNotContain(Engine.log, l => l.StartsWith("analytics"));
    }

    [Fact]
    public void LevelChoice_ALockedLevelTakesNoTap()
    {
        Start();
        Run("tap play", "wait 1", "tap choose3", "wait 1");
        Assert.True(Logged("choose3 takes no taps"));
        Assert.Null(Find("Popup"));
        Assert.False(Logged("scene loaded: 1"));
    }

    [Fact]
    public void Cheat_ReleasedBeforeFiveSecondsDoesNothing()
    {
        Start();
        // The first hold lasts 4.9 seconds, just under the five-second threshold named in the
        // test.
        Run("press cheatBtn", "wait 4.9", "release cheatBtn", "wait 1", "press cheatBtn", "wait 5.1");
        Assert.All(Saved.itemLockList, i => Assert.True(i.isLock));
    }

    [Fact]
    public void Popup_GrantsNothingWhenClosedOrWhenNoAdIsReady()
    {
        Start();
        Run("tap ads", "tap popup_close");
        Assert.Null(Find("Popup"));
        // Pushing ok after the popup has closed must still grant no coins.
        VAdsPopup.eventOk.OnNext(Unit.Default);
        Assert.Equal(0, Setting.Inst.COIN.Value);
        // With ads off, ok shows the failure toast instead of a rewarded video.
        Advertisement.adsOff = true;
        Run("tap ads", "tap popup_ok", "wait 0.3");
        Assert.Equal(0, Setting.Inst.COIN.Value);
        Assert.Equal("Failed to load the video. Check internet connection", Find("Toast").GetComponentInChildren<Text>().text);
        Assert.False(Logged("ad shown: rewardedVideo"));
    }

    [Fact]
    public void Win_KeepsOnlyTheBestTimeAndReportsTheFirstCompletionOnce()
    {
        Start(1);
        Run("wait 2");
        Win();
        Run("tap restart", "wait 0.5");
        Win();
        // The first win came after a 2-second wait. This win came 0.5 seconds after restart,
        // because touches take no time, so the best time is about 0.5.
        var best = Saved.levelDataList[0].time;
        Assert.InRange(best, 0.5f, 0.6f);
        // A 3-second run is slower, so the stored best stays as it was. Three plays give tryCount
        // 3.
        Run("tap restart", "wait 3");
        Win();
        Assert.Equal(best, Saved.levelDataList[0].time);
        Assert.Equal(1, Count("analytics: FirstLevelCompleted"));
        Assert.Equal(3, Saved.levelDataList[0].tryCount);
    }

    [Fact]
    public void Win_RestartIsIgnoredUntilTheOverlayShows()
    {
        Start(1);
        // Restart is tapped before the 1.1-second overlay delay, so the level stays completed.
        Run("touch hero collect0", "touch hero collect1", "touch hero portal", "tap restart");
        Assert.True(GameMode.Inst.currentLevel.isCompleted.Value);
        Run("wait 1.1");
        Assert.Equal("LEVEL COMPLETED!", Title);
    }

    [Fact]
    public void Portal_TakesTheHeroOnlyWhenEverythingIsCollected()
    {
        Start(1);
        // Only one pickup is collected, so the hero stays under "Heroes" and the count stays at 1.
        Run("touch hero collect0", "touch hero portal");
        Assert.Equal("Heroes", Find("hero").transform.parent.name);
        Assert.Equal(1, GameMode.Inst.currentLevel.heroCount.Value);
    }

    [Fact]
    public void Death_FallingBelowTheFloorKillsOnce()
    {
        Start(1);
        // -600 stays above the kill line. -700 kills, and the later -800 must not kill a second
        // time.
        Run("move hero 0 -600", "wait 0.1");
        Assert.False(Logged("sound: die"));
        Run("move hero 0 -700", "wait 0.1", "move hero 0 -800", "wait 2.5");
        Assert.Equal(1, Count("sound: die"));
        Assert.Equal("FAILED!", Title);
        // Escape on the failure overlay leaves it showing.
        Run("key Escape");
        Assert.Equal("FAILED!", Title);
    }

    [Fact]
    public void Next_LockedOffersAnAdThatUnlocksItAndTheLastLevelHasNone()
    {
        Start(1);
        // Touching the enemy fails level 0. The overlay shows a lock because level 1 is still
        // locked.
        Run("touch hero enemy", "wait 2.6");
        Assert.NotNull(Find("lock"));
        Run("tap next");
        Assert.Equal("Open new element for viewing ads?", Find<Text>("message").text);
        Run("tap popup_ok");
        Assert.False(Saved.levelDataList[1].isLock);
        Assert.Null(Find("lock"));
        Assert.True(Logged("analytics: rewardLevel number=1"));
        // Jumping straight to level 11 and winning must show the overlay without a next button.
        GameMode.Inst.SetLevel(11);
        Run("wait 0.1");
        Win();
        Assert.Equal("LEVEL COMPLETED!", Title);
        Assert.Null(Find("next"));
    }

    [Fact]
    public void Menu_ReloadKeepsOneSettingAndOneAdController()
    {
        Start();
        var setting = Setting.Inst;
        var admob = AdmobController.Instance;
        ToLevel(0);
        Run("tap pause", "tap menu", "wait 0.1");
        Assert.Same(setting, Setting.Inst);
        Assert.Same(admob, AdmobController.Instance);
        Assert.Single(Object.FindObjectsOfType<Setting>());
        Assert.Single(Object.FindObjectsOfType<AdmobController>());
        // The menu reload must not start the music a second time.
        Assert.Equal(1, Count("sound: music"));
    }

    [Fact]
    public void Lookups_UnknownNamesFallBackWithALog()
    {
        Start();
        var s = Setting.Inst;
        Assert.Null(s.db.GetSprite("star", 2));
        Assert.Null(s.db.GetSprite("moon", 0));
        Assert.Equal(0, s.GetCostValue("hat", 1));
        s.ab.accountName = "nobody";
        Assert.Equal("LanreNor", s.ab.GetAccounts().code);
        // The two sprite misses and the account fallback give three errors. The cost miss logs a
        // warning instead.
        Assert.Equal(3, Count("error: "));
        Assert.True(Logged("warning: Цена не найдена <b>hat 1</b>"));
    }
}
