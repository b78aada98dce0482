/*
 * Wraps the UnityAndroidExtras singleton to show toasts and alert dialogs, and logs which alert
 * button the user pressed.
 */
using UnityEngine;

public class AndroidExtras : MonoBehaviour
{
  /// <summary>
  /// Handlers are attached while enabled and removed in OnDisable, so a disabled or destroyed
  /// component stops receiving button callbacks.
  /// </summary>
  void OnEnable()
  {
    UnityAndroidExtras.onAlertViewButtonClicked += this.onAlertButtonClicked;
    UnityAndroidExtras.onAlertViewNegativeButtonClicked += this.onAlertNegativeButtonClicked;
  }

  void OnDisable()
  {
    UnityAndroidExtras.onAlertViewButtonClicked -= this.onAlertButtonClicked;
    UnityAndroidExtras.onAlertViewNegativeButtonClicked -= this.onAlertNegativeButtonClicked;
  }

  // Use this for initialization
  void Start()
  {
    // Init runs once in Start, before showToast or showAlertDialog are expected to be called.
    UnityAndroidExtras.instance.Init();
  }

  // Update is called once per frame
  void Update()
  {
  }

  public void showToast(string text)
  {
    UnityAndroidExtras.instance.makeToast(text, 1);
  }

  public void showAlertDialog(string alertText, string okText)
  {
    UnityAndroidExtras.instance.alert(alertText, okText);
  }

  public void showAlertDialog(string alertText, string okText, string cancelText)
  {
    UnityAndroidExtras.instance.alert(alertText, okText, cancelText);
  }

  public void onAlertButtonClicked()
  {
    Debug.Log("positive clicked");
  }

  public void onAlertNegativeButtonClicked()
  {
    Debug.Log("negative clicked");
  }
}
