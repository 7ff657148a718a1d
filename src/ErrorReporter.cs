/*
 * Queues error reports in static state and forwards them through an ApiClient once a login token
 * exists. ReportErrorAsync builds each EvviTor.ErrorInfo and queues it. When ActiveApiClient
 * resolves, it then passes every queued entry to ReportError. Both lookups rely on a GameObject
 * named "Game", and its ErrorReporter and ApiClient components are added when missing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ErrorReporter : MonoBehaviour
{
	/// <summary>
	/// Pending reports shared by all callers; the list never grows past the session cap, and later
	/// errors are dropped.
	/// </summary>
	private static List<EvviTor.ErrorInfo> errorsList = new List<EvviTor.ErrorInfo>();
	private static int numReportedErrors = 0;
	private const int MAX_REPORTED_ERRORS_PER_SESSION = 30;

	/// <summary>
	/// Null when no "Game" object is found; otherwise the ErrorReporter on it, created if missing.
	/// </summary>
	private static ErrorReporter Reporter 
	{
		get {
			// Game instance
			GameObject gameGo = GameObject.Find("Game");
			if (gameGo != null) {

				// Error reporter instance
				ErrorReporter reporter = gameGo.GetComponent<ErrorReporter>();
				if (reporter == null) {
					reporter = gameGo.AddComponent<ErrorReporter>();
				}

				return reporter;
			}
			return null;
		}
	}
	
	// Get active ApiClient if there is logged in user
	private static ApiClient ActiveApiClient {
		get {
			ApiClient apiClient = Reporter.gameObject.GetComponent<ApiClient> ();
			if (apiClient == null) {
				apiClient = Reporter.gameObject.AddComponent<ApiClient> ();
			}
			Debug.Log ("apiClient = " + apiClient);
			if (apiClient != null) {
				Debug.Log ("ApiClient.Token is set = " + !string.IsNullOrEmpty(ApiClient.Token));
				// Without a non-empty static token the property yields null, so reports stay
				// queued for a later call.
				if (!string.IsNullOrEmpty(ApiClient.Token)) {
					return apiClient;
				}
			}
			return null;
		}
	}
	
	public static void ReportErrorAsync(string category, string scriptName, string methodName, string exception, string variables) 
	{
		Debug.Log ("ReportErrorAsync");
		// With the cap at 30, calls still run while the count equals 30, and one call may send the
		// whole queue and push the count past 30.
		if (numReportedErrors > MAX_REPORTED_ERRORS_PER_SESSION) {
			return;
		}
		
		try {
			EvviTor.ErrorInfo error = new EvviTor.ErrorInfo();
			error.Category = category;
			error.ScriptName = scriptName;
			error.MethodName = methodName;
			error.Exception = exception;
			error.Variables = variables;
			// This separate try keeps the error queued even if reading SystemInfo fails.
			try {
				error.DeviceModel = SystemInfo.deviceModel;
				error.DeviceName = SystemInfo.deviceName;
				error.DeviceType = SystemInfo.deviceType.ToString();
				error.OperatingSystem = SystemInfo.operatingSystem;
			} catch(Exception ex) {
				Debug.Log(ex);
			}
			
			if (errorsList.Count < MAX_REPORTED_ERRORS_PER_SESSION) {
				errorsList.Add(error);
			}
			
			Debug.Log ("ActiveApiClient = " + ActiveApiClient);
			if (ActiveApiClient != null) {
				// A copy is iterated because entries that are handed off are removed from
				// errorsList inside the loop.
				List<EvviTor.ErrorInfo> tmpErrorsList = new List<EvviTor.ErrorInfo>();
				tmpErrorsList.AddRange (errorsList);
				foreach(EvviTor.ErrorInfo err in tmpErrorsList) {
					bool result = ReportError(err);
					Debug.Log ("Report error success = " + result);
					if (result) {
						errorsList.Remove(err);
						numReportedErrors++;	
					}
				}
			}
		} catch(Exception ex) {
			Debug.Log(ex);
		}
	}
	
	private static bool ReportError(EvviTor.ErrorInfo error)
	{
		// True means the report was passed to ApiClient.ReportErrorAsync, not that the server
		// accepted it.
		ErrorReporter reporter = Reporter;
		if (reporter != null) {
			
			ActiveApiClient.ReportErrorAsync(error);
			
			return true;
		}
		return false;
	}
}
