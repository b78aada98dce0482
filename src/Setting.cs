/*
 * Persistent hub that holds the content assets and the player's saved progress, loading it from
 * PlayerPrefs and saving it on pause, on quit and after each lock change. Init must run before any
 * method that reads ds, because it loads the save and binds COIN to ds.coin.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UniRx;

public class Setting : MonoBehaviour
{
    public AccountBase ab;
    public bool isScene;
    public DataBase db;
    public GameBase gb;
    public DataSave ds;

    public IntReactiveProperty COIN;

    private static Setting _inst;
    public static Setting Inst
    {
        get
        {
            // The scene-name check skips Setting objects that are assets rather than scene
            // instances.
            if (!_inst)
                _inst = Resources.FindObjectsOfTypeAll<Setting>().FirstOrDefault(x => x.gameObject.scene.name != null);
            return _inst;
        }
    }

    void Start()
    {
        if (Inst == this)
            DontDestroyOnLoad(gameObject);
        else
            Destroy(gameObject);
    }

    public void Init()
    {
        ds = LoadProgress();

        COIN.Value = ds.coin;
        // Each change to COIN is copied into ds.coin, which is the value that gets saved; AddTo
        // ties the subscription to this component's lifetime.
        COIN.Subscribe(x =>
        {
            ds.coin = COIN.Value;
        }).AddTo(this);
    }

    public DataSave LoadProgress()
    {
        if (!PlayerPrefs.HasKey("data"))
        {
            var ds = new DataSave();
            ds.coin = 0;
            ds.version = 0;

            ds.itemLockList = new List<DataSave.ItemLock>();
            foreach (var item in Inst.db.lockList)
            {
                // Only priced items (cost not 0) get an entry, which starts locked, and a repeated
                // name+id pair is added once.
                if (ds.itemLockList.All(x => x.nameObjId != item.nameObj + item.id) && item.cost != 0)
                    ds.itemLockList.Add(new DataSave.ItemLock(item.nameObj + item.id, true));
            }

            ds.levelDataList = new List<DataSave.LevelData>();
            // Creates 13 levels, indices 0 to 12, with only level 0 unlocked.
            for (int i = 0; i <= 12; i++)
            ds.levelDataList.Add(new DataSave.LevelData(-1, i != 0, 0));
            
            PlayerPrefsSerializer.Save("data", ds);
            return ds;
        }
        else
        return (DataSave)PlayerPrefsSerializer.Load("data");
    }

    public void SaveProgress()
    {
        PlayerPrefsSerializer.Save("data", ds);
    }

    void OnApplicationPause()
    {
        SaveProgress();
    }

    void OnApplicationQuit()
    {
        SaveProgress();
    }

    public bool GetSaveLockValue(string nameObjId)
    {
        // Items with no saved entry, such as free ones, read as unlocked.
        return ds.itemLockList.Any(x => x.nameObjId == nameObjId && x.isLock);
    }

    public int GetCostValue(string nameObj, int id = 0)
    {
        foreach (var item in db.lockList)
        {
            if (item.id == id && nameObj == item.nameObj)
                return item.cost;
        }
        Debug.LogWarning("Цена не найдена <b>" + nameObj + " " + id + "</b>");
        // A missing item reports cost 0, the same value an open item has.
        return 0;
    }

    public void OnLockSaveItem(string nameObjId, bool isLock = false)
    {
        // An unknown key leaves the list unchanged, but progress is still saved.
        if (ds.itemLockList.Any(x => x.nameObjId == nameObjId))
            ds.itemLockList.First(x => x.nameObjId == nameObjId).isLock = isLock;
        SaveProgress();
    }

    public void OnLockAllItem()
    {
        foreach (var item in ds.itemLockList)
            item.isLock = false;
        SaveProgress();
    }
}
