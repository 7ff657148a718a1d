// Stand-in for Unity's Camera (engine not available here): holds its settings; nothing is rendered.
// ScreenPointToRay uses a real perspective projection from the camera's transform and the screen size.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				GameObject tagged = GameObject.FindWithTag("MainCamera");
				Camera camera = tagged != null ? tagged.GetComponent<Camera>() : null;
				return camera != null && camera.enabled ? camera : null;
			}
		}

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public RenderTexture targetTexture { get; set; }
		public RenderingPath actualRenderingPath { get { return RenderingPath.Forward; } }

		// The screen's width over height.
		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		// The ray from the camera through the screen point (pixels, origin bottom left), starting on the
		// near plane.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float x = Screen.width > 0 ? position.x / Screen.width * 2f - 1f : 0f;
			float y = Screen.height > 0 ? position.y / Screen.height * 2f - 1f : 0f;
			Vector3 local = new Vector3(x * tan * aspect, y * tan, 1f);
			Transform t = transform;
			return new Ray(t.position + t.rotation * (local * nearClipPlane), t.rotation * local);
		}

		public void Render()
		{
		}

		public void RenderWithShader(Shader shader, string replacementTag)
		{
		}

		public void ResetReplacementShader()
		{
		}
	}
}
