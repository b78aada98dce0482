/*
 * Base for level objects. Start records the rect's pose and marks the object active. Activate
 * disables every child 2D collider and clears isActive. ResetObject tweens the rect back to the
 * recorded pose over one second and sets isActive again, which subclasses can observe.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public abstract class WorldObject : MonoBehaviour
{
	public enum Type
	{
		platform = 0,
		collect = 1,
		enemy = 2,
		portal = 3,
		hero = 4
	}

	public Type type;

	[Header("Объекты")] public RectTransform mainRect;
	public Image image;

	[Header("Состояние")] public BoolReactiveProperty isActive;
	private Vector3 startPos;
	private Vector3 startRot;
	private Vector3 startScale;

	private void Start()
	{
		isActive.Value = true;

		// The pose is recorded in Start, so ResetObject returns to the pose the rect had at that
		// moment.
		startPos = mainRect.localPosition;
		startRot = mainRect.localRotation.eulerAngles;
		startScale = mainRect.localScale;
	}

	public virtual void Activate()
	{
		Collider2D[] colliderList = gameObject.GetComponentsInChildren<Collider2D>();
		foreach (Collider2D c in colliderList)
			c.enabled = false;

		isActive.Value = false;
	}

	public virtual void ResetObject()
	{
		float t = 1f;
		mainRect.DOLocalMove(startPos, t);
		mainRect.DOLocalRotate(startRot, t);
		mainRect.DOScale(startScale, t);
		isActive.Value = true;
	}

	public virtual void DestroyObject()
	{
		Destroy(gameObject);
	}
}
