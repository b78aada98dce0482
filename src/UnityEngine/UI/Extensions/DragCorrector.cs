/*
 * Sets the EventSystem drag threshold in pixels in proportion to screen dpi.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	[RequireComponent(typeof(EventSystem))]
	[AddComponentMenu("UI/Extensions/DragCorrector")]
	public class DragCorrector : MonoBehaviour {
		public int baseTH = 6;
		public int basePPI = 210;
		public int dragTH;
		void Start () {

			// Uses integer math: at 420 dpi, 6 * 420 / 210 gives 12 pixels.
			dragTH = baseTH * (int)Screen.dpi / basePPI;
			EventSystem es = GetComponent<EventSystem>();
			if (es)
				es.pixelDragThreshold = dragTH;
		}
	}
}
