// Stand-in for the UnityAndroidExtras Android plugin (native toasts and alert dialogs): prints what the player would see.
// It is compiled into the game's assembly, beside the project's IAlertViewListener that it implements.
using System;
using UnityEngine;

public class UnityAndroidExtras : IAlertViewListener
{
	public static UnityAndroidExtras instance = new UnityAndroidExtras();
	public static event Action onAlertViewButtonClicked, onAlertViewNegativeButtonClicked;

	public void Init() { }

	public void makeToast(string text, int duration) => Engine.Log("toast: " + text);

	public void alert(string alertText, string okText) => Engine.Log("dialog: " + alertText + " [" + okText + "]");

	public void alert(string alertText, string okText, string cancelText) =>
		Engine.Log("dialog: " + alertText + " [" + okText + "] [" + cancelText + "]");

	public void onAlertButtonClicked(string s) => onAlertViewButtonClicked?.Invoke();

	public void onAlertNegativeButtonClicked(string s) => onAlertViewNegativeButtonClicked?.Invoke();
}
