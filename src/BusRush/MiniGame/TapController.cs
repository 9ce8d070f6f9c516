/*
 * Turns taps on 3D button colliders into TurnLeft or TurnRight events. On a new first touch it
 * raycasts from GUICamera, limited to this object's layer, and maps the hit collider's name to a
 * Direction.
 */
using System;
using UnityEngine;

namespace BusRush.MiniGame
{
	public class TapController : MonoBehaviour
	{
		public static event Action<Direction> ButtonDown;

		[SerializeField]
		Camera GUICamera;

		void ButtonAction(string buttonName, Vector2 position)
		{
			switch (buttonName)
			{
				case "TurnRightButton":
					ButtonDown.Invoke(Direction.TurnRight);
					break;
				case "TurnLeftButton":	
					ButtonDown.Invoke(Direction.TurnLeft);
					break;
			}
		}

		void Update()
		{
			// Nothing is cast while no one subscribes to ButtonDown.
			if (ButtonDown != null && Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					Ray ray = GUICamera.ScreenPointToRay(Input.GetTouch(0).position);

					RaycastHit hit;
					if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << gameObject.layer))
					{
						this.ButtonAction(hit.collider.name, hit.point);
					}
				}
			}
		}
	}
}
