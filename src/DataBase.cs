/*
 * Stores static game content as an asset: item prices, named sprite groups and per-level float
 * lists, with GetSprite resolving a sprite by group name and index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// скрипт-БД гейм-данных
public class DataBase : ScriptableObject
{
    public int coinForAds = 50;
    public List<ItemLock> lockList;
    public List<SpriteGroup> sprList;
    public List<LevelSet> levelList;

    [Serializable]
    public class ItemLock
    {
        public string nameObj;
        public int id;
        /// <summary>
        /// Setting.LoadProgress creates saved lock entries only for items whose cost is not 0.
        /// </summary>
        [Tooltip("0_Открыто -1_Закрыто рекламой 2_Закрыто монетой")]
        public int cost;

        public ItemLock(string nameObj, int id, int cost)
        {
            this.nameObj = nameObj;
            this.id = id;
            this.cost = cost;
        }
    }

    [Serializable]
    public class SpriteGroup
    {
        public string nameSpriteGroup;
        public List<Sprite> sprites;
    }

    [Serializable]
    public class LevelSet
    {
        public List<float> timeStar;
    }

    public Sprite GetSprite(string nameGroup, int id)
    {
        SpriteGroup sg = sprList.FirstOrDefault(x => x.nameSpriteGroup.Equals(nameGroup));
        if (sg == null)
        {
            Debug.LogError("<b>" + nameGroup + "</b> группа спрайтов не найдена");
            return null;
        }
        // Checks the upper bound: with 3 sprites, id 2 returns the last sprite, while id 3 logs an
        // error and yields null.
        if (sg.sprites.Count - 1 >= id)
            return sg.sprites[id];

        Debug.LogError("в группе <b>" + nameGroup + "</b> нет <b>" + id + "</b> спрайта");
        return null;
    }
}
