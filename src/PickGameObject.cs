using UnityEngine;
using System;

	/// <summary>
	/// Reports the nearest object under a short tap or click, with its animal when there is one.
	/// </summary>
	public class PickGameObject : MonoBehaviour
	{

		public event GameObjectSelectedDelegate GameObjectSelectedEventHandler;
		Vector2 touchDownPosition = Vector2.zero;

		void Start ()
		{
		
		}
		
		// Update is called once per frame
		void Update ()
		{
			try {
				Vector2 touchPosition = Vector2.zero;

				if(SystemInfo.deviceType == DeviceType.Desktop)
				{
					if(Input.GetMouseButtonDown(0))
					{
						// The press position is kept so the release can tell a tap from a drag.
						touchDownPosition = Input.mousePosition;
					}
					else if(Input.GetMouseButtonUp(0))
					{
						touchPosition = Input.mousePosition;
					}
				}
				else if(SystemInfo.deviceType == DeviceType.Handheld)
				{
					if(Input.touchCount > 0)
					{
						if(Input.touches[0].phase == TouchPhase.Began)
						{
							touchDownPosition = Input.touches[0].position;
						}
						else if(Input.touches[0].phase == TouchPhase.Ended)
						{
							touchPosition = Input.touches[0].position;
						}
					}
				}
				
				if(touchPosition == Vector2.zero)
				{
					return;
				}
			
				// A move of more than 3% of screen width counts as panning; on a 1000 px wide
				// screen that is 30 px.
				if(Vector2.Distance(touchDownPosition, touchPosition) > 0.03f * Screen.width)
				{
					// User is panning the scene
					return;
				}
				
				// Test whether zoom and pan scene is catching the event
				if(ZoomAndPanScene.handleEventAtScreenPoint(touchPosition))
					return;

				// Test whether aspect is catching the event
				if(TakeSnapshotScript.handleEventAtScreenPoint(touchPosition))
					return;

				// Test whether animal controls is catching the event
				if(ControlsScript.handleEventAtScreenPoint(touchPosition))
					return;

				// Test whether game menu is catching the event
				if(GameMenuScript.handleEventAtScreenPoint(touchPosition))
					return;
				
				// Test whether food and grooming menu is catching the event
				if(FeedAndGroomScript.handleEventAtScreenPoint(touchPosition))
					return;
				
				// Test whether skybox menu is catching the event
				if(SkyboxManagerScript.handleEventAtScreenPoint(touchPosition))
					return;

				// Test whether chat is catching the event
				if(ChatScript.handleEventAtScreenPoint(touchPosition))
					return;

				RaycastHit[] hits;
				Ray ray = Camera.main.ScreenPointToRay((Vector3) touchPosition);
				// No distance limit, unlike PickAnimal.
				hits = Physics.RaycastAll(ray);
				
				if(hits.Length > 0)
				{
					// Find the hit with the closes distance
					RaycastHit nearestHit= hits[0];
					// Set to MaxValue so the first hit always becomes the nearest.
					float minDistance = float.MaxValue;
					foreach (RaycastHit hit in hits)
					{
						if (hit.distance < minDistance)
						{
							nearestHit = hit;
							minDistance = hit.distance;
						}
					}
					if(minDistance < float.MaxValue)
					{
						GameObject animalGameObject = GameObjectUtils.gameObjectFromHit(nearestHit);
						// Without a listener nothing is reported; the hit point and collider are
						// passed so callers can place things on the surface.
						if (animalGameObject != null && GameObjectSelectedEventHandler != null)
						{
							Animal a = null;
							// a stays null for objects that are not animals or have no
							// AnimalBehavior.
							if(Animal.IsAnimal(animalGameObject))
							{
								AnimalBehavior behavior = animalGameObject.GetComponent<AnimalBehavior>();
								if(behavior != null)
								{
									a = behavior.animal;
								}
							}
							GameObjectSelectedEventHandler(touchPosition, nearestHit.point, nearestHit.collider.gameObject, animalGameObject, a);
						}
					}
				}
			} catch(Exception error) {
				Debug.Log(error);
			}
		}
	}
