/*
 * Tracks a spawned level's win condition. On enable it collects the heroes (moving them under
 * GameMode.Inst.heroPath), the portal (closed) and the collectibles, and stores their counts in
 * needCollect and heroCount. Two static subjects carry collect and hero-at-portal events: collect
 * events count needCollect down and open the portal at zero, and hero events count heroCount down.
 * When heroCount reaches zero the level sets isCompleted, unlocks the next level, logs a
 * first-completion event, records the best time and saves progress.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Analytics;

public class Level : MonoBehaviour {

    // Object world
    [Header("Объекты мира")]
    public List<HeroObject> heroList;
    public List<CollectObject> collectList;

    public PortalObject portal;

    /// <summary>
    /// Static, so every enabled Level receives each event. Which GameObject is sent does not matter
    /// for the counting.
    /// </summary>
    public static Subject<GameObject> collectEvent = new Subject<GameObject>();
    public static Subject<GameObject> heroPortalEvent = new Subject<GameObject>();

    // Status
    [Header("Параметры")]
    public IntReactiveProperty needCollect;
    public IntReactiveProperty heroCount;

    // This world
    public BoolReactiveProperty isCompleted;

    void OnEnable () {
        SetStart ();
        rx ();
    }

    void SetStart () {
        // Heroes must be gathered before re-parenting; once moved they are no longer children.
        heroList = GetComponentsInChildren<HeroObject> ().ToList ();

        heroCount.Value = heroList.Count;

        foreach (var hero in heroList) {
            // Once moved, DestroyLevel no longer destroys them with the level.
            hero.transform.SetParent(GameMode.Inst.heroPath);
        }

        portal = GetComponentInChildren<PortalObject>();

        // A PortalObject under the level is required; without one, portal is null here.
        portal.isOpen.Value = false;

        collectList = GetComponentsInChildren<CollectObject> ().ToList ();

        // With zero collectibles, the x <= 0 subscription fires as soon as it subscribes and opens
        // the portal at once.
        needCollect.Value = collectList.Count;
    }

    void rx () {
        // collectEvent took victory achievements
        collectEvent.TakeUntilDisable (this).Subscribe (_ => {
            needCollect.Value -= 1;
        });

        // HeroEvent wait complete achievements
        heroPortalEvent.TakeUntilDisable (this).Subscribe (_ => {
            heroCount.Value -= 1;
        });

        // Logic win
        heroCount.TakeUntilDisable (this).Where (x => x == 0).Take (1).Subscribe (_ => {
            // Take(1) runs this once per enable. Finishing choose 3 clears the saved "choose4"
            // flag and levelDataList[4].isLock, which ShowLevels shows as level 5.
            isCompleted.Value = true;
            Setting.Inst.OnLockSaveItem("choose" + (Setting.Inst.gb.choose + 1), false);
            // Unlocks the next level; on the last level this is the 13th entry that LoadProgress
            // creates beyond the 12 levels.
            Setting.Inst.ds.levelDataList[Setting.Inst.gb.choose + 1].isLock = false;

            // Analytics First Level
            if (Setting.Inst.ds.levelDataList[Setting.Inst.gb.choose].time < 0) {
                // Checked before the time is written below, so it fires only while no completion
                // is recorded.
                Analytics.CustomEvent("FirstLevelCompleted", new Dictionary<string, object> {
                    {"level", Setting.Inst.gb.choose},
                    {"tryCount", Setting.Inst.ds.levelDataList[Setting.Inst.gb.choose].tryCount}
                });
            }

            // Запись лучшего времени
            if (GameMode.Inst.timer.Value < Setting.Inst.ds.levelDataList[Setting.Inst.gb.choose].time || Setting.Inst.ds.levelDataList[Setting.Inst.gb.choose].time < 0) {
                // Keeps the lowest time: a stored 35 and a new 28 gives 28, and a stored negative
                // accepts any time.
                Setting.Inst.ds.levelDataList[Setting.Inst.gb.choose].time = GameMode.Inst.timer.Value;
            }
            Setting.Inst.SaveProgress();
        });

        // Open portal group
        needCollect.TakeUntilDisable(this).Where(x => x <= 0).Take(1).Subscribe(_ => {
            // Fires once, when needCollect reaches zero or below.
            portal.isOpen.Value = true;
        });
    }

    public void DestroyLevel() {
        // Children still under the level go with it.
        Destroy(gameObject);
    }
}
