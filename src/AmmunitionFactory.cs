/*
 * Fits and removes riding gear on animal and rider game objects, mounts a rider onto an animal,
 * and loads gear items with their textures and colours. Gear is fitted by finding named
 * placeholder transforms in the target hierarchy and copying each placeholder's local transform
 * onto the item. Mounting parents the rider under the animal's rider placeholder, shifts the rider
 * by a breed- and growth-dependent offset, and links stirrup and reins IK scripts to the rider's
 * toe and finger bones. Loading resolves an item name to an AmmunitionInfo, builds the model from
 * Resources, then applies a custom or built-in texture and the stored material colours.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

	public class AmmunitionFactory
	{
		public AmmunitionFactory()
		{
		}
		
		/// <summary>
		/// Fitting a helmet, bridle, halter, reins, saddle or boots are all thin wrappers that pick
		/// the placeholder name; nothing happens to the item if the target has no such placeholder.
		/// </summary>
		public static void HelmetRider(GameObject riderGameObject, GameObject helmetGameObject)
		{
			Attach(riderGameObject, "HelmetPlaceholder", helmetGameObject);
		}
		
		public static void BridleAnimal(GameObject animalGameObject, GameObject bridleGameObject)
		{
			Attach(animalGameObject, "BridlePlaceholder", bridleGameObject);
		}
		
		public static void HalterAnimal(GameObject animalGameObject, GameObject halterGameObject)
		{
			// Uses the same placeholder name as BridleAnimal, so a halter lands where a bridle
			// would.
			Attach(animalGameObject, "BridlePlaceholder", halterGameObject);
		}
		public static void AddReinsToBridle(GameObject bridleGameObject, GameObject reinsGameObject)
		{
			Attach(bridleGameObject, "ReinsPlaceholder", reinsGameObject);
		}
		
		
		public static void SaddleAnimal(GameObject animalGameObject, GameObject saddleGameObject)
		{
			Attach(animalGameObject, "SaddlePlaceholder", saddleGameObject);
		}

		public static void BootsAnimal(GameObject animalGameObject, GameObject bootsGameObject)
		{
			Attach(animalGameObject, "BootsPlaceholder", bootsGameObject);
		}

		/// <summary>
		/// The passed object goes to the first placeholder found and a new clone is made for each
		/// further one, e.g. two BootsPlaceholders give the original plus one copy. The item
		/// becomes a sibling of the placeholder, not its child, and takes over the placeholder's
		/// local position, rotation and scale; the placeholder itself stays in place.
		/// </summary>
		private static void Attach(GameObject parent, String placeholder, GameObject attachment)
		{
			List<Transform> placeholders = GameObjectUtils.SearchHierarchyAll(parent.transform, placeholder);
			
			for(int i=0; i<placeholders.Count; i++)
			{
				Transform placeholderTransform = placeholders[i];
				GameObject attachmentI = i==0 ? attachment : MonoBehaviour.Instantiate(attachment);
				
				// Instantiate gives clones a changed name, so resetting it keeps every copy
				// findable by the same name as the original, as the Un... methods search by name.
				attachmentI.name = attachment.name;
				
				Transform parentTransform = placeholderTransform.parent; 
				
				attachmentI.transform.parent = parentTransform;
				attachmentI.transform.localPosition = placeholderTransform.transform.localPosition;
				attachmentI.transform.localRotation = placeholderTransform.transform.localRotation;
				attachmentI.transform.localScale = placeholderTransform.transform.localScale;
			}
		}
		
		
		/// <summary>
		/// The rider is placed only if the animal has a RiderPlaceholder; otherwise nothing beyond
		/// the log line happens.
		/// </summary>
		public static void MountAnimal(GameObject animalGameObject, GameObject saddleGameObject, GameObject riderGameObject)
		{
			Debug.Log(riderGameObject.name+" mounting "+animalGameObject.name);
			
			AnimalInfoComponent animalInfo = riderGameObject.GetComponent<AnimalInfoComponent>();
			// Local x offset for the rider. A grown Cowboy gets 0.05 + 0.1 = 0.15; an ungrown
			// rider of an unlisted breed gets -0.25 + 0.1 = -0.15; a rider with no pedigree gets
			// just 0.1.
			float riderFudge = 0;
			Gender gender;
			if(animalInfo != null && animalInfo.pedigree != null)
			{
				gender = animalInfo.pedigree.gender;
				// Growth above 0.99 counts as fully grown; grown breeds not listed keep an offset
				// of 0.
				if(animalInfo.pedigree.growth > 0.99f)
				{
					switch (animalInfo.pedigree.animalBreed)
					{
						case AnimalBreeds.Jockey:
							riderFudge = -0.01f;
							break;
						
						case AnimalBreeds.Cowboy:
							riderFudge = 0.05f;
							break;
						
						case AnimalBreeds.SurfRider:
							riderFudge = gender == Gender.Male ? 0 : -0.04f;
							break;
					}
				}
				else
				{
					switch (animalInfo.pedigree.animalBreed)
					{
						case AnimalBreeds.Cowboy:
							riderFudge = -0.18f;
							break;
						
						case AnimalBreeds.Jockey:
							riderFudge = gender == Gender.Male ? -0.18f : -0.1f;
							break;
						
						case AnimalBreeds.ShowJumpingRider:
							riderFudge = 0;
							break;
						
						case AnimalBreeds.SurfRider:
							riderFudge = gender == Gender.Male ? -0.1f : -0.18f;
							break;
						
						default:
							riderFudge = -0.25f;
							break;
					}
				}
			}
			
			// This base offset applies in every case, including riders without pedigree info.
			riderFudge += 0.1f;
			
			Transform placeholder = GameObjectUtils.SearchHierarchy(animalGameObject.transform, "RiderPlaceholder");
			if(placeholder != null)
			{
				Debug.Log("Mount position "+placeholder.position+" rotation "+placeholder.rotation);
				
				Transform parentTransform = placeholder.parent; 
				
				riderGameObject.transform.parent = parentTransform;
				riderGameObject.transform.localPosition = new Vector3(placeholder.transform.localPosition.x + riderFudge, placeholder.transform.localPosition.y, placeholder.transform.localPosition.z);
				// The rider's rotation is fixed rather than copied from the placeholder, unlike
				// position and scale.
				riderGameObject.transform.localRotation = Quaternion.Euler(0,0,90);
				riderGameObject.transform.localScale = placeholder.transform.localScale;
				
				// A non-null saddle is taken to carry stirrups; each stirrup leather found on the
				// animal gets its IK target set to the matching toe, left with lToe and right with
				// rToe by index.
				bool hasStirrups = (saddleGameObject != null);
				
				if(hasStirrups)
				{
					String[] stirrupNames = new String[]{"StirrupLeatherLeft", "StirrupLeatherRight"};
					String[] toeNames = new String[]{"lToe", "rToe"};
					
					for(int i=0; i<stirrupNames.Length; i++)
					{
						Transform stirrup = GameObjectUtils.SearchHierarchy(animalGameObject.transform, stirrupNames[i]);
						if(stirrup != null)
						{
							StirrupIKScript stirrupIK = stirrup.GetComponent<StirrupIKScript>();
							stirrupIK.riderToe = GameObjectUtils.SearchHierarchy(riderGameObject.transform, toeNames[i]);
							hasStirrups = true;
						}
					}
				}
				else
				{
					// Riding without a saddle moves the rider a further 0.09 along local x.
					Vector3 tempRiderPosition = riderGameObject.transform.localPosition;
					tempRiderPosition.x += 0.09f;
					riderGameObject.transform.localPosition = tempRiderPosition;
				}
				
				// The reins IK is given thumb and pinky bones of both hands plus the saddle
				// placeholder, which together switch it into the hand-held mode.
				Transform reins = GameObjectUtils.SearchHierarchy(animalGameObject.transform, "Reins");
				if(reins != null)
				{
					ReinsIKScript reinsIK = reins.GetComponent<ReinsIKScript>();
					reinsIK.leftHandThumb = GameObjectUtils.SearchHierarchy(riderGameObject.transform, "lThumb2");
					reinsIK.rightHandThumb = GameObjectUtils.SearchHierarchy(riderGameObject.transform, "rThumb2");
					reinsIK.leftHandPinky = GameObjectUtils.SearchHierarchy(riderGameObject.transform, "lPinky2");
					reinsIK.rightHandPinky = GameObjectUtils.SearchHierarchy(riderGameObject.transform, "rPinky2");
					reinsIK.saddlePlaceholder = GameObjectUtils.SearchHierarchy(animalGameObject.transform, "SaddlePlaceholder");
				}
				
				
				// RiderBehavior is added only when the animal has an AnimalBehavior to link to.
				AnimalBehavior animalBehavior = animalGameObject.GetComponent<AnimalBehavior>();
				if(animalBehavior != null)
				{
					RiderBehavior riderBehavior = riderGameObject.AddComponent<RiderBehavior>();
					riderBehavior.gameObjectBeingRidden = animalGameObject;
					riderBehavior.animalBeingRidden = animalBehavior.animal;
					riderBehavior.animalBeingRiddenBehaviour = animalBehavior;
				}
			}
		}
		
		public static void UnHelmetRider(GameObject riderGameObject)
		{
			GameObject helmet = GameObjectUtils.SearchHierarchy(riderGameObject, "Helmet");
			if(helmet != null)
			{
				MonoBehaviour.DestroyImmediate(helmet);
			}
		}
		
		/// <summary>
		/// Removes every boot object found, matching the one-per-placeholder copies made by Attach.
		/// </summary>
		public static void UnBootsAnimal(GameObject animalGameObject)
		{
			List<Transform> boots = GameObjectUtils.SearchHierarchyAll(animalGameObject.transform, "Boots");
			foreach(Transform boot in boots)
			{
				MonoBehaviour.DestroyImmediate(boot.gameObject);
			}
		}
		
		public static void UnBridleAnimal(GameObject animalGameObject)
		{
			GameObject bridle = GameObjectUtils.SearchHierarchy(animalGameObject, "Bridle");
			if(bridle != null)
			{
				MonoBehaviour.DestroyImmediate(bridle);
			}
		}
		
		public static void UnHalterAnimal(GameObject animalGameObject)
		{
			GameObject halter = GameObjectUtils.SearchHierarchy(animalGameObject, "Halter");
			if(halter != null)
			{
				MonoBehaviour.DestroyImmediate(halter);
			}
		}
		
		public static void UnSaddleAnimal(GameObject animalGameObject)
		{
			GameObject saddle = GameObjectUtils.SearchHierarchy(animalGameObject, "Saddle");
			if(saddle != null)
			{
				MonoBehaviour.DestroyImmediate(saddle);
			}
		}

		/// <summary>
		/// Destroys the rider object entirely rather than detaching it; the animal must have an
		/// AnimalBehavior component.
		/// </summary>
		public static void DismountAnimal(GameObject animalGameObject)
		{
			Animal animal = animalGameObject.GetComponent<AnimalBehavior>().animal;
			GameObject rider = animal.MountedGameObject;
			if(rider != null)
			{
				MonoBehaviour.DestroyImmediate(rider);
			}
		}

		/// <summary>
		/// Returns null for an empty name or an unknown item. The info component is added before
		/// texturing so it can take ownership of a custom texture, and ammunitionInfo is assigned
		/// last.
		/// </summary>
		public static GameObject LoadAmmunitionItem(String name, bool forPaint, AnimalBreeds optionalAnimalBreed)
		{
			if(String.IsNullOrEmpty(name))
			{
				return null;
			}
			
			AmmunitionInfo ammunitionInfo = SpritePackages.LoadAmmunitionInfo(name);
			if(ammunitionInfo == null)
			{
				return null;
			}
			
			GameObject ammunitionItemGameObject = LoadAmmunitionItem(ammunitionInfo.AmmunitionType, ammunitionInfo.AmmunitionItemType, ammunitionInfo.ModelNumber, optionalAnimalBreed);
			// attach ammunition info to game object
			AmmunitionInfoComponent ammunitionInfoComponent = ammunitionItemGameObject.AddComponent<AmmunitionInfoComponent>();
			
			bool isCustom;
			
			Texture2D texture = LoadTextureAmmunition(ammunitionInfo, forPaint, out isCustom);
			if(texture != null)
			{
				ApplyTextureToAmmunitionItem(texture, ammunitionItemGameObject);
				
				if(isCustom)
				{
					// if custom, Unity bug will never call Resources.UnloadUnusedAssets() so we have to manually destroy the texture on game object exit
					ammunitionInfoComponent.textureToDestroyOnDestroy = texture; 
				}
			}
			
			// Colours go onto all materials, after the texture, which only goes to textured ones.
			if(ammunitionInfo.Materials != null)
			{
				List<Material> materials = GameObjectUtils.GetAllMaterials(ammunitionItemGameObject);
				GameObjectUtils.ApplyColors(materials, ammunitionInfo.Materials);
			}
			
			ammunitionInfoComponent.ammunitionInfo = ammunitionInfo;
			return ammunitionItemGameObject;
		}
		
		/// <summary>
		/// Tries the breed-specific resource path first and falls back to the generic path for the
		/// same type, item and model.
		/// </summary>
		public static GameObject LoadAmmunitionItem(AmmunitionTypes ammunitionType, AmmunitionItemTypes ammunitionItemType, int modelNumber, AnimalBreeds optionalAnimalBreed)
		{
			UnityEngine.Object original = Resources.Load(Paths.BuiltInAmmunitionItemPath(ammunitionType, ammunitionItemType, modelNumber, optionalAnimalBreed));
			if(original == null)
			{
				String path = Paths.BuiltInAmmunitionItemPath(ammunitionType, ammunitionItemType, modelNumber);
				Debug.Log(path);
				original = Resources.Load(path);
			}
			
			GameObject ammunitionItemGameObject = (GameObject)MonoBehaviour.Instantiate(original);
			// The object is named after the item type, so later searches by name such as "Saddle"
			// or "Bridle" depend on that enum text.
			ammunitionItemGameObject.name = ammunitionItemType.ToString();
			
			return ammunitionItemGameObject;
		}
		
		public static void ApplyTextureToAmmunitionItem(Texture2D texture, GameObject ammunitionItemGameObject)
		{
			List<Material> materials = GameObjectUtils.GetTexturedMaterials(ammunitionItemGameObject);
			foreach(Material material in materials)
			{
				material.mainTexture = texture;
			}
		}
		
		/// <summary>
		/// A TextureNumber of 0 means the item has no texture, and isCustom stays false. A custom
		/// file saved under the item's name takes priority over the built-in texture.
		/// </summary>
		public static Texture2D LoadTextureAmmunition(AmmunitionInfo ammunitionInfo, bool forPaint, out bool isCustom)
		{
			isCustom = false;
			
			if(ammunitionInfo.TextureNumber == 0)
			{
				return null;
			}
			
			String pathTo = Paths.PathToCustomAmmunitionTexture(ammunitionInfo.Name, false); 
			Texture2D texture = null;
			if(File.Exists(pathTo))
			{
				isCustom = true;

				if(forPaint)
				{
					// For painting the texture is RGB24 without mipmaps; the 2x2 size is only a
					// starting size before the image is loaded into it.
					texture = new Texture2D(2,2, TextureFormat.RGB24, false);
				}
				else
				{
					// if texture is for using on model we use mipmaps - off for painting because we only show base texture
					texture = new UnityEngine.Texture2D(2, 2);
				}
				
				TextureLoader.LoadImageIntoTexture(texture, pathTo, forPaint);
			}
			else
			{
				texture = LoadBuiltInTextureForAmmunition(ammunitionInfo.AmmunitionType, ammunitionInfo.AmmunitionItemType, ammunitionInfo.TextureNumber, forPaint);
			}
			
			if(texture != null)
			{
				texture.name = "texture";  // Resources.UnloadUnusedAssets() will unload textures whose names start with a Resource file name!
			}
			
			return texture;
		}
		
		/// <summary>
		/// For painting, a readable copy on disk is tried first, since textures from Resources may
		/// not be readable; if that load fails it falls back to the Resources texture.
		/// </summary>
		public static Texture2D LoadBuiltInTextureForAmmunition(AmmunitionTypes ammunitionType, AmmunitionItemTypes ammunitionItemType, int textureNumber, bool forPaint)
		{
			if(textureNumber == 0)
			{
				return null;
			}
			
			Texture2D texture = null; 
			if(forPaint)
			{
				String pathToReadable = Paths.BuiltInAmmunitionItemReadableTexturePath(ammunitionType, ammunitionItemType, textureNumber);
				texture = new Texture2D(2,2, TextureFormat.RGB24, false);
				bool texturesLoadedAsReadable = TextureLoader.LoadImageIntoTexture(texture, pathToReadable, forPaint);
				if(!texturesLoadedAsReadable)
				{
					texture = null;
				}
			}
			
			if(texture == null)
			{
				String pathToUnreadable = Paths.BuiltInAmmunitionItemTexturePath(ammunitionType, ammunitionItemType, textureNumber);
				texture = (Texture2D)Resources.Load(pathToUnreadable);
			}
			
			if(texture != null)
			{
				texture.name = "texture";  // Resources.UnloadUnusedAssets() will unload textures whose names start with a Resource file name!
			}
			
			return texture;
		}
		
		/// <summary>
		/// Writes the texture as PNG at the custom path, so the next LoadTextureAmmunition for this
		/// name picks it up instead of the built-in texture.
		/// </summary>
		public static void SaveCustomTextureForAmmunition(String ammunitionItemName, Texture2D texture)
		{
			String pathTo = Paths.PathToCustomAmmunitionTexture(ammunitionItemName, false);
			byte[] textureBytes = texture.EncodeToPNG();
			File.WriteAllBytes(pathTo, textureBytes);
		}
		
		/// <summary>
		/// Deleting the custom file makes later loads fall back to the built-in texture; returns
		/// whether a custom file existed.
		/// </summary>
		public static bool RestoreOriginalTexture(String ammunitionItemName)
		{	
			String pathTo = Paths.PathToCustomAmmunitionTexture(ammunitionItemName, false);
			bool hasCustom = File.Exists(pathTo); 
			if(hasCustom)
			{
				File.Delete(pathTo);
				return true;
			}
			return false;
		}

	}



[System.Serializable]
public class AmmunitionInfo
{
	public String Name;
	public AmmunitionTypes AmmunitionType;
	public AmmunitionItemTypes AmmunitionItemType;
	public int ModelNumber;
	public int TextureNumber;
	public Gender SuitableForGender;
	public DateTime DateCreated;
	public MaterialInfo[] Materials;

	/// <summary>
	/// Stays empty unless the object is made through CreateAmmunitionInfo.
	/// </summary>
	public Guid GUID = Guid.Empty;
	
	// Constructor
	public AmmunitionInfo()
	{
	}
	
	/// <summary>
	/// Use this rather than the plain constructor to get a fresh GUID and the creation time.
	/// </summary>
	public static AmmunitionInfo CreateAmmunitionInfo()
	{
		AmmunitionInfo ammunitionInfo = new AmmunitionInfo();
		ammunitionInfo.GUID = Guid.NewGuid();
		ammunitionInfo.DateCreated = DateTime.Now;
		
		return ammunitionInfo;
	}

	public override String ToString()
	{
		return String.Format("[AmmunitionInfo GUID={0}, Name={1}, AmmunitionItemType={2}, AmmunitionItemType={3}, ModelNumber={4}, TextureNumber={5}, DateCreated={6}, Materials={7}]", 
			GUID,
		    Name,
		    AmmunitionItemType,
		    AmmunitionItemType,
		    ModelNumber,
		    TextureNumber,
		    DateCreated,
		    Materials);
	}
}


public class AmmunitionInfoComponent : MonoBehaviour
{
	public AmmunitionInfo ammunitionInfo;
	/// <summary>
	/// Set only for textures loaded from a custom file; destroyed together with this component.
	/// </summary>
	public Texture2D textureToDestroyOnDestroy;
	
	void OnDestroy()
	{
		try
		{
			if(textureToDestroyOnDestroy != null)
			{
				Texture2D.Destroy(textureToDestroyOnDestroy);
				textureToDestroyOnDestroy = null;
			}
		}
		catch(Exception exception)
		{
			Debug.Log(exception);
		}
	}
}
