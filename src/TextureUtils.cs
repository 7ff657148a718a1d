using UnityEngine;

public static class TextureUtils
{
	/// <summary>
	/// A render texture of 8 bits per channel (RGBA) with a 24-bit depth buffer.
	/// </summary>
	public static RenderTexture CreateRenderTextureWithUInt32R8G8B8A8Format(int width, int height)
	{
		return new RenderTexture(width, height, 24);
	}
}
