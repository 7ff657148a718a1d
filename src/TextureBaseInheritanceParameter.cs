/// <summary>
/// Breeding looks for "FatherTextureType" and "MotherTextureType" in the names.
/// </summary>
public enum TextureBaseInheritanceParameter {
	CopyFatherTexture,
	CopyMotherTexture,
	UseFatherTextureTypeSameColor,
	UseFatherTextureTypeBrighterColor,
	UseFatherTextureTypeDarkerColor,
	UseMotherTextureTypeSameColor,
	UseMotherTextureTypeBrighterColor,
	UseMotherTextureTypeDarkerColor
}
