/*
 * Periodically reconciles locally stored horses with the server's sales records and shows a dialog
 * of completed sales. Update starts a sync at most every 10 minutes, once a token exists and 20
 * seconds after level load. DoSyncCoroutine gathers local pedigree ids and requests sales,
 * HandleGetSalesInfoEvent routes the reply, and UpdateHorsesCoroutine deletes horses this player
 * sold and sends their sale ids back. syncInProgress decides the route: a reply that arrives while
 * it is set drives deletion, and any other reply fills the dialog that OnGUI draws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;

using EvviTor;

public class SyncHorsesScript : MonoBehaviour
{
	private ApiClient apiClient;
	/// <summary>
	/// Static, so all instances share it; Start resets it to MinValue, so the first sync waits only
	/// for the token and level-load checks.
	/// </summary>
	private static DateTime lastSyncDateTime = DateTime.MinValue;

	private bool syncInProgress;

	private SaleInfo[] salesInfoToDisplay = null;
	private int currentSalesInfoIndexToDisplay;
	private Texture2D currentAnimalPreviewPhoto;
	/// <summary>
	/// Maps each pedigree guid to its local animal name; it is rebuilt on each sync and read by
	/// UpdateHorsesCoroutine to find sold horses.
	/// </summary>
	private Dictionary<Guid, string> localHorseIds = new Dictionary<Guid, string>();

	public bool SyncInProgress {
		get {
			return syncInProgress;
		}
	}

	private void Start() {
		apiClient = gameObject.GetComponent<ApiClient>();
		if (apiClient == null) {
			apiClient = gameObject.AddComponent<ApiClient>();
		}
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.GetSalesInfoEvent += HandleGetSalesInfoEvent;

		// Token is static on ApiClient, so a login done elsewhere skips authentication here.
		if (string.IsNullOrEmpty(ApiClient.Token)) {
			apiClient.AuthenticateLocalUser(GetType().ToString());
		}
		lastSyncDateTime = DateTime.MinValue;
	}

	private void HandleLoginEvent(object resp, string error, object userObject) {
		try {

		}
		catch (Exception ex) {
			UnityEngine.Debug.Log(ex);
		}
	}

	private void OnDestroy() {
		try {
			StopAllCoroutines();
			if (apiClient != null) {
				apiClient.LoginEvent -= HandleLoginEvent;
				apiClient.GetSalesInfoEvent -= HandleGetSalesInfoEvent;
			}
			if (currentAnimalPreviewPhoto != null) {
				Destroy(currentAnimalPreviewPhoto);
				currentAnimalPreviewPhoto = null;
			}
		}
		catch (Exception ex) {
			UnityEngine.Debug.Log(ex);
		}
	}

	private void Update() {
		if (string.IsNullOrEmpty(ApiClient.Token)) return;
		if (syncInProgress) return;
		// Don't sync in the first 20 seconds
		if (Time.timeSinceLevelLoad < 20) return;

		// With lastSyncDateTime at MinValue the first check passes at once; after that, a sync
		// runs only once 10 minutes have passed since the previous one began.
		if (lastSyncDateTime.AddMinutes(10) < DateTime.Now) {
			try {
				DoSyncNow();
			}
			catch (Exception ex) {
				UnityEngine.Debug.Log(ex);
				ErrorReporter.ReportErrorAsync("Base", "SyncHorsesScript", "Update", ex.ToString(), string.Empty);
			}
		}
	}

	public bool DoSyncNow() {
		if (syncInProgress) return false;

		// The flag and timestamp are set before the coroutine starts, so a second call in the same
		// frame returns false and a failed sync waits the full interval before retrying.
		syncInProgress = true;

		lastSyncDateTime = DateTime.Now;

		StartCoroutine(DoSyncCoroutine());
		return true;
	}

	private void OnGUI() {
		try {
			if (salesInfoToDisplay != null && salesInfoToDisplay.Length > 0) {
				// The dialog is 60% of the smaller screen side with a 16:9 photo: on 1920×1080 the
				// photo is 648 by 364.5 at x 636, y 108, with the label and button below it.
				float dialogWidth = Mathf.Min(Screen.width, Screen.height) * 0.6f;
				float dialogHeight = dialogWidth * 9f / 16;
				Rect dialogPhotoRect = new Rect((Screen.width - dialogWidth) / 2, Screen.height * 0.1f, dialogWidth, dialogHeight);

				Rect dialogMessageLabelRect = new Rect(dialogPhotoRect.x, dialogPhotoRect.yMax, dialogPhotoRect.width, UIUtils.dialogButtonHeight * 2);
				Rect dialogOkButtonRect = new Rect((Screen.width - UIUtils.dialogButtonWidth) / 2, dialogMessageLabelRect.yMax + UIUtils.dialogMargin, 
						UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight);


				SaleInfo si = salesInfoToDisplay[currentSalesInfoIndexToDisplay];
				// The preview texture is built once per shown sale and released on Next, when a
				// new report arrives, or in OnDestroy.
				if (currentAnimalPreviewPhoto == null) {
					currentAnimalPreviewPhoto = TextureLoader.CreateLinearTexture(si.Horse.PreviewPicture, true);
				}

				if (currentAnimalPreviewPhoto != null) {
					GUI.DrawTexture(dialogPhotoRect, currentAnimalPreviewPhoto);
				}

				string message;
				if (si.Price > 0) {
					// {2:n0} prints the price with group separators and no decimals, so 12500
					// becomes 12,500 in an English culture.
					message = string.Format("Congratulations! {0} purchased your horse {1} for {2:n0} coins.", 
						si.ToPlayer, si.HorseName, si.Price);
				} else {
					message = string.Format("Congratulations! {0} got your horse {1} for free.", 
						si.ToPlayer, si.HorseName);
				}
				GUI.Label(dialogMessageLabelRect, message, UIUtils.LabelStyleCenteredWhite);

				if (currentSalesInfoIndexToDisplay < salesInfoToDisplay.Length - 1) {
					if (GUI.Button(dialogOkButtonRect, "Next", UIUtils.BreedingButtonStyle)) {
						currentSalesInfoIndexToDisplay++;
						if (currentAnimalPreviewPhoto != null) {
							Destroy(currentAnimalPreviewPhoto);
							currentAnimalPreviewPhoto = null;
						}
					}
				}
				else {
					if (GUI.Button(dialogOkButtonRect, "Done", UIUtils.BreedingButtonStyle)) {
						// Clearing the array hides the dialog from the next OnGUI call onward.
						salesInfoToDisplay = null;
					}
				}
			}
		}
		catch (Exception ex) {
			UnityEngine.Debug.Log(ex);
		}
	}

	private IEnumerator DoSyncCoroutine() {
		// Waits one frame first, so the scan never runs inside the DoSyncNow call.
		yield return null;
		UnityEngine.Debug.Log("DoSyncCoroutine start");

		List<string> allAnimalNames = SpritePackages.AnimalNames;
		localHorseIds = new Dictionary<Guid, string>();
		foreach (string animalName in allAnimalNames) {
			try {
				if (!string.IsNullOrEmpty(animalName)) {
					Pedigree peg = SpritePackages.LoadAnimalPedigree(animalName);
					if (peg != null) {
						// If a guid appears twice, the first animal's name is kept.
						if (!localHorseIds.ContainsKey(peg.guid)) {
							localHorseIds.Add(peg.guid, peg.name);
						}
					}
				}
			}
			catch (Exception ex) {
				UnityEngine.Debug.Log(ex);
				ErrorReporter.ReportErrorAsync("Base", "SyncHorsesScript", "DoSyncCoroutine", ex.ToString(), string.Empty);
			}
			// A ten-frame pause per animal spreads pedigree loading over time instead of stalling
			// a single frame.
			for (int i = 0; i < 10; i++) {
				yield return null;
			}
		}

		try {
			UnityEngine.Debug.Log("Found " + localHorseIds.Count + " horses, checking status...");
			ResultSetFilter filter = new ResultSetFilter();
			filter.PageIndex = 0;
			// int.MaxValue rows per page requests every sale at once.
			filter.NumRowsPerPage = int.MaxValue;
			apiClient.GetSalesInfoAsync(SaleInfoTypes.MySales, false, null, filter);
		}
		catch (Exception ex) {
			UnityEngine.Debug.Log(ex);
		}
		yield return null;
	}

	private void HandleGetSalesInfoEvent(object resp, string error, object userObject) {
		try {
			UnityEngine.Debug.Log("HandleGetSalesInfoEvent resp = " + resp + ", error = " + error);
			GetSalesInfoResponse getSalesInfoResponse = resp as GetSalesInfoResponse;
			if (getSalesInfoResponse != null) {
				// This handler serves two requests. During a sync the reply drives deletion; after
				// UpdateHorsesCoroutine clears the flag, the reply to its report request is shown
				// as the sales dialog.
				if (syncInProgress) {
					UnityEngine.Debug.Log(getSalesInfoResponse.SalesInfo);
					StartCoroutine(UpdateHorsesCoroutine(getSalesInfoResponse.SalesInfo));
				}
				else {
					// show sales report
					currentSalesInfoIndexToDisplay = 0;
					if (currentAnimalPreviewPhoto != null) {
						Destroy(currentAnimalPreviewPhoto);
						currentAnimalPreviewPhoto = null;
					}
					salesInfoToDisplay = getSalesInfoResponse.SalesInfo;
				}
			}
			else {
				// A reply that is not a GetSalesInfoResponse ends the sync, so Update can retry
				// after the interval.
				syncInProgress = false;
				UnityEngine.Debug.Log(error);
			}
		}
		catch (Exception ex) {
			UnityEngine.Debug.Log(ex);
		}
	}

	private IEnumerator UpdateHorsesCoroutine(SaleInfo[] salesInfo) {
		UnityEngine.Debug.Log("Adding/Deleting horses...");
		Dictionary<Guid, string> localHorseIdsToDelete = new Dictionary<Guid, string>();
		List<long> saleIds = new List<long>();

		try {
			foreach (SaleInfo saleInfo in salesInfo) {
				// Only sales made by this player whose horse exists locally are acted on; HorseId
				// must be a guid string, or the Guid constructor throws.
				if (saleInfo.SoldByMe) {
					Guid horseId = new Guid(saleInfo.HorseId);
					if (localHorseIds.ContainsKey(horseId)) {
						// Any exception in this loop, such as Add throwing on a repeated horse id,
						// ends the collection, but horses already collected are still deleted.
						localHorseIdsToDelete.Add(horseId, localHorseIds[horseId]);
						saleIds.Add(saleInfo.Id);
					}
				}
			}
		}
		catch (Exception ex) {
			UnityEngine.Debug.Log(ex);
		}

		UnityEngine.Debug.Log("Horses to delete: " + localHorseIdsToDelete.Count);

		yield return null;

		foreach (string horseName in localHorseIdsToDelete.Values) {
			try {
				UnityEngine.Debug.Log("Deleting horse " + horseName);
				SpritePackages.DeleteAnimal(horseName);
				UnityEngine.Debug.Log("Deleted.");

				try {
					// The separate try keeps a failed notification, such as no object named Game,
					// from being reported as a failed deletion.
					GameObject.Find("Game").SendMessage("OnAnimalDeleted", horseName, SendMessageOptions.DontRequireReceiver);
				}
				catch (Exception ex) {
					UnityEngine.Debug.Log(ex);
					ErrorReporter.ReportErrorAsync("Base", "SyncHorsesScript", "UpdateHorsesCoroutine", ex.ToString(), string.Empty);
				}
			}
			catch (Exception ex) {
				UnityEngine.Debug.Log(ex);
				ErrorReporter.ReportErrorAsync("Base", "SyncHorsesScript", "UpdateHorsesCoroutine", ex.ToString(), string.Empty);
			}
			yield return null;
		}
		// Cleared before the report request below, so its reply goes to the dialog rather than
		// starting another deletion pass.
		syncInProgress = false;

		yield return null;

		// Send completed sales info ids to the server.
		try {
			if (saleIds.Count > 0) {
				ResultSetFilter filter = new ResultSetFilter();
				filter.PageIndex = 0;
				filter.NumRowsPerPage = 100;
				apiClient.GetSalesInfoAsync(SaleInfoTypes.MySales, true, saleIds.ToArray(), filter);
			}
		}
		catch (Exception ex) {
			UnityEngine.Debug.Log(ex);
		}
		UnityEngine.Debug.Log("DoSyncCoroutine finished");
	}

	// Call when animals have been updated
	// This is to record the update times of the files updated,
	// so that it sends the correct files to the Web.
	public static HorseData CreateHorseDataForUpdatingWeb(Pedigree pedigree, HorseMetadata metadataOnServer) {
		HorseData horseUpload = new HorseData();

		horseUpload.HorseId = pedigree.guid.ToString();
		horseUpload.HorseName = pedigree.name;

		// Pedigree
		string path = Paths.InfoPathToCustomAnimal(horseUpload.HorseName);
		horseUpload.PedigreeLastModifiedTime = DateUtils.GetTimeModifiedUtc(path);
		// Each of the five files is attached only when there is no server metadata or the local
		// modification time, converted from UTC to local, is later than the server's. The time is
		// recorded even when the bytes are not.
		if (metadataOnServer == null || horseUpload.PedigreeLastModifiedTime.ToLocalTime() > metadataOnServer.PedigreeLastModifiedTime) {
			if (SpritePackages.FileExists(path)) {
				horseUpload.Pedigree = File.ReadAllBytes(path);
			}
		}

		// Portrait picture
		path = Paths.PathToCustomAnimalPortraitPicture(horseUpload.HorseName);
		horseUpload.PortraitPictureLastModifiedTime = DateUtils.GetTimeModifiedUtc(path);
		if (metadataOnServer == null || horseUpload.PortraitPictureLastModifiedTime.ToLocalTime() > metadataOnServer.PortraitPictureLastModifiedTime) {
			if (SpritePackages.FileExists(path)) {
				horseUpload.PortraitPicture = File.ReadAllBytes(path);
			}
		}

		// Preview picture
		path = Paths.PathToCustomAnimalPreviewPicture(horseUpload.HorseName);
		horseUpload.PreviewPictureLastModifiedTime = DateUtils.GetTimeModifiedUtc(path);
		if (metadataOnServer == null || horseUpload.PreviewPictureLastModifiedTime.ToLocalTime() > metadataOnServer.PreviewPictureLastModifiedTime) {
			if (SpritePackages.FileExists(path)) {
				horseUpload.PreviewPicture = File.ReadAllBytes(path);
			}
		}

		// Texture
		path = Paths.PathToCustomAnimalTexture(horseUpload.HorseName, false);
		horseUpload.TextureLastModifiedTime = DateUtils.GetTimeModifiedUtc(path);
		if (metadataOnServer == null || horseUpload.TextureLastModifiedTime.ToLocalTime() > metadataOnServer.TextureLastModifiedTime) {
			if (SpritePackages.FileExists(path)) {
				byte[] imageData = File.ReadAllBytes(path);
				// LoadImage resizes the 4×4 texture to the image's own size. The image is
				// re-encoded as JPG at quality 95 for upload, and the temporary texture is then
				// destroyed.
				Texture2D texture = new Texture2D(4, 4, TextureFormat.RGB24, true);
				texture.LoadImage(imageData);
				texture.Apply(true, false);
				byte[] encodedTexture = texture.EncodeToJPG(95);

				horseUpload.Texture = encodedTexture;
				Destroy(texture);
				texture = null;
				imageData = null;
			}
		}

		// Mesh
		path = Paths.PathToCustomAnimalMesh(horseUpload.HorseName, "Horse");
		horseUpload.MeshLastModifiedTime = DateUtils.GetTimeModifiedUtc(path);
		if (metadataOnServer == null || horseUpload.MeshLastModifiedTime.ToLocalTime() > metadataOnServer.MeshLastModifiedTime) {
			if (SpritePackages.FileExists(path)) {
				horseUpload.Mesh = File.ReadAllBytes(path);
			}
		}

		return horseUpload;
	}
}
