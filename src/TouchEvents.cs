/// <summary>
/// What GetCurrentTouchEvent reports for the first finger or left mouse button this frame; a finger
/// held still gives None.
/// </summary>
public enum TouchEvents {
	None,
	Began,
	Moved,
	Ended,
	Canceled
}
