/*
 * Renders award preview images on key press. P runs a coroutine that loads each built-in medal,
 * rosette and trophy in turn, poses it in front of the camera and captures a screenshot beside the
 * award's path in the app pictures folder. C builds contest preview textures for sets 1 to 9 and
 * writes each as a PNG, while OnGUI draws the latest one at the top-left corner. Both coroutines
 * yield frames between steps so rendering and screenshot saving can finish before the next award
 * is loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class CreateAwardsPreviewScript : MonoBehaviour
{
	/// <summary>
	/// Holds the last contest preview; it is destroyed before each new one is created so only one
	/// texture is alive at a time.
	/// </summary>
	private Texture2D previewTexture = null;

	public List<GameObject> objectsToRemove = new List<GameObject>();

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.P)) {
			StartCoroutine(MakePreviewCoroutine());
		}
		// Pressing P and C in quick succession runs both coroutines at once, since each press
		// starts a new coroutine.
		if (Input.GetKeyDown(KeyCode.C)) {
			StartCoroutine(MakeContestPreviewCoroutine());
		}
	}

	/// <summary>
	/// Each set number is passed three times to the factory, and every preview goes to its own file
	/// named "Preview" plus that number.
	/// </summary>
	private IEnumerator MakeContestPreviewCoroutine()
	{
		for (int setNumber = 1; setNumber <= 9; setNumber++) {

			if (previewTexture != null) {
				Destroy(previewTexture);
				previewTexture = null;
			}

			previewTexture = AwardFactory.CreateContestPreview(setNumber, setNumber, setNumber, RosetteCountries.USA, false);
		
			string previewPath = Paths.PathToAppPictures + "Preview" + setNumber + ".png";
			File.WriteAllBytes(previewPath, previewTexture.EncodeToPNG());

			// Waits 25 frames per set so the preview is drawn by OnGUI for a while before being
			// replaced.
			for (int i = 0; i < 25; i++)
				yield return null;
		}
	}

	/// <summary>
	/// Any exception from drawing is logged rather than allowed to break the GUI pass.
	/// </summary>
	void OnGUI()
	{
		try {
			if (previewTexture != null) {
				GUI.DrawTexture(new Rect(0, 0, previewTexture.width, previewTexture.height), previewTexture);
			}
		}
		catch (System.Exception e){
			Debug.Log(e);
		}
	}

	/// <summary>
	/// The first yield defers work by a frame; the listed scene objects are destroyed before
	/// capture so they do not appear in the screenshots.
	/// </summary>
	private IEnumerator MakePreviewCoroutine()
	{
		yield return null;

		foreach (var obj in objectsToRemove) {
			Destroy(obj);
		}

		yield return null;

		//Medals
		for (int setNumber = 1; setNumber <= 9; setNumber++) {
			// Medals: sets 1 to 9, places 1 to 3, always for the USA country value.
			for (int placeNumber = 1; placeNumber <= 3; placeNumber++) {
				RosetteCountries country = RosetteCountries.USA;
				AwardTypes awardType = AwardTypes.Medal;

				string path = Paths.PathToBuiltinAward(awardType, setNumber, placeNumber, country);
				Debug.Log(path);

				string previewPath = Paths.PathToAppPictures + path + "Preview.png";

				// The preview path may include subfolders, so the parent directory is created
				// first or the screenshot cannot be written there.
				string parentDir = Directory.GetParent(previewPath).FullName;
				if (!Directory.Exists(parentDir)) {
					Directory.CreateDirectory(parentDir);
				}

				Debug.Log(parentDir);

				GameObject medal = AwardFactory.LoadAward(awardType, setNumber, placeNumber, country);
				
				// Medal pose in front of the camera; rosettes and trophies use their own positions
				// below.
				medal.transform.position = new Vector3(0f, 0.102f, 0.1f);
				medal.transform.rotation = Quaternion.identity;
				yield return null;
				// Waits for the frame to finish rendering with the award in place before the
				// capture request.
				yield return new WaitForEndOfFrame();
				Application.CaptureScreenshot(previewPath);
				yield return new WaitForEndOfFrame();
				//Yield a few frames so that the screenshot gets saved
				for (int i = 0; i < 10; i++)
					yield return null;
				Destroy(medal);
				yield return null;
			}
		}
		
		//Rosettes
		foreach (RosetteCountries country in System.Enum.GetValues(typeof(RosetteCountries))) {
			// Rosettes: every country value, sets 1 to 6, with one place per colour returned for
			// that country.
			for (int setNumber = 1; setNumber <= 6; setNumber++) {
				for (int placeNumber = 1; placeNumber <= RosetteColorsOrder.GetRosetteColors(country).Length; placeNumber++) {
					AwardTypes awardType = AwardTypes.Rosette;

					string path = Paths.PathToBuiltinAward(awardType, setNumber, placeNumber, country);
					Debug.Log(path);
					
					string previewPath = Paths.PathToAppPictures + path + "Preview.png";
					
					string parentDir = Directory.GetParent(previewPath).FullName;
					if (!Directory.Exists(parentDir)) {
						Directory.CreateDirectory(parentDir);
					}
					
					Debug.Log(parentDir);
					
					GameObject medal = AwardFactory.LoadAward(awardType, setNumber, placeNumber, country);
					
					medal.transform.position = new Vector3(0f, 0.23f, -0.77f);
					medal.transform.rotation = Quaternion.identity;
					yield return null;
					yield return new WaitForEndOfFrame();

					Application.CaptureScreenshot(previewPath);
					yield return new WaitForEndOfFrame();
					//Yield a few frames so that the screenshot gets saved
					for (int i = 0; i < 10; i++)
						yield return null;
					Destroy(medal);
					yield return null;
				}
			}
		}
		
		//Trophies
		for (int setNumber = 1; setNumber <= 7; setNumber++) {
			// Trophies: sets 1 to 7, only first place and the USA country value.
			int placeNumber = 1;
			RosetteCountries country = RosetteCountries.USA;
			AwardTypes awardType = AwardTypes.Trophy;
			string path = Paths.PathToBuiltinAward(awardType, setNumber, placeNumber, country);
			Debug.Log(path);

			string previewPath = Paths.PathToAppPictures + path + "Preview.png";
			
			string parentDir = Directory.GetParent(previewPath).FullName;
			if (!Directory.Exists(parentDir)) {
				Directory.CreateDirectory(parentDir);
			}
			
			Debug.Log(parentDir);
			
			GameObject medal = AwardFactory.LoadAward(awardType, setNumber, placeNumber, country);
			medal.transform.position = new Vector3(0f, -0.22f, -0.9f);
			// Trophies are turned 10 degrees about the vertical axis, unlike medals and rosettes,
			// which face straight ahead.
			medal.transform.rotation = Quaternion.Euler(0f, 10, 0f);
			yield return null;
			yield return new WaitForEndOfFrame();
			Application.CaptureScreenshot(previewPath);
			yield return new WaitForEndOfFrame();
			//Yield a few frames so that the screenshot gets saved
			for (int i = 0; i < 10; i++)
				yield return null;
			Destroy(medal);
			yield return null;
		}
		
		yield return null;
	}

}
