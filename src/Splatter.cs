/*
 * Gives a spawned splat a random sprite, either a random colour or splatColor, and a random Z
 * rotation.
 */
using System.Collections.Generic;
using UnityEngine;

public class Splatter : MonoBehaviour
{
	public List<Sprite> sprites;
	SpriteRenderer spriteRenderer;
	[HideInInspector] public bool randomColor = true;
	[HideInInspector] public Color32 splatColor;

	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	void Start()
	{
		spriteRenderer.sprite = sprites[Random.Range( 0, sprites.Count )];
		// With randomColor off, Start leaves the styling to a later ApplyStyle call, which then
		// applies splatColor.
		if( randomColor )
			ApplyStyle();
	}

	public void ApplyStyle()
	{
		if( randomColor )
			spriteRenderer.color = new Color( UnityEngine.Random.Range( 0f, 1f ), UnityEngine.Random.Range( 0f, 1f ), UnityEngine.Random.Range( 0f, 1f ) );
		else
			spriteRenderer.color = splatColor;
		transform.rotation = Quaternion.Euler( 0, 0, UnityEngine.Random.Range( 0, 360 ) );
	}
}
