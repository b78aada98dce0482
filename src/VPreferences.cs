/*
 * Exposes app-wide toggles as static reactive properties that load from PlayerPrefs and write back
 * to it, and keeps camera and light from both being on.
 */
using System;
using UnityEngine;
using UniRx;
using System.Linq;

public class VPreferences {
	
	public static BoolReactiveProperty soundEnabled = new BoolReactiveProperty(true);
	public static BoolReactiveProperty musicEnabled = new BoolReactiveProperty(true);
	public static BoolReactiveProperty vibrationEnabled = new BoolReactiveProperty(true);

	public static BoolReactiveProperty cameraEnabled = new BoolReactiveProperty(false);
	public static BoolReactiveProperty lightEnabled = new BoolReactiveProperty(true);

	static VPreferences() {
		// Subscribing runs the DoOnSubscribe action first, loading the stored value (default 1,
		// meaning on); each later value, including the current one, is then written back as 1 or
		// 0.
		soundEnabled.DoOnSubscribe (() => soundEnabled.Value = PlayerPrefs.GetInt ("SoundEnabled", 1)>0).Select(b=>b?1:0).Subscribe (i => PlayerPrefs.SetInt("SoundEnabled", i));
		musicEnabled.DoOnSubscribe (()=>musicEnabled.Value = PlayerPrefs.GetInt ("MusicEnabled", 1)>0).Select(b=>b?1:0).Subscribe (i => PlayerPrefs.SetInt("MusicEnabled", i));
		vibrationEnabled.DoOnSubscribe (()=>vibrationEnabled.Value = PlayerPrefs.GetInt ("VibrationEnabled", 1) > 0).Select(b=>b?1:0).Subscribe (i=>PlayerPrefs.SetInt("VibrationEnabled", i));
		// Turning camera on clears light, and turning light on clears camera; setting camera to
		// true stores 1 and flips light to false.
		cameraEnabled.DoOnSubscribe (()=>cameraEnabled.Value = PlayerPrefs.GetInt ("CameraEnabled", 0) > 0).Select(b=>b?1:0).Subscribe(i => {PlayerPrefs.SetInt("CameraEnabled", i); lightEnabled.Value &= !cameraEnabled.Value;});
		lightEnabled.DoOnSubscribe (()=>lightEnabled.Value = PlayerPrefs.GetInt ("LightEnabled", 1) > 0).Select(b=>b?1:0).Subscribe(i => {PlayerPrefs.SetInt("LightEnabled", i); cameraEnabled.Value &= !lightEnabled.Value;});
	}

}
