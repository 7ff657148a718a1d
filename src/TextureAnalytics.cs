/*
 * Turns a color-coded mask texture into a per-pixel BodyPart array, then measures a second texture
 * of the same size against it: color counts and percentages per body part, spots of chosen colors,
 * and average brightness or color. Most public analyses come in pairs, where a Texture2D overload
 * reads the texture's pixels and decodes the mask, then calls an array overload that does the
 * work. The array overloads take the pixel and mask arrays as the same square image in row-major
 * order, with side length the square root of the array length. Color grouping, merging and spot
 * growth all compare colors through ColorDiff2, so their tolerances share its 0 to 1 scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextureAnalytics
{
	public TextureAnalytics()
	{
	}

	/// <summary>
	/// Mask colors must match a key exactly, alpha included, to be recognised; every other value
	/// becomes BodyPart.Unknown where this map is used. White maps to None, which the analyses
	/// below use to skip pixels. Adding a color that is already a key makes Dictionary.Add throw.
	/// </summary>
	public static Dictionary<Color, BodyPart> ColorBodyPartDictionary()
	{
		Dictionary<Color, BodyPart> dictionary = new Dictionary<Color, BodyPart>();
		dictionary.Add(Color.black, BodyPart.Eyes);
		dictionary.Add(ColorFrom255rgb(255, 255, 127), BodyPart.BrowFur);
		dictionary.Add(ColorFrom255rgb(255, 127, 0), BodyPart.Snout);
		dictionary.Add(ColorFrom255rgb(255, 255, 255), BodyPart.None);
		dictionary.Add(ColorFrom255rgb(0, 64, 64), BodyPart.LBack1);
		dictionary.Add(ColorFrom255rgb(0, 64, 0), BodyPart.RBack1);
		dictionary.Add(ColorFrom255rgb(0, 128, 128), BodyPart.LBack2);
		dictionary.Add(ColorFrom255rgb(0, 128, 0), BodyPart.RBack2);
		dictionary.Add(ColorFrom255rgb(0, 192, 192), BodyPart.LBack3);
		dictionary.Add(ColorFrom255rgb(0, 192, 0), BodyPart.RBack3);
		dictionary.Add(ColorFrom255rgb(0, 255, 255), BodyPart.LBack4);
		dictionary.Add(ColorFrom255rgb(0, 255, 0), BodyPart.RBack4);
		dictionary.Add(ColorFrom255rgb(255, 255, 0), BodyPart.Horns);
		dictionary.Add(ColorFrom255rgb(255, 0, 0), BodyPart.Cheek);
		dictionary.Add(ColorFrom255rgb(64, 0, 0), BodyPart.Muzzle);
		return dictionary;
	}

	/// <summary>
	/// Converts 0–255 channels to Unity's 0–1 floats with alpha 1, for example 64 becomes about
	/// 0.251.
	/// </summary>
	static Color ColorFrom255rgb(int r, int g, int b)
	{
		return new Color( r / 255f, g / 255f, b / 255f );
	}
	
	/// <summary>
	/// Loads the mask through Resources and decodes it, then drops the reference and asks Unity to
	/// unload unused assets so the loaded texture can be released once only the decoded array is
	/// needed.
	/// </summary>
	public static BodyPart[] BodyPartPixelsFromMaskTexture(string pathToMaskTexture)
	{
		Texture2D maskTex = (Texture2D)Resources.Load(pathToMaskTexture);
		
		BodyPart[] retVal = BodyPartPixelsFromMaskTexture(maskTex);
		
		maskTex = null;
		GC.Collect();
		Resources.UnloadUnusedAssets();
		
		return retVal;
	}

   	/// <summary>
   	/// Assumes a square texture: the array is width squared and each pixel goes to index x +
   	/// y*width. For example, on a 4-wide mask pixel (1,2) lands at 9. This matches the order
   	/// GetPixels32 returns, so the result lines up with the texture arrays used below.
   	/// </summary>
   	public static BodyPart[] BodyPartPixelsFromMaskTexture(Texture2D maskTexture)
   	{
		int w = maskTexture.width;
		BodyPart[] pixelsBodyParts = new BodyPart[w * w];
		
		Dictionary<Color, BodyPart> colorBodyPartDictionary = ColorBodyPartDictionary();
   		for (int yt = 0; yt < maskTexture.height; yt++)
   		{
			int yOffset = yt * w;
			
			for (int xt = 0; xt < maskTexture.width; xt++)
			{
				int index = xt + yOffset;
				
				Color maskColor = maskTexture.GetPixel(xt, yt);
				BodyPart bodyPart = ( !colorBodyPartDictionary.ContainsKey(maskColor) ) ? BodyPart.Unknown : colorBodyPartDictionary[maskColor];
				
				pixelsBodyParts[index] = bodyPart;
			}
		}
		
		return pixelsBodyParts;
	}
	
	
	
	/// <summary>
	/// Rebuilds the color map on every call, so per-pixel use over a whole texture costs far more
	/// than decoding it once with BodyPartPixelsFromMaskTexture.
	/// </summary>
	public static BodyPart BodyPartAtPixels(Texture2D maskTexture, int x, int y)
   	{
		Dictionary<Color, BodyPart> colorBodyPartDictionary = ColorBodyPartDictionary();
		Color maskColor = maskTexture.GetPixel(x, y);
		return ( !colorBodyPartDictionary.ContainsKey(maskColor) ) ? BodyPart.Unknown : colorBodyPartDictionary[maskColor];
	}



	/// <summary>
	/// Only the widths are compared; the array overload then checks the total pixel counts.
	/// </summary>
	public static Dictionary<BodyPart, Dictionary<Color, int>> PixelsPerColorBodyPart(Texture2D texture, Texture2D mask, float colorTolerance, int stepPixels)
	{
		if (texture.width != mask.width)
		{
			Debug.Log("Texture size "+texture.width+" is different than mask size "+mask.width);
			return null;
		}
		Color32[] texturePixels = texture.GetPixels32();
		BodyPart[] maskPixels = BodyPartPixelsFromMaskTexture(mask);
		
		return PixelsPerColorBodyPart(texturePixels, maskPixels, colorTolerance, stepPixels);
	}
	
	
	
	/// <summary>
	/// Samples every stepPixels-th column and row, so stepPixels must be at least 1. Each sample
	/// adds stepPixels to its color's count, not stepPixels squared. Within each body part, None
	/// included, a sample joins the nearest existing color if ColorDiff2 is at most colorTolerance,
	/// otherwise it starts a new color keyed by its own value. The keys found depend on the order
	/// pixels are visited.
	/// </summary>
	public static Dictionary<BodyPart, Dictionary<Color, int>> PixelsPerColorBodyPart(Color32[] texturePixels, BodyPart[] maskPixels, float colorTolerance, int stepPixels)
	{
		if (texturePixels.Length != maskPixels.Length)
		{
			Debug.Log("Texture array size "+texturePixels.Length+" is different than mask array size "+maskPixels.Length);
			return null;
		}
		
		int w = (int)Mathf.Sqrt((float)texturePixels.Length);
		Dictionary<BodyPart, Dictionary<Color, int>> colorsBodyPart = new Dictionary<BodyPart, Dictionary<Color, int>>();
		
		for (int y = 0; y < w; y += stepPixels)
		{
			int yOffset = y * w;
			
			for (int x = 0; x < w; x += stepPixels)
			{
				int index = x + yOffset;
				
				BodyPart bodyPart = maskPixels[index];
				
				Color c = texturePixels[index];
				if (!colorsBodyPart.ContainsKey(bodyPart))
				{
				    colorsBodyPart.Add(bodyPart, new Dictionary<Color, int>());
				}
				// For an empty group, findNearestColor returns white, so a first sample within
				// tolerance of white is counted under pure white and not under its own value.
				Color nearestColor = findNearestColor(colorsBodyPart[bodyPart], c);
				if ( ColorDiff2(c, nearestColor) > colorTolerance )
				{
					nearestColor = c;
				}
				
				if (colorsBodyPart[bodyPart].ContainsKey(nearestColor))
				{
				    colorsBodyPart[bodyPart][nearestColor] += stepPixels;
				}else
				{
				    colorsBodyPart[bodyPart].Add(nearestColor, stepPixels);
				}
			}
		}
		
		return colorsBodyPart;
	}



	/// <summary>
	/// Same grouping as PixelsPerColorBodyPart but in one pool for the whole texture, with mask
	/// pixels marked None skipped.
	/// </summary>
	public static Dictionary<Color, int> PixelsPerColor(Color32[] texturePixels, BodyPart[] maskPixels, float colorTolerance, int stepPixels)
	{
		if (texturePixels.Length != maskPixels.Length)
		{
			Debug.Log("PixelsPerColor: Texture array size "+texturePixels.Length+" is different than mask array size "+maskPixels.Length);
			return null;
		}
		
		int w = (int)Mathf.Sqrt((float)texturePixels.Length);
		Dictionary<Color, int> colors = new Dictionary<Color, int>();
		
		for (int y = 0; y < w; y += stepPixels)
		{
			int yOffset = y * w;
			
			for (int x = 0; x < w; x += stepPixels)
			{
				int index = x + yOffset;
				
				BodyPart bodyPart = maskPixels[index];
				if (bodyPart == BodyPart.None) continue;
				
				Color c = texturePixels[index];
				Color nearestColor = findNearestColor(colors, c);
				if ( ColorDiff2(c, nearestColor) > colorTolerance )
				{
					nearestColor = c;
				}
				
				if (colors.ContainsKey(nearestColor))
				{
				    colors[nearestColor] += stepPixels;
				}else
				{
				    colors.Add(nearestColor, stepPixels);
				}
			}
		}
		
		return colors;
	}
	
	
	
	/// <summary>
	/// Works on a copy, so the caller's counts are not changed. Each merge coefficient runs one
	/// MergeColorGroups pass in the given order, and each pass merges the output of the one before.
	/// Percentages are out of the merged total. For example, counts 30 and 10 give 75 and 25. An
	/// empty input gives an empty result without dividing by zero.
	/// </summary>
	public static Dictionary<Color, float> ColorPercentages(Dictionary<Color, int> pixelsPerColor, params float[] mergeCoefficientsArray)
	{
		Dictionary<Color, int> mergedPixelsPerColor = new Dictionary<Color, int>(pixelsPerColor);
		foreach (float mergeCoefficient in mergeCoefficientsArray)
		{
			mergedPixelsPerColor = MergeColorGroups(mergedPixelsPerColor, mergeCoefficient);
		}
		
		int pixelCount = 0;
		foreach (int pixelsCount in mergedPixelsPerColor.Values)
		{
			pixelCount += pixelsCount;
		}
		
		Dictionary<Color, float> colorPercentages = new Dictionary<Color, float>();
		foreach (Color c in mergedPixelsPerColor.Keys)
		{
			int count = mergedPixelsPerColor[c];
			float percent = (100*count) / (1.0f*pixelCount);
			colorPercentages.Add(c, percent);
		}
		
		return colorPercentages;
	}



	/// <summary>
	/// Applies the same merge passes to each body part separately, so percentages add up to 100
	/// within each body part, not across them.
	/// </summary>
	public static Dictionary<BodyPart, Dictionary<Color, float>> ColorPercentages(Dictionary<BodyPart, Dictionary<Color, int>> pixelsPerColorBodyPart, params float[] mergeCoefficientsArray)
	{
		Dictionary<BodyPart, Dictionary<Color, float>> result = new Dictionary<BodyPart, Dictionary<Color, float>>();
		
		foreach (BodyPart bodyPart in pixelsPerColorBodyPart.Keys)
		{
			Dictionary<Color, int> pixelsPerColor = pixelsPerColorBodyPart[bodyPart];
			Dictionary<Color, float> colorPercentages = ColorPercentages(pixelsPerColor, mergeCoefficientsArray);
			
			result.Add(bodyPart, colorPercentages);
		}
		
		return result;
	}
	
	
	/// <summary>
	/// minDiff starts at 1, the cap of ColorDiff2, so a key is chosen only if its distance is
	/// strictly below 1. If no key qualifies, white is returned.
	/// </summary>
	private static Color findNearestColor(Dictionary<Color, int> pixelsPerColor, Color color)
	{
		Color nearestColor = Color.white;
		float minDiff = 1.0f;
		foreach (Color c in pixelsPerColor.Keys)
		{
			float diff = ColorDiff2(c, color);
			if (diff < minDiff)
			{
				nearestColor = c;
				minDiff = diff;
			}
		}
		
		return nearestColor;
	}
	
	
	/// <summary>
	/// Mean absolute channel difference, from 0 to 1. For example, black against white gives
	/// (1+1+1)/3 = 1. Alpha is ignored.
	/// </summary>
	public static float ColorDiff(Color color1, Color color2)
	{
		float diffR = Mathf.Abs(color1.r - color2.r);
		float diffG = Mathf.Abs(color1.g - color2.g);
		float diffB = Mathf.Abs(color1.b - color2.b);
		float diff = (diffR + diffG + diffB)/3f;
		
		return diff;
	}
	
	
	/// <summary>
	/// Converts both colors to LABColor and scales LABColor.Distance2 by 1/100, capping it at 1.
	/// Tolerances above 1 can therefore never be exceeded.
	/// </summary>
	public static float ColorDiff2(Color color1, Color color2)
	{
		LABColor lab1 = new LABColor(color1);
		LABColor lab2 = new LABColor(color2);
		float result = LABColor.Distance2(lab1, lab2) / 100f;
		
		if (result > 1f) result = 1f;
		return result;
	}
	
	/// <summary>
	/// Greedy and not transitive. Each unprocessed color, taken in key order, claims every
	/// remaining color within maxDiff of itself, not of the group. The group is then replaced by
	/// its count-weighted average color with the summed count. For example, A with 10 and B with 30
	/// at a distance of 0.02, with maxDiff 0.05, become 0.25A + 0.75B with count 40.
	/// </summary>
	public static Dictionary<Color, int> MergeColorGroups(Dictionary<Color, int> pixelsPerColor, float maxDiff)
	{
		Dictionary<Color, int> unprocessedPixelsPerColor = new Dictionary<Color, int>(pixelsPerColor);
		Dictionary<Color, int> mergedPixelsPerColor = new Dictionary<Color, int>();

		foreach (Color c in pixelsPerColor.Keys)
		{
			if ( !unprocessedPixelsPerColor.ContainsKey(c) ) continue;
			
			Dictionary<Color, int> group = new Dictionary<Color, int>();
			
			group.Add(c, unprocessedPixelsPerColor[c]);
			unprocessedPixelsPerColor.Remove(c);

			foreach (Color c2 in pixelsPerColor.Keys)
			{
				if ( !unprocessedPixelsPerColor.ContainsKey(c2) ) continue;
				
				float diff = ColorDiff2(c, c2);

				if (diff < maxDiff)
				{
					group.Add(c2, unprocessedPixelsPerColor[c2]);
					unprocessedPixelsPerColor.Remove(c2);
				}
			}

			Dictionary<Color, int> merged = MergeWeighted(group);
			foreach (Color mergedColor in merged.Keys)
			{
				mergedPixelsPerColor.Add(mergedColor, merged[mergedColor]);
			}
		}
		
		return mergedPixelsPerColor;
	}
	
	
	
	/// <summary>
	/// Each pair's key is its weight. The result is the weight-normalised average with alpha 1. An
	/// empty list gives black, because no term is added.
	/// </summary>
	public static Color MergeColorsWeighted(List<KeyValuePair<float, Color>> pixelsPerColor)
	{
		float total = 0.0f;
		foreach (KeyValuePair<float, Color> cs in pixelsPerColor)
		{
			total += cs.Key;
		}

		float r = 0.0f;
		float g = 0.0f;
		float b = 0.0f;

		foreach (KeyValuePair<float, Color> cs in pixelsPerColor)
		{
			float weigth = ((float)cs.Key / (total*1.0f));
			Color c = cs.Value;
			
			r += c.r * weigth;
			g += c.g * weigth;
			b += c.b * weigth;
		}
		
		Color result = new Color(r, g, b);
		
		return result;
	}
	


	/// <summary>
	/// Collapses the whole group into one entry holding the weighted average color and the total
	/// count.
	/// </summary>
	private static Dictionary<Color, int> MergeWeighted(Dictionary<Color, int> pixelsPerColor)
	{
		Dictionary<Color, int> result = new Dictionary<Color, int>();
		int total = 0;
		
		foreach (int i in pixelsPerColor.Values)
		{
			total += i;
		}
		
		float r = 0.0f;
		float g = 0.0f;
		float b = 0.0f;

		foreach (Color c in pixelsPerColor.Keys)
		{
			float weigth = ((float)pixelsPerColor[c] / (total*1.0f));
			
			r += c.r * weigth;
			g += c.g * weigth;
			b += c.b * weigth;
		}
		
		Color color = new Color(r, g, b);
		
		result.Add(color, total);

		return result;
	}



	/// <summary>
	/// Decodes the texture and mask and passes the arguments unchanged to the array overload.
	/// </summary>
	public static List<ColorSpot> FindColorSpots(Texture2D texture, Texture2D mask, int stepPixels, Color mainColor, float mainColorTolerance, List<Color> spotColors, float spotFindColorTolerance, float colorTolerance, int minPixelsPerSpot)
	{
		Color32[] texturePixels = texture.GetPixels32();
		BodyPart[] maskPixels = BodyPartPixelsFromMaskTexture(mask);
		
		return FindColorSpots(texturePixels, maskPixels, stepPixels, mainColor, mainColorTolerance, spotColors, spotFindColorTolerance, colorTolerance, minPixelsPerSpot);
	}
	
	
	
	/// <summary>
	/// Seeds start at stepPixels, not 0, so the first row and column are never seeds. A seed is
	/// skipped if it is None, already recorded in processedPoints, or closer than
	/// mainColorTolerance to mainColor. It is then tested against the spot colors in list order.
	/// </summary>
	public static List<ColorSpot> FindColorSpots(Color32[] texturePixels, BodyPart[] maskPixels, int stepPixels, Color mainColor, float mainColorTolerance, List<Color> spotColors, float spotFindColorTolerance, float colorTolerance, int minPixelsPerSpot)
	{
		if (texturePixels.Length != maskPixels.Length)
		{
			Debug.Log("FindColorSpots: Texture array size "+texturePixels.Length+" is different than mask array size "+maskPixels.Length);
			return null;
		}
		
		List<ColorSpot> foundColorSpots = new List<ColorSpot>();
		int wh = (int)Mathf.Sqrt((float)texturePixels.Length);
		
		Dictionary<Point, bool> processedPoints = new Dictionary<Point, bool>();
		for (int yt = stepPixels; yt < wh; yt += stepPixels)
		{
			int yOffset = yt * wh;
			
			for (int xt = stepPixels; xt < wh; xt += stepPixels)
			{
				int index = xt + yOffset;
				
				BodyPart bodyPart = maskPixels[index];
				if (bodyPart == BodyPart.None) continue;
				
				Color currentColor = texturePixels[index];
				Point point = new Point(xt, yt, currentColor);
				
				if ( processedPoints.ContainsKey(point) ) continue;
				if ( ColorDiff2(currentColor, mainColor) < mainColorTolerance ) continue;
				
				foreach (Color spotColor in spotColors)
				{
					if ( ColorDiff2(spotColor, currentColor) < spotFindColorTolerance )
					{
						// The growth step uses a main-color threshold 1.2 times the seed
						// threshold, so pixels slightly closer to the main color than a seed may
						// be are still taken into the spot.
						ColorSpot colorSpot = DetermineColorSpotRoundPoint(texturePixels, maskPixels, mainColor, mainColorTolerance*1.2f, point, spotColor, colorTolerance, processedPoints);
						// Spots smaller than minPixelsPerSpot are dropped and their points stay
						// unrecorded, so later seeds inside them can start a search again.
						if ( colorSpot != null && colorSpot.points.Count >= minPixelsPerSpot )
						{
							foundColorSpots.Add(colorSpot);
							
							foreach(Point p in colorSpot.points)
							{
								if ( !processedPoints.ContainsKey(p) )
								{
									processedPoints.Add(p, true);
								}
							}
						}
						// Only the first spot color that matches is tried, whether or not it
						// produced a spot.
						break;
					}
				}
			}
		}
		
		return foundColorSpots;
	}
	
	
	
	public static ColorSpot DetermineColorSpotRoundPoint(Texture2D texture, Texture2D mask, Color mainColor, float mainColorDiff, Point point, Color spotColor, float spotColorTolerance, Dictionary<Point, bool> processedPoints)
	{
		Color32[] texturePixels = texture.GetPixels32();
		BodyPart[] maskPixels = BodyPartPixelsFromMaskTexture(mask);
		
		return DetermineColorSpotRoundPoint(texturePixels, maskPixels, mainColor, mainColorDiff, point, spotColor, spotColorTolerance, processedPoints);
	}
	


	/// <summary>
	/// Grows a spot outward from the seed one square ring at a time, up to a radius just under half
	/// the side. A ring pixel is taken if it is inside the image, not in processedPoints and not
	/// None; if it is near spotColor or far from mainColor; and if it touches an already found
	/// pixel, including one found earlier in the same ring. Growth stops at the first ring that
	/// adds nothing.
	/// </summary>
	public static ColorSpot DetermineColorSpotRoundPoint(Color32[] texturePixels, BodyPart[] maskPixels, Color mainColor, float mainColorDiff, Point point, Color spotColor, float spotColorTolerance, Dictionary<Point, bool> processedPoints)
	{
		if (texturePixels.Length != maskPixels.Length)
		{
			Debug.Log("DetermineColorSpotRoundPoint: Texture array size "+texturePixels.Length+" is different than mask array size "+maskPixels.Length);
			return null;
		}
		
		ColorSpot colorSpot = new ColorSpot(spotColor);
		int wh = (int)Mathf.Sqrt((float)texturePixels.Length);
		
		bool[,] foundPointsMap = new bool[wh, wh];
		
		colorSpot.points.Add(point);
		foundPointsMap[(int)point.x, (int)point.y] = true;

		// For a ring of radius 2, the loops visit the 5 pixels of each of rows y-2 and y+2, then
		// the 3 pixels between them on each of columns x-2 and x+2, which is 16 pixels and no
		// corner twice.
		for (int pixelStep = 1; pixelStep < wh/2; pixelStep++)
		{
			int foundCount = 0;
			// Stepping by twice the radius visits only the top and bottom rows of the ring.
			for (int yt = point.y - pixelStep; yt <= point.y +pixelStep; yt += pixelStep*2)
			{
				if (yt < 0 || yt >= wh) continue;
				
				int yOffset = yt * wh;
				for (int xt = point.x - pixelStep; xt <= point.x +pixelStep; xt++)
				{
					if (xt < 0 || xt >= wh) continue;
					if (processedPoints.ContainsKey(new Point(xt, yt, Color.white))) continue;
					
					int index = xt + yOffset;
				
					BodyPart bodyPart = maskPixels[index];
					if (bodyPart == BodyPart.None) continue;
				
					Color currentColor = texturePixels[index];
					
					if ( ColorDiff2(spotColor, currentColor) < spotColorTolerance	|| ColorDiff2(mainColor, currentColor) > mainColorDiff )
					{
						Point nextPoint = new Point(xt, yt, texturePixels[index]);
						if ( IsConnected(nextPoint, foundPointsMap, wh) )
						{
							colorSpot.points.Add(nextPoint);
							foundPointsMap[(int)nextPoint.x, (int)nextPoint.y] = true;
							foundCount++;
						}
					}
				}
			}
			
			// The side columns leave out the corner rows already covered by the loop above.
			for (int xt = point.x - pixelStep; xt <= point.x +pixelStep; xt += pixelStep*2)
			{
				if (xt < 0 || xt >= wh) continue;
				
				for (int yt = point.y - pixelStep + 1; yt <= point.y +pixelStep - 1; yt++)
				{
					if (yt < 0 || yt >= wh) continue;
					
					if (processedPoints.ContainsKey(new Point(xt, yt, Color.white))) continue;
					
					int yOffset = yt * wh;
					int index = xt + yOffset;
					
					BodyPart bodyPart = maskPixels[index];
					if (bodyPart == BodyPart.None) continue;
				
					Color currentColor = texturePixels[index];
					
					if ( ColorDiff2(spotColor, currentColor) < spotColorTolerance	|| ColorDiff2(mainColor, currentColor) > mainColorDiff )
					{
						Point nextPoint = new Point(xt, yt, texturePixels[index]);
						if ( IsConnected(nextPoint, foundPointsMap, wh) )
						{
							colorSpot.points.Add(nextPoint);
							foundPointsMap[(int)nextPoint.x, (int)nextPoint.y] = true;
							foundCount++;
						}
					}
				}
			}
			
			if (foundCount == 0) break;
		}
		
		// The body part is read at ColorSpot.Center; if that is None, the first point with another
		// body part is used. If every point is None, the spot stays None.
		Point center = colorSpot.Center;
		colorSpot.bodyPart = maskPixels[center.x + (center.y * wh)];
		
		if (colorSpot.bodyPart == BodyPart.None)
		{
			foreach (Point p in colorSpot.points)
			{
				colorSpot.bodyPart = maskPixels[p.x + (p.y * wh)];
				if (colorSpot.bodyPart != BodyPart.None) break;
			}
		}
		
		return colorSpot;
	}
	
	
	
	/// <summary>
	/// Checks the 3×3 block around the point, the point itself included, for any pixel already
	/// marked found. This gives 8-way connectivity.
	/// </summary>
	private static bool IsConnected(Point pt, bool[,] foundPointsMap, int wh)
	{
		for (int x = pt.x - 1; x <= pt.x + 1; x++)
		{
			for (int y = pt.y - 1; y <= pt.y + 1; y++)
			{
				if (x < 0 || x >= wh) continue;
				if (y < 0 || y >= wh) continue;
				
				if (foundPointsMap[x, y])
				{
					return true;
				}
			}
		}
		
		return false;
	}



	/// <summary>
	/// Decodes the texture and mask, then averages Color.grayscale over the sampled pixels.
	/// </summary>
	public static float AverageBrightness(Texture2D texture, Texture2D mask, int stepPixels)
	{
		Color32[] texturePixels = texture.GetPixels32();
		BodyPart[] maskPixels = BodyPartPixelsFromMaskTexture(mask);
		
		return AverageBrightness(texturePixels, maskPixels, stepPixels);
	}



	/// <summary>
	/// Returns 0 for null pixels or when no sample falls outside None, and -1 when the array sizes
	/// differ. A 0 result therefore can't be told apart from a fully black area.
	/// </summary>
	public static float AverageBrightness(Color32[] texturePixels, BodyPart[] maskPixels, int stepPixels)
	{
		if (texturePixels == null) return 0.0f;
		
		if (texturePixels.Length != maskPixels.Length)
		{
			Debug.Log("AverageBrightness: Texture size "+texturePixels.Length+" is different than mask size "+maskPixels.Length);
			return -1.0f;
		}
		
		int wh = (int)Mathf.Sqrt((float)texturePixels.Length);
		float brightness = 0.0f;
		int count = 0;
		
		for (int yt = 0; yt < wh; yt += stepPixels)
		{
			int yOffset = yt * wh;
			
			for (int xt = 0; xt < wh; xt += stepPixels)
			{
				int index = xt + yOffset;
				
				BodyPart bodyPart = maskPixels[index];
				if (bodyPart == BodyPart.None) continue;
				
				// Color32 converts to Color with channels from 0 to 1, so the result stays in that
				// range.
				Color px = texturePixels[index];
				brightness += px.grayscale;
				count++;
			}
		}
        
        if (count == 0) return 0.0f;
		
        return (brightness / count);
	}
	
	
	/// <summary>
	/// Returns black for null input, for a size mismatch, and when no sample falls outside None,
	/// which can't be told apart from a truly black average.
	/// </summary>
	public static Color AverageColor(Color32[] texturePixels, BodyPart[] maskPixels, int stepPixels)
	{
		if (texturePixels == null) return Color.black;
		
		if (texturePixels.Length != maskPixels.Length)
		{
			Debug.Log("AverageColor: Texture size "+texturePixels.Length+" is different than mask size "+maskPixels.Length);
			return Color.black;
		}
		
		int wh = (int)Mathf.Sqrt((float)texturePixels.Length);
		
		float r = 0.0f;
		float g = 0.0f;
		float b = 0.0f;
		int count = 0;
		
		for (int yt = 0; yt < wh; yt += stepPixels)
		{
			int yOffset = yt * wh;
			
			for (int xt = 0; xt < wh; xt += stepPixels)
			{
				int index = xt + yOffset;
				
				BodyPart bodyPart = maskPixels[index];
				if (bodyPart == BodyPart.None) continue;
				
				Color px = texturePixels[index];
				
				r += px.r;
				g += px.g;
				b += px.b;
				
				count++;
			}
		}
        
        if (count == 0) return Color.black;
		
        return new Color(r/(count), g/(count), b/(count));;
	}
	
	
	
	/// <summary>
	/// Counts only samples whose body part is in bodyParts. None is skipped even if it is listed.
	/// List.Contains is a linear search for each sample.
	/// </summary>
	public static float AverageBrightness(Color32[] texturePixels, BodyPart[] maskPixels, List<BodyPart> bodyParts, int stepPixels)
	{
		if (texturePixels == null) return 0.0f;
		
		if (texturePixels.Length != maskPixels.Length)
		{
			Debug.Log("AverageBrightness: Texture size "+texturePixels.Length+" is different than mask size "+maskPixels.Length);
			return -1.0f;
		}
		
		int wh = (int)Mathf.Sqrt((float)texturePixels.Length);
		float brightness = 0.0f;
		int count = 0;
		
		for (int yt = 0; yt < wh; yt += stepPixels)
		{
			int yOffset = yt * wh;
			
			for (int xt = 0; xt < wh; xt += stepPixels)
			{
				int index = xt + yOffset;
				
				BodyPart bodyPart = maskPixels[index];
				if (bodyPart == BodyPart.None) continue;
				
				if ( !bodyParts.Contains(bodyPart) ) continue;
				
				Color px = texturePixels[index];
				brightness += px.grayscale;
				count++;
			}
		}
        
        if (count == 0) return 0.0f;
		
        return (brightness / count);
	}
}
