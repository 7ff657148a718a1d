using UnityEngine;

/// <summary>
/// Debug label: herd size on the first line, then one animal name per line, rebuilt every frame.
/// </summary>
public class SceneAnimalsList : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		GetComponent<GUIText>().text = HerdFactory.herd.Count + "\n" ;
		foreach(GameObject animal in HerdFactory.herd)
		{
			GetComponent<GUIText>().text += animal.name + "\n" ;

		}
	}
}
