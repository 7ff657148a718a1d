/*
 * Loads award prefabs and preview images from built-in resources, using Paths keyed by award type,
 * set number, place and country. Award objects are placed on a rider or bridle by copying a named
 * placeholder's local transform, and removed again by tag. Award previews are composited onto
 * textures. Each preview loaded for compositing is unloaded right after drawing. The composed
 * texture is either a fresh copy of the contest background or the caller's photo changed in place.
 */
using UnityEngine;

public class AwardFactory {

	
	
	public AwardFactory ()
	{
	}
	
	/// <summary>
	/// Tries the requested set and country first. If no prefab exists there, it falls back to set 1
	/// of the Olympics country for the same place, and returns null only when that also fails. The
	/// result is a new scene object that the caller has to attach or destroy.
	/// </summary>
	public static GameObject LoadAward(AwardTypes type, int awardSetNumber, int competitionPlaceNumber, RosetteCountries country) {
		
		var path = Paths.PathToBuiltinAward(type, awardSetNumber, competitionPlaceNumber, country);
		var prefab = (GameObject)Resources.Load(path);
		
		if (prefab == null)
		{
			path = Paths.PathToBuiltinAward(type, 1, competitionPlaceNumber, RosetteCountries.Olympics);
			prefab = (GameObject)Resources.Load(path);
		}
		
		if (prefab != null)
			return Object.Instantiate(prefab);
		
		return null;
	}
	
	/// <summary>
	/// Returns whatever Resources.Load finds at the path, null when nothing exists, with no
	/// fallback, unlike LoadAward.
	/// </summary>
	public static Texture2D LoadAwardPreviewImage(AwardTypes type, int awardSetNumber, int competitionPlaceNumber, RosetteCountries country) {
		
		var path = Paths.PathToBuiltinAwardPreviewImage(type, awardSetNumber, competitionPlaceNumber, country);
		var texture = (Texture2D)Resources.Load(path);
		return texture;
	}
	
	public static void AttachMedalToRider(GameObject medal, GameObject rider) {
		var placeholder = GameObjectUtils.SearchHierarchy(rider, "MedalPlaceholder").transform;
		Attach(medal, placeholder);
	}
	
	public static void DetachMedalFromRider(GameObject rider) {
		Detach("Medal", rider);
	}
	
	public static void AttachRosetteToBridle(GameObject rosette, GameObject bridle, bool rightSide) {
		// rightSide picks the RosettePlaceholderRight child, otherwise RosettePlaceholderLeft.
		var placeholder = GameObjectUtils.SearchHierarchy(bridle, "RosettePlaceholder" + (rightSide ? "Right" : "Left")).transform;
		Attach(rosette, placeholder);
	}
	
	public static void DetachRosetteFromBridle(GameObject bridle) {
		Detach("Rosette", bridle);
	}
	
	public static void AttachTrophyToRider(GameObject trophy, GameObject rider) {
		var placeholder = GameObjectUtils.SearchHierarchy(rider, "TrophyPlaceholder").transform;
		Attach(trophy, placeholder);
	}
	
	public static void DetachTrophyFromRider(GameObject rider) {
		Detach("Trophy", rider);
	}
	
	/// <summary>
	/// The object becomes a sibling of the placeholder, not its child. It takes over the
	/// placeholder's local position, rotation and scale, so it sits exactly where the placeholder
	/// was authored.
	/// </summary>
	static void Attach(GameObject obj, Transform placeholder) {
		obj.transform.parent = placeholder.parent;
		obj.transform.localPosition = placeholder.localPosition;
		obj.transform.localRotation = placeholder.localRotation;
		obj.transform.localScale = placeholder.localScale;
	}
	
	/// <summary>
	/// Destroys each transform the tag search returns, for example all objects tagged Medal.
	/// Object.Destroy takes effect at the end of the frame, so they are still present until then.
	/// </summary>
	static void Detach(string tag, GameObject parent) {
		var placeholders = GameObjectUtils.SearchHierarchyAllTag(parent.transform, tag);
		foreach (var placeholder in placeholders) {
			Object.Destroy(placeholder.gameObject);
		}
	}
	
	/// <summary>
	/// Paints the place-1 preview of each award whose number is above zero onto a copy of the
	/// Contest GUI texture. For the rosette, y is the result height minus 1.05 times the rosette
	/// height; a 512-pixel result and a 128-pixel rosette give 512 - 134.4 = 377.6. A number of
	/// zero or less skips that award.
	/// </summary>
	public static Texture2D CreateContestPreview(int awardTrophyNumber, int awardMedalNumber, int awardRosetteNumber, RosetteCountries country, bool makeNoLongerReadable) {
		// Instantiating gives a separate copy, so painting leaves the shared loaded asset
		// unchanged.
		Texture2D result = (Texture2D)Object.Instantiate(Resources.Load(Paths.BuiltInGUITexturePath("Contest")));
		// A failure while painting is only logged. The partly painted texture is still applied and
		// returned.
		try {
			if (awardRosetteNumber > 0)
			{
				Texture2D rosette = AwardFactory.LoadAwardPreviewImage(AwardTypes.Rosette, awardRosetteNumber, 1, country);
				if (rosette != null) {
					PaintUtils.DrawTextureHighAlphaTopLeft(rosette, result, result.width-rosette.width, result.height - rosette.height * 1.05f);
				}
				Resources.UnloadAsset(rosette);
			}
			
			if (awardTrophyNumber > 0)
			{
				Texture2D trophy = AwardFactory.LoadAwardPreviewImage(AwardTypes.Trophy, awardTrophyNumber, 1, country);
				if (trophy != null) {
					PaintUtils.DrawTextureHighAlphaTopLeft(trophy, result, result.width-trophy.width, trophy.height * 0.05f);
				}
				Resources.UnloadAsset(trophy);
			}

			if (awardMedalNumber > 0)
			{
				Texture2D medal = AwardFactory.LoadAwardPreviewImage(AwardTypes.Medal, awardMedalNumber, 1, country);
				if (medal != null) {
					PaintUtils.DrawTextureHighAlphaTopLeft(medal, result, 0, result.height - medal.height * 1.0f);
				}
				Resources.UnloadAsset(medal);
			}
		}
		catch (System.Exception e) {
			Debug.Log(e);
		}
		
		// Apply uploads the painted pixels without mipmaps. When makeNoLongerReadable is true, the
		// CPU copy is released and the texture can no longer be read or painted.
		result.Apply(false, makeNoLongerReadable);
			
		return result;
	}

	/// <summary>
	/// Paints onto horsePhoto itself rather than a copy, and uses the given rank to pick each award
	/// image. Each award is scaled to 0.7 of the photo height; a 400-pixel photo and a 256-pixel
	/// medal give 280 / 256 ≈ 1.09.
	/// </summary>
	public static Texture2D CreateContestResultPreviewCompressedReadonly(Texture2D horsePhoto, int rank, int awardTrophyNumber, int awardMedalNumber, int awardRosetteNumber, RosetteCountries country) {
		if (awardMedalNumber > 0)
		{
			Texture2D medal = AwardFactory.LoadAwardPreviewImage(AwardTypes.Medal, awardMedalNumber, rank, country);
			if (medal != null) {
				PaintUtils.DrawTextureNonBlackHighAlphaTopLeftScaled(medal, horsePhoto, 0, 0, 0.7f*horsePhoto.height/medal.height);
			}
			Resources.UnloadAsset(medal);
		}
		
		if (awardRosetteNumber > 0)
		{
			Texture2D rosette = AwardFactory.LoadAwardPreviewImage(AwardTypes.Rosette, awardRosetteNumber, rank, country);
			if (rosette != null) {
				float scale = 0.7f*horsePhoto.height/rosette.height;
				// Subtracting the scaled width puts the rosette's right edge on the photo's right
				// edge.
				PaintUtils.DrawTextureNonBlackHighAlphaTopLeftScaled(rosette, horsePhoto, horsePhoto.width-rosette.width*scale, 0, scale);
			}
			Resources.UnloadAsset(rosette);
		}
		
		if (awardTrophyNumber > 0)
		{
			Texture2D trophy = AwardFactory.LoadAwardPreviewImage(AwardTypes.Trophy, awardTrophyNumber, rank, country);
			if (trophy != null) {
				float scale = 0.7f*horsePhoto.height/trophy.height;
				// Offsetting by 1.6 times the scaled width places the trophy further left than the
				// rosette, and it starts at half the photo height.
				PaintUtils.DrawTextureNonBlackHighAlphaTopLeftScaled(trophy, horsePhoto, (int) (horsePhoto.width-trophy.width*scale*1.6f),horsePhoto.height/2, scale);
			}
			Resources.UnloadAsset(trophy);
		}

		// Compression happens while the pixels are still readable. Apply(true, true) then builds
		// mipmaps and drops the CPU copy, so the returned photo cannot be painted again.
		horsePhoto.Compress(true);
		horsePhoto.Apply(true, true);
			
		return horsePhoto;
	}

	
}
