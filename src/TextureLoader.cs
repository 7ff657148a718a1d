using System.IO;
using UnityEngine;

/// <summary>
/// Builds textures from image bytes (PNG or JPG): from a file, from the game's resources, or from
/// bytes received from the server.
/// </summary>
public static class TextureLoader
{
	public static Texture2D CreateTexture(byte[] bytes)
	{
		if (bytes == null || bytes.Length == 0) {
			return null;
		}
		Texture2D texture = new Texture2D(2, 2);
		if (!texture.LoadImage(bytes)) {
			Object.Destroy(texture);
			return null;
		}
		return texture;
	}

	/// <summary>
	/// A texture without mipmaps in linear colour space, as the menus show pictures; null if the
	/// bytes are missing or are not an image.
	/// </summary>
	public static Texture2D CreateLinearTexture(byte[] bytes, bool makeReadOnly)
	{
		if (bytes == null || bytes.Length == 0) {
			return null;
		}
		Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false, true);
		if (!texture.LoadImage(bytes)) {
			Object.Destroy(texture);
			return null;
		}
		texture.Apply(false, makeReadOnly);
		return texture;
	}

	/// <summary>
	/// The same from an image file; null if there is no such file.
	/// </summary>
	public static Texture2D CreateLinearTexture(string path, bool makeReadOnly)
	{
		if (string.IsNullOrEmpty(path) || !File.Exists(path)) {
			return null;
		}
		return CreateLinearTexture(File.ReadAllBytes(path), makeReadOnly);
	}

	/// <summary>
	/// Loads an image into the given texture, which takes the image's size. The path is a file
	/// (saved or downloaded by the game) or, when it is not rooted, a resource path with the image
	/// file's extension. Returns false if there is no such image.
	/// </summary>
	public static bool LoadImageIntoTexture(Texture2D texture, string path, bool readable)
	{
		if (texture == null || string.IsNullOrEmpty(path)) {
			return false;
		}

		byte[] bytes = null;
		if (File.Exists(path)) {
			bytes = File.ReadAllBytes(path);
		} else if (!Path.IsPathRooted(path)) {
			// Built-in images are kept as raw bytes, so they load at full quality whatever the
			// import settings of textures are.
			Object resource = Resources.Load(path);
			if (resource is TextAsset) {
				bytes = ((TextAsset)resource).bytes;
			} else if (resource is Texture2D) {
				bytes = ((Texture2D)resource).EncodeToPNG();
			}
		}
		if (bytes == null || !texture.LoadImage(bytes)) {
			return false;
		}
		// Textures that are painted on must stay readable; the others can free their CPU copy.
		texture.Apply(!readable, !readable);
		return true;
	}
}
