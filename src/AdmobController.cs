/*
 * Keeps one persistent ad controller across scenes and shows a Unity Ads video at most once per
 * 120 seconds of accumulated time.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class AdmobController : MonoBehaviour
{
    public static AdmobController Instance;
    [SerializeField] private float timerAds;
    // Use this for initialization
    void Start ()
    {
        if(Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);
        
    }

    public void VideoAdsShow()
    {
        var placementId = "video";
        // The timer resets only after a video is shown, so a placement that is not ready leaves it
        // counting.
        if( timerAds >= 120f && Advertisement.IsReady(placementId))
        {
          Advertisement.Show(placementId);
            timerAds = 0;
        }
    }

    void Update()
    {
       timerAds += Time.deltaTime;
    }
}
