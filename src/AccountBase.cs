/*
 * Holds per-build account settings as an asset and picks the active entry: GetAccounts matches
 * accountName against each entry's code and falls back to the first entry.
 */
using UnityEngine;
using System.Linq;

// скрипт-БД гейм-данных
public class AccountBase : ScriptableObject
{
    public string unityId;
    public string urlAppMarket = "ссылка на аппу";
    public string accountName = "LanreNor";
    /**
     0 - имя аккаунта
     1 - транслитерация
     2 - хештег
     3 - цвет картинки
     4 - есть ли к какому-либо аккаунту
     **/
    public Accounts[] accounts = {
        new Accounts("LanreNor",new string[] {"com.lanrenor.*", "LanreNor", "#lanrenor", "white", "none"})
    };

    /// <summary>
    /// Returns the first entry whose code equals accountName; with no match it logs an error and
    /// returns accounts[0], so the array must not be empty.
    /// </summary>
    public Accounts GetAccounts()
    {
        if (accounts.Any(x => x.code == accountName))
            return accounts.FirstOrDefault(x => x.code == accountName);
        else
        {
            Debug.LogError("Не заданн аккаунт");
            return accounts[0];
        }

    }
    [System.Serializable]
    public class Accounts
    {
        public string code;
        public string[] value;
        public Accounts(string code, string[] value)
        {
            this.code = code;
            this.value = value;
        }
    }
}
