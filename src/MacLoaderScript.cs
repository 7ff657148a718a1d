using UnityEngine;

public class MacLoaderScript : MonoBehaviour
{
	/// <summary>
	/// Use this for initialization.
	/// </summary>
	void Start ()
	{
		// The coroutine runs on this object, so it stops if the object is disabled or destroyed.
		StartCoroutine(ScreenUtils.GoFullscreenOnMac(true));
	}
}
