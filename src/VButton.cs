/*
 * Gives UI elements a named button behaviour and publishes their clicks on one static stream,
 * onClick, which other scripts filter by nameObject and id. On enable it binds either an Image,
 * whose sprite follows state and whose presses set isPush, or a Button when no Image exists.
 * Clicks play a sound chosen by state. GetButton finds buttons by name and id through a static
 * cache.
 */
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UniRx.Triggers;
using DG.Tweening;

public class VButton : MonoBehaviour
{
	/// <summary>
	/// Cache for GetButton; entries are added only there.
	/// </summary>
	public static List<VButton> listObject = new List<VButton>();

	/// <summary>
	/// Shared by every VButton and subclass; subscribers must filter by nameObject and id.
	/// </summary>
	public static Subject<VButton> onClick = new Subject<VButton>();

	[Header( "Настройки" )]
	public string nameObject;
	public int id = 0;
	public bool isAutoChangeState = false;
	public IntReactiveProperty state = new IntReactiveProperty( 0 );

	public List<string> soundNames;
	public KeyCode key;

	[Header( "Ресурсы" )]
	public List<Sprite> sprites;

	[Header( "Параметры" )]
	public BoolReactiveProperty isPush = new BoolReactiveProperty(false);

	[HideInInspector] public Image image;
	[HideInInspector] public Button btn;
	private Color startColor;

	void OnEnable()
	{
		SetOnEnable();
	}

	/// <summary>
	/// Инициализация
	/// </summary>
	public void SetOnEnable()
	{
		// The Image lookup runs only while image is null. btn is fetched only when the object has
		// no Image, and the else branch below relies on it.
		if (image == null) {
			image = GetComponent<Image>();

			if (image)
				startColor = image.color;
			else
				btn = GetComponent<Button>();
		}

		if (image != null) {
			state.TakeUntilDisable( this )
				.Subscribe( x => {
					// A state without a matching sprite leaves the current sprite unchanged.
					if (sprites.Count > x) {
						image.sprite = sprites[x];
					}
				} );

			image.OnPointerClickAsObservable()
				.TakeUntilDisable( this )
				.Subscribe( _ => {
					// A state with no entry plays nothing, "-" mutes it, and an empty string falls
					// back to VSound.TAP_CLIP_NAME.
					if (soundNames.Count > state.Value && soundNames[state.Value] != "-") {
						VSound.Play(soundNames.Count > state.Value && soundNames[state.Value] != string.Empty ? soundNames[state.Value] : VSound.TAP_CLIP_NAME, pitch: true);
					}

					// Auto-switching buttons only advance state and do not publish onClick.
					if ( !isAutoChangeState ) {
						onClick.OnNext( this );
					} else {
						NextState();
					}
				} );

			// Only the first touch or the left mouse button sets or clears isPush.
			image.OnPointerDownAsObservable()
				.Where(e => e.pointerId == 0 || e.button == PointerEventData.InputButton.Left)
				.TakeUntilDisable( this )
				.Subscribe( _ => {
					isPush.Value = true;
				} );

			image.OnPointerUpAsObservable()
				.Where(e => e.pointerId == 0 || e.button == PointerEventData.InputButton.Left)
				.TakeUntilDisable( this )
				.Subscribe( _ => {
					isPush.Value = false;
				} );
		} else {
			btn.OnPointerClickAsObservable()
				.TakeUntilDisable( this )
				.Subscribe( _ => {
					if (soundNames.Count > state.Value && soundNames[state.Value] != "-") {
						VSound.Play(soundNames.Count > state.Value && soundNames[state.Value] != string.Empty ? soundNames[state.Value] : VSound.TAP_CLIP_NAME, pitch: true);
					}

					onClick.OnNext( this );
				} );
		}
	}

	public void NextState()
	{
		// Wraps to 0 from the last sprite index, so with two sprites state goes 0, 1, 0. A state
		// of 0 always increments, so with one sprite it also goes 0, 1, 0.
		if ( state.Value + 1 >= sprites.Count && state.Value != 0 ) {
			state.Value = 0;
		} else {
			state.Value++;
		}
	}

	/// <summary>
	/// Найти кнопку по указанному имени
	/// </summary>
	/// <param name="nameObject">Имя кнопки</param>
	public static VButton GetButton( string nameObject, int id = 0 )
	{
		// Searches the cache first, then all loaded VButton objects including inactive ones. A
		// match is cached; no match logs an error and returns null.
		var vb = listObject.FirstOrDefault( x => x.nameObject == nameObject && x.id == id );

		if ( vb == null ) {
			vb = Resources.FindObjectsOfTypeAll<VButton>().FirstOrDefault( x => x.nameObject == nameObject && x.id == id );

			if ( vb != null ) {
				listObject.Add( vb );
			} else {
				Debug.LogError( "Кнопки с именем <b>"+nameObject+"</b> не существует" );
			}
		}

		return vb;
	}
}
