/// <summary>
/// Eleven steps from Start to Done, numbered zero to ten in declaration order.
/// </summary>
public enum BreedingState {
	Start,
	LoadFatherTexture,
	LoadMotherTexture,
	CreateBodyPartsMask,
	AnalyzeFatherTexture,
	AnalyzeParentTextures,
	DetermineChildTextureParameters,
	CreateChildTexturePixels,
	Wait1,
	CreateChildTexture,
	Done
}
