using UnityEngine;
using System.Collections;

/// <summary>
/// Test scene that builds the preview picture of one custom animal and logs its path.
/// </summary>
public class TestAnimalPreviewPictureScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine(CreatePreview());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private IEnumerator CreatePreview()
	{
		string customAnimalName = "Hanoverian 1";
		string path = Paths.PathToCustomAnimalPreviewPicture(customAnimalName);
		Debug.Log(path);

		yield return StartCoroutine(AnimalFactory.CreateAnimalPreviewTexture(customAnimalName));
	}
}
