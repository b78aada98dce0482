/*
 * Each frame points a line renderer at the mouse. On a left click it casts a 2D ray from this
 * object toward that point and spawns a splatter where the ray first hits the splatter layer.
 */
using UnityEngine;

public class Shooter : MonoBehaviour
{
	public Splatter splatter;
	LineRenderer lineRenderer;
	[SerializeField] LayerMask splatterLayer;

	void Awake()
	{
		lineRenderer = GetComponent<LineRenderer>();
	}

	void Update()
	{
		AimAndFire();
	}

	void AimAndFire()
	{
		Vector2 aimPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		lineRenderer.SetPosition(1, aimPoint);
		if( Input.GetMouseButtonDown( 0 ) )
		{
			var hit = Physics2D.Raycast( transform.position, aimPoint - (Vector2)transform.position, Mathf.Infinity, splatterLayer );	// Поиск вдоль луча
			if( hit )
				Instantiate( splatter, hit.point, Quaternion.identity );
		}
	}

}
