using UnityEngine;

	/// <summary>
	/// Turns a tap or click release into an animal selection once no overlay has taken the point.
	/// </summary>
	public class PickAnimal : MonoBehaviour
	{
		static Rect controlsBoxRect;

		public event AnimalSelectedDelegate AnimalSelectedEventHandler;

		void Start ()
		{
			
		}
		
		void OnGUI ()
		{

		}
		
		// Update is called once per frame
		void Update ()
		{
			Vector2 touchPosition = Vector2.zero;

			// Only desktop and handheld devices are handled; other device types never select.
			if(SystemInfo.deviceType == DeviceType.Desktop)
			{
				if(Input.GetMouseButtonUp(0))
				{
					touchPosition = Input.mousePosition;
				}
			}
			else if(SystemInfo.deviceType == DeviceType.Handheld)
			{
				if(Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended)
				{
					touchPosition = Input.touches[0].position;
				}
			}
			
			// Zero means nothing was released this frame, so a release exactly at screen origin
			// (0,0) is also ignored.
			if(touchPosition == Vector2.zero)
			{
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
			// Rays reach 500 units; hits are ordered by distance and only the nearest animal
			// is selected.
			hits = Physics.RaycastAll(ray, 500);
			System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
			foreach (RaycastHit hit in hits)
			{
				GameObject animalGameObject = GameObjectUtils.gameObjectFromHit(hit);
				if (animalGameObject != null && Animal.IsAnimal(animalGameObject))
				{
					// Update selected animal in GameController
					if(GameController.mainGameController)
					{
						GameController.mainGameController.SelectAnimal(animalGameObject.name);
					}


					Debug.Log(animalGameObject.name + " AnimalSelectedEventHandler = " + AnimalSelectedEventHandler);
					// Called if the Paddock Menu is available
					if(AnimalSelectedEventHandler != null)
					{
						// The paddock menu listens here; with no listener only the game controller
						// is told.
						AnimalSelectedEventHandler(animalGameObject.name);
					}
					break;
				}
			}
		}
}
