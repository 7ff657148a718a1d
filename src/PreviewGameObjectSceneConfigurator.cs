/*
 * Sets up a preview scene for one animal or ammunition item. Static helpers place the main camera
 * and the directional light relative to a centre point, with separate settings for portrait and
 * landscape screens and for human models. Two coroutines load the model, position, rotate and
 * scale it, then raise GameObjectLoadedForPreview so other code can take the new object. The
 * coroutines must run through a MonoBehaviour's StartCoroutine to advance past their yields.
 */
using System.Collections;
using UnityEngine;

public class PreviewGameObjectSceneConfigurator {
    public delegate void GameObjectLoadedForPreviewEventHandler(GameObject gameObject);
    /// <summary>
    /// Static event, so subscribers stay attached across previews until removed. It is raised only
    /// when at least one handler is attached.
    /// </summary>
    public static event GameObjectLoadedForPreviewEventHandler GameObjectLoadedForPreview;


    public static void SetupCameraForAnimalPreview(Vector3 center) {
        // A screen wider than tall counts as landscape; a square screen counts as portrait.
        bool landscape = (Screen.width > Screen.height ? true : false);
		bool isHuman = NavigationController.GameParams.SelectedAnimalTypeForGame == AnimalTypes.Human;
        // Examples: a non-human in landscape gets x offset -2.1, height +1.5, z -5. A human in
        // portrait gets -5.5+1+1 = -3.5 and height +1.3.
        Camera.main.transform.position = new Vector3(center.x - (landscape ? 2.1f : 5.5f) + (isHuman ? 1 + (landscape ? 0 : 1) : 0), center.y + (isHuman ? 1.3f : 1.5f), center.z - 5.0f);
        Camera.main.transform.rotation = Quaternion.Euler(3, (landscape ? 0 : 30), 0);
    }

    public static void SetupCameraForAmmunitionlPreview(Vector3 center) {
        bool landscape = (Screen.width > Screen.height ? true : false);
        Camera.main.transform.position = new Vector3(center.x - (landscape ? 1.2f : 1.1f), center.y + 1.6f, center.z - (landscape ? 5.0f : 7.0f));
        Camera.main.transform.rotation = Quaternion.Euler(5, 0, 0);
    }
    
    public static void SetupLightsForAnimalPreview(Vector3 center) {
        // Found by hierarchy path; when it is absent, the light is left as is.
        GameObject lightGO = GameObject.Find("Lights/Directional light");
      	if (lightGO != null) {
            if (NavigationController.GameParams.SelectedAnimalTypeForGame == AnimalTypes.Human) {
             	lightGO.transform.position = new Vector3(center.x - 50.0f, center.y + 250.0f, center.z - 25.0f);
      			// Humans get a shallower 16.7 degree pitch than other animals (45); position and
      			// intensity are the same.
      			lightGO.transform.rotation = Quaternion.Euler(16.7f, 35.0f, 0);
      			lightGO.GetComponent<Light>().intensity = 0.26f;
            } else {
             	lightGO.transform.position = new Vector3(center.x - 50.0f, center.y + 250.0f, center.z - 25.0f);
      			lightGO.transform.rotation = Quaternion.Euler(45.0f, 35.0f, 0);
      			lightGO.GetComponent<Light>().intensity = 0.26f;
            }
        }
    }

    public static void SetupLightsForAmmunitionPreview(Vector3 center) {
        GameObject lightGO = GameObject.Find("Lights/Directional light");
      	if (lightGO != null) {
         	lightGO.transform.position = new Vector3(center.x - 50.0f, center.y + 250.0f, center.z - 25.0f);
  			lightGO.transform.rotation = Quaternion.Euler(60.0f, 347.0f, 0);
  			lightGO.GetComponent<Light>().intensity = 0.3f;
        }
    }
    
    public static IEnumerator LoadAndSetupAnimalGameObjectForPreview(string animalName, Vector3 center) {
		GameObject animalGameObject = AnimalFactory.LoadAnimal(animalName, false, true);
        // Parks the model far below the scene for a frame while it finishes loading, then moves it
        // into place.
        animalGameObject.transform.position = new Vector3(0, -1000.0f, 0);
        yield return null;

        Pedigree pedigree = SpritePackages.LoadAnimalPedigree(animalName);

        // Horses sit further back and further left than other animal types.
        float z = (pedigree.animalType != AnimalTypes.Horse ? -0.4f : 1.4f);
        float x = (pedigree.animalType != AnimalTypes.Horse ? -0.4f : -0.7f);

        if (pedigree.animalType == AnimalTypes.Human) {
            // Humans wait one extra frame before being placed.
            yield return null;
        }


        animalGameObject.transform.position = new Vector3(center.x + x, center.y + 0.05f, center.z + z);
        // If any collider within 0.5 of the centre is tagged Water, the model is lowered 0.3, from
        // 0.05 above centre to 0.25 below.
        Collider[] collidersNearby = Physics.OverlapSphere(center, 0.5f);
        for (int len = collidersNearby.Length, i=0; i<len; i++) {
        	Collider c = collidersNearby[i];
            if (string.Equals("Water", c.gameObject.tag)) {
                animalGameObject.transform.position = new Vector3(center.x + x, center.y - 0.25f, center.z + z);
                break;
            }
        }
        
        float rotY = (pedigree.animalType != AnimalTypes.Horse ? 220 : 250);
        animalGameObject.transform.rotation = Quaternion.Euler(0, rotY, 0);

        if (GameObjectLoadedForPreview != null) {
   			GameObjectLoadedForPreview(animalGameObject);
        }

    	yield return null;
     }

    public static IEnumerator LoadAndSetupAmmunitionGameObjectForPreview(string ammunitionItemName, AmmunitionItemTypes currentAmmunitionItemType, Vector3 center) {
    	// Defaults cover item types with no case in the switch: scale 2.5, no lift, turned -90
    	// degrees about Y.
    	float localScaleCoeff = 2.5f;
    	float addedHeight = 0.0f;
  		float rotationY = -90.0f;
  		float rotationX = 0.0f;
        float rotationZ = 0.0f;
        switch (currentAmmunitionItemType) {
            case AmmunitionItemTypes.Bridle:
            case AmmunitionItemTypes.Halter:
  				addedHeight = 1.2f;
            	break;
            case AmmunitionItemTypes.Helmet:
  				addedHeight = 1.4f;
            	break;
            case AmmunitionItemTypes.Hat:
  				addedHeight = 1.4f;
  				rotationZ = 15.0f;
            	break;
            case AmmunitionItemTypes.Saddle:
  				addedHeight = 1.1f;
            	localScaleCoeff = 1.75f;
            	break;
            case AmmunitionItemTypes.Boots:
  				addedHeight = 0.7f;
            	localScaleCoeff = 2.0f;
  				rotationY = -75.0f;
            	break;
        }

		GameObject ammunitionGameObject = AmmunitionFactory.LoadAmmunitionItem(ammunitionItemName, false, AnimalBreeds.All);
        ammunitionGameObject.transform.position = new Vector3(center.x - 0.4f, center.y + addedHeight, center.z);
        ammunitionGameObject.transform.rotation = Quaternion.Euler(rotationX, rotationY, rotationZ);
		// Multiplies the loaded item's own scale, e.g. a saddle already at 1 ends at 1.75.
		ammunitionGameObject.transform.localScale *= localScaleCoeff;

        if (PreviewGameObjectSceneConfigurator.GameObjectLoadedForPreview != null) {
   			PreviewGameObjectSceneConfigurator.GameObjectLoadedForPreview(ammunitionGameObject);
        }
         
        yield return null;
     }

}
