using UnityEngine;

// скрипт-БД общих значений
public class GameBase : ScriptableObject
{
    /// <summary>
    /// Held on a ScriptableObject asset, so every scene referencing it shares this value.
    /// </summary>
    public int choose;
}
