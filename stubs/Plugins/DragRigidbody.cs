// Stand-in for the standard-assets DragRigidbody script (not available here): the game only looks it up
// with GetComponent and destroys it, so it holds nothing.
using UnityEngine;

public class DragRigidbody : MonoBehaviour {
}
