/*
 * Menu step for course design images that hands control to the next navigation node as soon as
 * Start runs. Its DownloadCoursePlan coroutine clears the image plane and frees memory. It then
 * waits for the Skip or Download choice made through the base class's OnGUI buttons. For each
 * image that is neither cached nor loadable through SpritePackages, it downloads the file to its
 * cache path and stops at the first failed download.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class CoursePlansDownloadScript : CreateItemsMenuScript
{
	protected override string ItemType
	{
		get
		{ return "Course Plans"; }
	}
	
	void Start ()
	{
		base.Start();
		GoNext();
	}
	
	IEnumerator DownloadCoursePlan()
	{
		List<string> imageNames = BuiltInSpritePackages.CourseDesignImagesList;
		
		progress = 0;
		// Sets the bar total to one step per image plus five, so 10 images give a total of 15.
		progressBar.fullProgress = 5 + imageNames.Count;
		
		yield return null;
		
		GameObject courseDesignImagePlane = GameObject.Find("CourseDesignImagePlane");
		if (courseDesignImagePlane != null)
		{
			// Drops the texture and moves the plane far below the scene so the following
			// Resources.UnloadUnusedAssets call can reclaim it.
			courseDesignImagePlane.GetComponent<Renderer>().material.mainTexture = null;
			Vector3 pos = courseDesignImagePlane.transform.position;
			pos.y = -1000f;
			courseDesignImagePlane.transform.position = pos;
		}
		
		progress++;
		
		Resources.UnloadUnusedAssets();
		
		yield return null;
		
		progress++;
		
		System.GC.Collect();
		
		yield return null;

		while (userChoice == UserChoice.None)
		{yield return null;}
		
		if (userChoice != UserChoice.Skip)
		{
			foreach (string imageName in imageNames)
			{
				progress++;
				// A cached image still advances progress but is not fetched again.
				if (File.Exists(Paths.CachedCourseDesignImagePath(imageName)))
				{
					continue;
				}
				Texture2D t = SpritePackages.LoadCourseDesignImage(imageName);
				// An image that already loads is not downloaded; the reference is dropped and
				// memory is freed across three frames before the next image.
				if (t != null)
				{
					t = null;
					
					yield return null;
					
					Resources.UnloadUnusedAssets();
					
					yield return null;
					
					System.GC.Collect();
					
					yield return null;
					continue;
				}
				string url = Paths.CachedCourseDesignImageWebUrl(imageName);
				WWW www = new WWW(url);
				yield return www;
				if (www.bytesDownloaded > 0 && string.IsNullOrEmpty(www.error))
				{
					string saveTexturePath = Paths.CachedCourseDesignImagePath(imageName);
					// The parent folder is the part of the path before the last separator, and it
					// is created if missing because WriteAllBytes needs it to exist.
					string dir = saveTexturePath.Substring(0, saveTexturePath.LastIndexOf(Paths.DirectorySeparatorChar));
					if (!Directory.Exists(dir))
						Directory.CreateDirectory(dir);
					File.WriteAllBytes(saveTexturePath, www.bytes);
					numSuccessfulDownloads ++;
					yield return null;
				}
				else
				{
					// The first failure ends the loop and leaves GoNext uncalled, so OnGUI shows
					// the error with an Ok button instead.
					downloadFailed = true;
					break;
				}
			}
		}

		yield return null;
		
		if (!downloadFailed)
			GoNext();
		
		yield return null;
	}
}
