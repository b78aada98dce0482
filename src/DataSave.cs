/*
 * Serializable player progress that Setting creates, loads and writes through
 * PlayerPrefsSerializer under the key "data".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Класс прогресса
[Serializable]
public class DataSave
{
    public int coin;
    public List<ItemLock> itemLockList;
    public int version = 0;
    public List<LevelData> levelDataList;

    [Serializable]
    public class ItemLock
    {
        /// <summary>
        /// The key is nameObj concatenated with id, so "hat" and 2 give "hat2".
        /// </summary>
        public string nameObjId;
        public bool isLock;
        public ItemLock(string nameObjId, bool isLock)
        {
            this.nameObjId = nameObjId;
            this.isLock = isLock;
        }
    }
    [Serializable]
    public class LevelData
    {
        /// <summary>
        /// New saves start each level with time -1 and tryCount 0.
        /// </summary>
        public float time;
        public bool isLock;
        public int tryCount;
        public LevelData(float time, bool isLock, int tryCount)
        {
            this.time = time;
            this.isLock = isLock;
            this.tryCount = tryCount;
        }
    }
}
