/*
 * Builds local playlists and loads the course design at the playlist cursor, either from disk or
 * from the web. CreateLocalPlaylistAsync fetches course design names asynchronously and stores the
 * new playlist in NavigationController.CurrentPlaylist; a call made while one is still running
 * returns false. LoadCurrentCourseDesignAsync calls back at once for local items. For web items it
 * logs in first if no token is held, and the login and download event handlers finish the work,
 * passing null to the callback on failure.
 */
using UnityEngine;
using System;

public class PlaylistManagerScript : MonoBehaviour {

	ApiClient apiClient;
	bool isCreatingPlaylist = false;
	bool isDownloadingCourseDesignInProgress = false;
	string currentCourseDesignName;
	/// <summary>
	/// Kept between calls so that the event handlers can answer later; each
	/// LoadCurrentCourseDesignAsync call replaces it.
	/// </summary>
	Action<CourseDesign> CourseDesignLoadedCallback;

	// Use this for initialization
	void Start () {

		apiClient = gameObject.GetComponent<ApiClient> ();
		if (apiClient == null) {
			apiClient = gameObject.AddComponent<ApiClient> ();
		}
		apiClient.LoginEvent += HandleLoginEvent;
		apiClient.DownloadCourseDesignEvent += HandleDownloadCourseDesignEvent;
	}

	void OnDestroy() {
		if (apiClient != null) {
			apiClient.LoginEvent -= HandleLoginEvent;
			apiClient.DownloadCourseDesignEvent -= HandleDownloadCourseDesignEvent;
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	public bool IsCreatingPlaylist {
		get { return isCreatingPlaylist; }
	}

	public bool IsDownloadingCourseDesignInProgress {
		get { return isDownloadingCourseDesignInProgress; }
	}

	public bool CreateLocalPlaylistAsync(CourseDesignTypes courseDesignType, string currentCourseDesignName) {
		if (isCreatingPlaylist) {
			return false;
		}
		isCreatingPlaylist = true;
		this.currentCourseDesignName = currentCourseDesignName;
		// CreateLocalPlaylist receives the names later and clears isCreatingPlaylist once the
		// playlist is stored.
		SpritePackages.CourseDesignNamesOfTypeAsync (courseDesignType, this, CreateLocalPlaylist);
		return true;
	}

	void CreateLocalPlaylist(System.Collections.Generic.List<string> names) {
		Playlist playlist = PlaylistFactory.CreatePlaylist (names, currentCourseDesignName);
		NavigationController.CurrentPlaylist = playlist;
		isCreatingPlaylist = false;
	}

	public void LoadCurrentCourseDesignAsync(Action<CourseDesign> callback) {
		this.CourseDesignLoadedCallback = callback;

		Playlist currentPlaylist = NavigationController.CurrentPlaylist;
		// With no playlist, or no current item, the callback is never called and no flag changes.
		if (currentPlaylist != null) {
			PlaylistItem currentItem = currentPlaylist.CurrentItem;
			if (currentItem != null) {
				if (currentPlaylist.Location == PlaylistItemLocations.Local) {
					CourseDesign courseDesign = SpritePackages.LoadCourseDesign (currentItem.Name);
					CourseDesignLoadedCallback(courseDesign);
				} else {
					isDownloadingCourseDesignInProgress = true;
					if (string.IsNullOrEmpty(ApiClient.Token)) {
						// The type name is passed as the user object, so HandleLoginEvent can
						// ignore logins started by other scripts on the shared client.
						apiClient.AuthenticateLocalUser (this.GetType().ToString());
					} else {
						DownloadCourseDesign ();
					}
				}
			}
		}
	}

	void DownloadCourseDesign() {
		if (NavigationController.CurrentPlaylist != null) {
			isDownloadingCourseDesignInProgress = true;
			apiClient.DownloadCourseDesignAsync (NavigationController.CurrentPlaylist.CurrentItem.Id);
		}
	}

	void HandleLoginEvent (object resp, string error, object userObject) {
		try {
			if (!object.Equals (this.GetType().ToString(), userObject)) {
				return;
			}
			if (resp != null) {
				DownloadCourseDesign ();
			} else {
				// A failed login clears the stored token, so the next web load authenticates
				// again.
				ApiClient.Token = null;
				isDownloadingCourseDesignInProgress = false;
				if (CourseDesignLoadedCallback != null) {
					CourseDesignLoadedCallback (null);
				}
			}
		} catch (Exception e) {	
			Debug.Log ("" + e);
		}
	}

	void HandleDownloadCourseDesignEvent (object resp, string error, object userObject) {

		// Cleared before the response is checked, so a failed download also ends the in-progress
		// state.
		isDownloadingCourseDesignInProgress = false;

		EvviTor.DownloadCourseDesignResponse goodResp = resp as EvviTor.DownloadCourseDesignResponse;
		if (goodResp != null) {

			// The web reply carries the design as XML, which is passed to the same loader that
			// local items use with a name.
			CourseDesign courseDesign = SpritePackages.LoadCourseDesign (goodResp.CourseDesignXml);

			if (CourseDesignLoadedCallback != null) {
				CourseDesignLoadedCallback (courseDesign);
			}
		} else {
			if (CourseDesignLoadedCallback != null) {
				CourseDesignLoadedCallback (null);
			}
		}
	}
}
