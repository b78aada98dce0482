/*
 * On a left click, casts a camera ray through the cursor and spawns a splatter where it meets a 2D
 * collider on the splatter layer.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashOnTap : MonoBehaviour
{
	public Splatter splatter;
	[SerializeField] LayerMask splatterLayer;

	void Start()
	{

	}

	void Update()
	{
		Tap();
	}

	void Tap()
	{
		if( Input.GetMouseButtonDown( 0 ) )
		{
			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );		// Луч
			var hit = Physics2D.GetRayIntersection( ray, Mathf.Infinity, splatterLayer );	// Поиск на том, куда указывает луч
			if( hit.collider != null )
				Instantiate( splatter, hit.point, Quaternion.identity );
		}
	}

}
