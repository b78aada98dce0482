using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Offer popup. type: 0 coins for watching an ad, 1 not enough coins (coins for an ad), 2 buy for
/// coins, 3 open for watching an ad. Callers subscribe to eventOk and add that to disPopup, which
/// is cleared when the popup closes, so a dismissed offer grants nothing.
/// </summary>
public class VAdsPopup : MonoBehaviour
{
    public static Subject<Unit> eventOk = new Subject<Unit>();
    public static CompositeDisposable disPopup = new CompositeDisposable();

    public Text messageText;
    public Text okText;
    public VButton okButton;
    public VButton closeButton;

    private int type;

    public static void Init(int type, int coin = 0, int cost = 0, int coinNow = 0)
    {
        disPopup.Clear();
        var popup = Resources.FindObjectsOfTypeAll<VAdsPopup>().First(x => x.gameObject.scene.name != null);
        popup.type = type;
        if (type == 0)
            popup.messageText.text = "+" + coin;
        else if (type == 1)
            popup.messageText.text = coinNow + " / " + cost + "\n+" + coin;
        else if (type == 2)
            popup.messageText.text = "-" + cost;
        else
            popup.messageText.text = LanguageController.GetString("video");
        popup.okText.text = LanguageController.GetString("yes");
        popup.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        VButton.onClick.TakeUntilDisable(this).Where(x => x == closeButton).Subscribe(_ => Close());
        VButton.onClick.TakeUntilDisable(this).Where(x => x == okButton).Subscribe(_ => Ok());
    }

    void Ok()
    {
        // A purchase is granted at once; an ad grants only when it was watched to the end.
        if (type == 2)
        {
            eventOk.OnNext(Unit.Default);
            Close();
        }
        else if (Advertisement.IsReady("rewardedVideo"))
        {
            Advertisement.Show("rewardedVideo", new ShowOptions
            {
                resultCallback = result =>
                {
                    if (result == ShowResult.Finished)
                        eventOk.OnNext(Unit.Default);
                    Close();
                }
            });
        }
        else
        {
            VToast.showEvent.OnNext(LanguageController.GetString("unity_failed"));
            Close();
        }
    }

    void Close()
    {
        disPopup.Clear();
        gameObject.SetActive(false);
    }
}
