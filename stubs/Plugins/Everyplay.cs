// Stand-in for the Everyplay video recording and sharing SDK (a device service, not available here):
// recording is not supported, so nothing is ever recorded or shared.
public static class Everyplay {

	public delegate void ReadyForRecordingDelegate(bool enabled);
	public delegate void RecordingStartedDelegate();
	public delegate void RecordingStoppedDelegate();

	public static event ReadyForRecordingDelegate ReadyForRecording;
	public static event RecordingStartedDelegate RecordingStarted;
	public static event RecordingStoppedDelegate RecordingStopped;

	public static void Initialize() {
	}

	public static bool IsRecordingSupported() {
		return false;
	}

	public static bool IsRecording() {
		return false;
	}

	public static void SetMaxRecordingMinutesLength(int minutes) {
	}

	public static void SetMetadata(string key, object value) {
	}

	public static void StartRecording() {
	}

	public static void StopRecording() {
	}

	public static void ShowSharingModal() {
	}

	public static void PlayLastRecording() {
	}
}
