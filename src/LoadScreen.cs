/*
 * Shows a loading screen while the scene at indexScene loads in the background, filling
 * loadProgressImage with the load progress.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UniRx;
using System.Linq;
using UnityEngine.Advertisements;
using System;

//Инициализация сцен
public class LoadScreen : MonoBehaviour
{
    public int indexScene = 1;
    public bool isScene;
    public Image loadProgressImage;
    AsyncOperation asyncLoadScene;
    //Выбор загрузочного экрана для сцены
    public static void Load()
    {
        // FindObjectsOfTypeAll also returns inactive objects, so a hidden loading screen marked
        // isScene can be found; activating it runs OnEnable, which starts the load.
        LoadScreen ls = Resources.FindObjectsOfTypeAll<LoadScreen>().FirstOrDefault(x => x.isScene);
        if (ls != null)
            ls.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        asyncLoadScene = SceneManager.LoadSceneAsync(indexScene);
        VSound.DestroyAllSounds();
        // Both subscriptions poll the operation every frame and end when this object is disabled.
        asyncLoadScene.ObserveEveryValueChanged(x => x.progress).TakeUntilDisable(gameObject).Subscribe(x => loadProgressImage.fillAmount = x);
        asyncLoadScene.ObserveEveryValueChanged(x => x.isDone).TakeUntilDisable(gameObject).Where(b => b).Subscribe(_ =>
        {
            asyncLoadScene.allowSceneActivation = true;
        });
    }
}
