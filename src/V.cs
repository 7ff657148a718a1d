using System;

/// <summary>
/// A vertex position as saved in the customized mesh files (XML elements x, y and z).
/// </summary>
[Serializable]
public struct V {
	public float x;
	public float y;
	public float z;
}
