/*
 * Turns the first finger on screen and the Escape key into static events that other code
 * subscribes to. Each frame, Update reads the phase of touch 0. When a touch begins, it raycasts
 * UI graphics and reports the hit objects. While the finger is held, it raises a single
 * force-touch event once pressure passes the threshold. When the touch ends or is cancelled, it
 * reports the finish and drops the stored hits. The stored hit array and the once-per-touch flag
 * are the only state carried between frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extentions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



namespace Assets.Scripts.Game
{
	public class InputManager : MonoBehaviour
	{
		public static event Action EscapeButtonPressed;
		public static event Action<GameObject[]> TouchStarted;
		public static event Action TouchFinished;
		public static event Action<GameObject[]> ForceTouchReceived;

		[SerializeField] private GraphicRaycaster _raycaster;

		[Header("Force touch")]
		[SerializeField] public float _touchForce;

		private bool _isForceTouchReceived;
		private GameObject[] _touchedGameObjects;

		void Update()
		{
			if (Input.touchCount > 0)
			{
				Touch touch = Input.GetTouch(0);
				switch (touch.phase)
				{
					case TouchPhase.Began:
						var cursorPosition = new PointerEventData(null) { position = Input.mousePosition };
						var result = new List<RaycastResult>();
						_raycaster.Raycast(cursorPosition, result);
						// Hits are stored only on pressure-capable devices, so on other devices
						// _touchedGameObjects stays null and the force-touch branch never fires.
						if (Input.touchPressureSupported)
						{
							_touchedGameObjects = result.Select(r => r.gameObject).ToArray();
							TouchStarted.SafeInvoke(_touchedGameObjects);
						}
						else
						{
							TouchStarted.SafeInvoke(result.Select(r => r.gameObject).ToArray());
						}
						// Cleared on every new touch, so each touch raises ForceTouchReceived at
						// most once.
						_isForceTouchReceived = false;
						break;
					case TouchPhase.Stationary:
					case TouchPhase.Moved:
						if (_touchedGameObjects != null && touch.pressure > _touchForce && !_isForceTouchReceived)
						{
							ForceTouchReceived.SafeInvoke(_touchedGameObjects);
							_isForceTouchReceived = true;
						}
						break;
					case TouchPhase.Canceled:
						TouchFinished.SafeInvoke();
						_touchedGameObjects = null;
						break;
					case TouchPhase.Ended:
						TouchFinished.SafeInvoke();
						_touchedGameObjects = null;
						break;
				}
			}

			if (Input.GetKeyDown(KeyCode.Escape))
			{
				EscapeButtonPressed.SafeInvoke();
			}
		}
	}
}
