/*
 * The path and TextAsset Deserialize overloads only add their own null or missing checks, then
 * hand the bytes to the byte-array overload, which runs XmlSerializer over a MemoryStream.
 * Serialize(object) is the mirror; its path overload creates the target folder first and reports
 * any failure as false instead of throwing. The two converters copy vectors between V and Vector3
 * arrays element by element.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Saves and loads the game's data (pedigrees, course designs, scores, settings, scene configs,
/// mesh vertices) as XML. Loading gives null when the file is missing or cannot be read, which
/// the callers check for.
/// </summary>
public static class SerializationUtils
{
	public static object Deserialize(Type type, string path)
	{
		// A missing or empty path returns null without a log line; only a failed read is logged
		// here.
		if (string.IsNullOrEmpty(path) || !File.Exists(path)) {
			return null;
		}
		try {
			return Deserialize(type, File.ReadAllBytes(path));
		} catch (Exception e) {
			Debug.Log("Cannot read " + path + ": " + e.Message);
			return null;
		}
	}

	public static object Deserialize(Type type, TextAsset textAsset)
	{
		if (textAsset == null) {
			return null;
		}
		return Deserialize(type, textAsset.bytes);
	}

	public static object Deserialize(Type type, byte[] bytes)
	{
		// Empty input returns null without a log entry and never reaches XmlSerializer.
		if (bytes == null || bytes.Length == 0) {
			return null;
		}
		try {
			using (MemoryStream stream = new MemoryStream(bytes)) {
				return new XmlSerializer(type).Deserialize(stream);
			}
		} catch (Exception e) {
			Debug.Log("Cannot deserialize " + type.Name + ": " + e.Message);
			return null;
		}
	}

	public static byte[] Serialize(object obj)
	{
		using (MemoryStream stream = new MemoryStream()) {
			// Uses the runtime type, so a subclass is written with its own fields; obj must not be
			// null.
			new XmlSerializer(obj.GetType()).Serialize(stream, obj);
			return stream.ToArray();
		}
	}

	public static bool Serialize(object obj, string path)
	{
		try {
			// The folder is created first so a save into a new folder succeeds; an existing folder
			// is left as it is.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, Serialize(obj));
			return true;
		} catch (Exception e) {
			Debug.Log("Cannot save " + path + ": " + e.Message);
			return false;
		}
	}

	public static V[] ConvertToSerializableVectorArray(Vector3[] vectors)
	{
		// vectors must not be null; the result keeps the same length and order, copying x, y and z
		// one to one.
		V[] result = new V[vectors.Length];
		for (int i = 0; i < vectors.Length; i++) {
			result[i] = new V { x = vectors[i].x, y = vectors[i].y, z = vectors[i].z };
		}
		return result;
	}

	public static Vector3[] ConvertToVector3Array(V[] vectors)
	{
		Vector3[] result = new Vector3[vectors.Length];
		for (int i = 0; i < vectors.Length; i++) {
			result[i] = new Vector3(vectors[i].x, vectors[i].y, vectors[i].z);
		}
		return result;
	}
}
