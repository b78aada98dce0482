/*
 * Binds a Button to one of the VPreferences on/off settings, chosen by type. Each click flips the
 * setting and plays a sound, and the setting's value drives the button's look. Subscriptions go
 * into a CompositeDisposable made on enable and cleared on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

public class VButtonSwitch : MonoBehaviour
{
	public enum ButtonType{
		sound = 0,
		camera,
		vibro,
		light,
		music
	}

	public ButtonType type = ButtonType.sound;
	public List<Sprite> spriteList;

	private Button btn;
	private CompositeDisposable dis;

	void OnEnable()
	{
		dis = new CompositeDisposable();
		btn = GetComponent<Button>();

		if (type == ButtonType.sound) // Sound
		{
			rxBtn( VPreferences.soundEnabled );
		}
		else if (type == ButtonType.camera) // Camera
		{
			rxBtn( VPreferences.cameraEnabled );
		}
		else if (type == ButtonType.vibro) // Vibro
		{
			rxBtn( VPreferences.vibrationEnabled );
		}
		else if (type == ButtonType.light) // Light
		{
			rxBtn( VPreferences.lightEnabled );
		}
		else if (type == ButtonType.music) // Music
		{
			rxBtn( VPreferences.musicEnabled );
		}
	}

	/// <summary>
	/// Turning the setting on plays VSound.Click, and turning it off plays "Back". With two or more
	/// sprites, index 1 shows on and index 0 shows off; otherwise the image is tinted to half
	/// brightness when off. The property emits its current value on subscribe, so the look is set
	/// right away.
	/// </summary>
	private void rxBtn(BoolReactiveProperty typeEnable)
	{
		btn.OnClickAsObservable()
			.Subscribe( _ => {
				typeEnable.Value = !typeEnable.Value;

				if (typeEnable.Value)
					VSound.Click();
				else
					VSound.Play( "Back" );
			} )
			.AddTo( dis );

		typeEnable.Subscribe( b => {				
			if (spriteList.Count > 1) {
				btn.image.sprite = this.spriteList[b ? 1 : 0];
			} else {
				btn.image.color = new Color(b ? 1f : 0.5f, b ? 1f : 0.5f, b ? 1f : 0.5f);
			}
		} )
			.AddTo( dis );
	}

	void OnDisable()
	{
		dis.Clear();
	}
}
