/*
 * Builds and recolours animal textures stored as square Color32 arrays indexed x + y × width,
 * alongside a BodyPart mask array of the same length. CreateAnimalTexture runs the full pipeline
 * in order: main colour shaded by a brightness map, then father and mother body parts copied in,
 * then color spots optionally shifted and applied, then an optional blur. The paint methods
 * recolour chosen body parts of an existing texture; the HSL variant runs as a coroutine that
 * reports progress. Width is derived as the square root of the pixel count, so all arrays are
 * assumed square and of equal length.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TexturePaint
{
	public static List<BodyPart> SeparateFillBodyParts = new List<BodyPart> { BodyPart.Head, BodyPart.Neck, BodyPart.Horn };

	/// <summary>
	/// Builds a new list on each access: every BodyPart value except Border, None, Body and the
	/// parts in SeparateFillBodyParts.
	/// </summary>
	public static List<BodyPart> CommonFillBodyParts
	{
		get
		{
			List<BodyPart> result = new List<BodyPart>();
			result.AddRange((BodyPart[])System.Enum.GetValues(typeof(BodyPart)));
			result.Remove(BodyPart.Border);
			result.Remove(BodyPart.None);
			result.Remove(BodyPart.Body);
			foreach (BodyPart separateFillBodyPart in SeparateFillBodyParts) {
				result.Remove(separateFillBodyPart);
			}
			return result;
		}
	}

	public delegate void TexturePaintFinishedEventHandler();
	public delegate void TexturePaintProgressEventHandler(int progress);

	/// <summary>
	/// Keeps the spot's internal shading while changing its colour. Every point is shifted by the
	/// grayscale gap between the new colour and the spot's average. Both point.color and the
	/// texture pixel are updated.
	/// </summary>
	public static void PaintColorSpot(Color32[] texturePixels, ColorSpot colorSpotToPaint, Color newSpotColor)
	{
		var oldSpotColor = colorSpotToPaint.AverageColor;
		var grayscaleDelta = newSpotColor.grayscale - oldSpotColor.grayscale;
		// For example, 262144 pixels give a width of 512.
		int textureWidth = (int)Mathf.Sqrt(texturePixels.Length);

		foreach (var point in colorSpotToPaint.points)
		{
			var oldPointColor = (Color)point.color;
			point.color = PaintUtils.CreateEqualGrayscaleColor(newSpotColor, oldPointColor.grayscale + grayscaleDelta);
			texturePixels[point.y * textureWidth + point.x] = point.color;
		}
	}

	/// <summary>
	/// Recolours every pixel whose mask part is listed, then writes the pixels back to the texture.
	/// The mask must match the texture's width × height.
	/// </summary>
	public static void PaintBodyPart(Texture2D tex, BodyPart[] bodyPartsMatrix, Color color, List<BodyPart> bodyPartsToPaint)
	{
		int width = tex.width;
		Color32[] texPixels = tex.GetPixels32();

		int distToCheck = 4;

		// Average brightness of the listed parts; distToCheck is passed to the analytics call
		// unchanged.
		float avgBrightness = TextureAnalytics.AverageBrightness(texPixels, bodyPartsMatrix, bodyPartsToPaint, distToCheck);
		// For example, a colour with grayscale 0.6 over parts averaging 0.4 gives a delta of 0.2,
		// so a pixel at 0.3 becomes 0.5.
		float grayscaleDelta = color.grayscale - avgBrightness;

		for (int y = 0; y < tex.height; y++)
		{
			int ywh = y * width;
			for (int x = 0; x < tex.width; x++)
			{
				int index = x + ywh;
				BodyPart bodyPart = bodyPartsMatrix[index];

				bool paint = bodyPartsToPaint.Contains(bodyPart);

				if (paint)
				{
					var oldColor = (Color)texPixels[index];
					texPixels[index] = PaintUtils.CreateEqualGrayscaleColor(color, oldColor.grayscale + grayscaleDelta);
				}
			}
		}

		tex.SetPixels32(texPixels);
		tex.Apply();
	}

	/// <summary>
	/// Coroutine: the caller must run it, for example with StartCoroutine. yieldAfterNumPixels must
	/// be positive because it is used as a modulus. hardness01 sets how far saturation and
	/// lightness move toward the paint colour, while hue is always replaced.
	/// </summary>
	public static IEnumerator PaintBodyPartHSL(Texture2D tex, BodyPart[] bodyPartsMatrix, Color color, List<BodyPart> bodyPartsToPaint, int yieldAfterNumPixels, float hardness01, TexturePaintProgressEventHandler progressHandler, TexturePaintFinishedEventHandler finishedHandler)
	{
		HSLColor paintHSLColor = HSLColor.FromRGBA(color);
		float lerpCoeff = hardness01;

		int wh = tex.width;
		Color32[] texPixels = tex.GetPixels32();

		// Listing Body paints every pixel and ignores the mask.
		var paintAll = bodyPartsToPaint.Contains(BodyPart.Body);

		// Paint
		for (int y = 0; y < tex.height; y++)
		{
			int rowStartOffset = y * wh;
			for (int x = 0; x < tex.width; x++)
			{
				// Calc pixel
				int pixelIndex = x + rowStartOffset;

				// Paint pixel?
				bool paint;
				if (paintAll)
				{
					paint = true;
				}
				else
				{
					var bodyPart = bodyPartsMatrix[pixelIndex];
					paint = bodyPartsToPaint.Contains(bodyPart);
				}
				if (paint)
				{
					var oldColor = (Color)texPixels[pixelIndex];
					var oldHSLColor = HSLColor.FromRGBA(oldColor);
					var newHSLColor = oldHSLColor;
					newHSLColor.h = paintHSLColor.h;
					// With hardness 0.5, lightness 0.8 in the paint and 0.4 in the pixel gives
					// 0.6.
					newHSLColor.l = lerpCoeff * paintHSLColor.l + (1 - lerpCoeff) * newHSLColor.l;
					newHSLColor.s = lerpCoeff * paintHSLColor.s + (1 - lerpCoeff) * newHSLColor.s;
					Color newColor = newHSLColor.ToRGBA();
					// The result still keeps 10% of the original colour.
					texPixels[pixelIndex] = Color.Lerp(oldColor, newColor, 0.9f);
				}
				
				// Inform progress
				if (pixelIndex % yieldAfterNumPixels == 0)
				{
					// Index 0 also qualifies, so the first yield happens right away. For example,
					// with 1048576 pixels and a step of 65536, it yields 16 times with progress 0,
					// 6, 13 … 94. The partial pixels are uploaded before each yield so the change
					// is visible.
					tex.SetPixels32(texPixels);
					tex.Apply();
					if (progressHandler != null)
					{
						progressHandler((int)(Mathf.RoundToInt(pixelIndex / (1.0f * texPixels.Length) * 100)));
					}
					yield return null;
				}
			} // for x
		} // for y

		// Apply changes:
		tex.SetPixels32(texPixels);
		tex.Apply();

		// Inform progress
		if (finishedHandler != null)
		{
			// finishedHandler runs after the last upload, before the final yield.
			finishedHandler();
		}

		yield return null;
	}
	
	/// <summary>
	/// The order of the steps matters: the parent copies overwrite the main colour, and the spots
	/// are painted over the copied parts. Only Body spots are moved. pixelStep is passed to the
	/// brightness and colour averaging.
	/// </summary>
	public static Color32[] CreateAnimalTexture(string animalName, BodyPart[] maskPixels, Color mainColor, float mainColorConstantBrightenCoeff, Color32[] mainColorBrightnessMapTexturePixels,
		Color32[] fatherTexturePixels, BodyPart[] fatherBodyPartsToCopy, Color32[] motherTexturePixels, BodyPart[] motherBodyPartsToCopy,
		List<ColorSpot> colorSpots, bool moveSpots, int blurRadiusPixels, int pixelStep)
	{
		var width = (int)Mathf.Sqrt(maskPixels.Length);

		Color32[] finalTexturePixels = new Color32[width * width];

		Debug.Log($"CreateAnimalTexture: Main color (before mainColorConstantBrightenCoeff {mainColorConstantBrightenCoeff}) = {mainColor}");
		// The three-argument constructor sets alpha to 1. A coefficient above 1 brightens the main
		// colour.
		mainColor = new Color(
			mainColor.r * mainColorConstantBrightenCoeff,
			mainColor.g * mainColorConstantBrightenCoeff,
			mainColor.b * mainColorConstantBrightenCoeff);
		Debug.Log($"CreateAnimalTexture: Main color = {mainColor}");
		var mainColorMapAverageBrightness = TextureAnalytics.AverageBrightness(mainColorBrightnessMapTexturePixels, maskPixels, pixelStep);
		var mainColorMapAverageColor = TextureAnalytics.AverageColor(mainColorBrightnessMapTexturePixels, maskPixels, pixelStep);
		var grayscaleMapTextureApplyCoeff = 1f;
		// The apply coefficient is 1 unless the map is black, which gives 0, or darker than the
		// main colour. In that case, for example, a main grayscale of 0.5 and a map average of
		// 0.34 give 1 - 1.5 × √0.16 = 0.4. Any gap of about 0.444 or more clamps it to 0.
		if (mainColorMapAverageBrightness == 0)
		{
			grayscaleMapTextureApplyCoeff = 0;
		}
		else if (mainColorMapAverageBrightness < mainColor.grayscale)
		{
			grayscaleMapTextureApplyCoeff = 1 - 1.5f * Mathf.Sqrt(mainColor.grayscale - mainColorMapAverageBrightness);
			if (grayscaleMapTextureApplyCoeff < 0)
			{
				grayscaleMapTextureApplyCoeff = 0;
			}
		}

		Debug.Log("CreateAnimalTexture: Apply main color");
		
		// Apply main color
		for (int y = 0; y < width; y++)
		{
			int ywidth = y * width;
			for (int x = 0; x < width; x++)
			{
				int index = x + ywidth;
				BodyPart bodyPart = maskPixels[index];
				// Pixels outside the mask stay white, and later steps do not paint over them.
				if (bodyPart == BodyPart.None)
				{
					// Mask is white, keep it white
					finalTexturePixels[index] = Color.white;
				}
				else
				{
					// With a coefficient of 0, the map is ignored and the body is a flat main
					// colour.
					if (grayscaleMapTextureApplyCoeff == 0)
					{
						finalTexturePixels[index] = mainColor;
					}
					else
					{
						var mainColorMapPixelColor = (Color)mainColorBrightnessMapTexturePixels[index];
						var bodyPartPixelBrightness = mainColorMapPixelColor.grayscale;

						// The map pixel's brightness relative to the map average, for example 0.5
						// / 0.25 = 2.
						var multiplyCoeff = bodyPartPixelBrightness / mainColorMapAverageBrightness;

						// Limiting factor in case that map texture is mostly dark, although it has bright pixels
						// So appliedBrightnessApplyCoeff will be close to 0 if map is mostly dark, close to 1 if it's bright
						multiplyCoeff = grayscaleMapTextureApplyCoeff * multiplyCoeff + 1f * (1f - grayscaleMapTextureApplyCoeff);

						var newMainColor = Color.Lerp(mainColor, PaintUtils.CreateColor(mainColor, multiplyCoeff), 0.5f);
						// Each channel is the main colour plus half of the map pixel's deviation
						// from the map's average colour, so the map adds relative shading around
						// the main colour.
						newMainColor = new Color(
							mainColor.r + (mainColorMapPixelColor.r - mainColorMapAverageColor.r) / 2,
							mainColor.g + (mainColorMapPixelColor.g - mainColorMapAverageColor.g) / 2,
							mainColor.b + (mainColorMapPixelColor.b - mainColorMapAverageColor.b) / 2);
						finalTexturePixels[index] = newMainColor;
					}
				}
			}
		}

		// Copy body parts
		Debug.Log("CreateAnimalTexture: CopyBodyParts");

		CopyBodyParts(fatherTexturePixels, finalTexturePixels, maskPixels, fatherBodyPartsToCopy);
		// The mother is copied second, so she wins wherever both lists name the same part.
		CopyBodyParts(motherTexturePixels, finalTexturePixels, maskPixels, motherBodyPartsToCopy);

		// Move spots:
		if (moveSpots)
		{
			foreach (var colorSpot in colorSpots)
			{
				if (colorSpot.bodyPart == BodyPart.Body)
				{
					// Each axis moves by 0 to width/200 pixels, for example 0 to 5 at width 1024.
					int moveX = (int)(UnityEngine.Random.value * width / 200);
					int moveY = (int)(UnityEngine.Random.value * width / 200);
					colorSpot.Move(moveX, moveY);
				}
			}
		}

		// Apply color spots
		ApplyColorSpots(finalTexturePixels, mainColorBrightnessMapTexturePixels, mainColor, mainColorMapAverageBrightness, grayscaleMapTextureApplyCoeff, mainColorConstantBrightenCoeff, colorSpots);

		// Blur filter
		if (blurRadiusPixels > 0)
		{
			Debug.Log("CreateAnimalTexture: BlurTexture");
			BlurTexture(finalTexturePixels, maskPixels, blurRadiusPixels);
		}

		return finalTexturePixels;
	}

	/// <summary>
	/// Paints each spot's points over the texture in list order, so later spots cover earlier ones.
	/// Spots whose colour is close to the main colour are skipped.
	/// </summary>
	public static void ApplyColorSpots(Color32[] tempTexturePixels, Color32[] mainColorBrightnessMapTexturePixels, Color mainColor, float grayscaleMapTextureAverageBrightness, float grayscaleMapTextureApplyCoeff, float mainColorConstantBrightenCoeff, List<ColorSpot> colorSpots)
	{
		Debug.Log("CreateAnimalTexture: Apply color spots");
		var width = (int)Mathf.Sqrt(tempTexturePixels.Length);

		// Apply color spots
		foreach (var colorSpot in colorSpots)
		{
			// Ignore spots that have similar color as main color
			var colorSpotDiff = TextureAnalytics.ColorDiff2(mainColor, colorSpot.AverageColor);
			if (colorSpotDiff < 0.1)
			{
				continue;
			}

			// For fairly similar spots on a bright main colour, the spot colour is shaded by the
			// same brightness-map multiplier as the main colour.
			var applyColorSpotBrightnessCoeff = (grayscaleMapTextureAverageBrightness > 0f && mainColor.grayscale > 0.5f && colorSpotDiff < 0.5f);

			// Spots flagged blend, or close to the main colour, are mixed with the existing pixel
			// instead of replacing it. Head and Neck spots get the looser limit of 0.33 instead of
			// 0.27.
			var useSpotColorOrAlpha = colorSpot.blend || (colorSpot.bodyPart != BodyPart.Head && colorSpot.bodyPart != BodyPart.Neck ? colorSpotDiff < 0.27f : colorSpotDiff < 0.33f);

			// Blend stain color with texture color
			foreach (var point in colorSpot.points)
			{
				Color spotColor;
				if (applyColorSpotBrightnessCoeff)
				{
					Color colorBrightened = PaintUtils.CreateColor(point.color, mainColorConstantBrightenCoeff);

					var mainColorMapPixelColor = (Color)mainColorBrightnessMapTexturePixels[point.x + point.y * width];
					var bodyPartPixelBrightness = mainColorMapPixelColor.grayscale;

					// For example, an apply coefficient of 0.4, a pixel brightness of 0.5 and an
					// average of 0.25 give 0.4 × 2 + 0.6 = 1.4.
					var multiplyCoeff = grayscaleMapTextureApplyCoeff * bodyPartPixelBrightness / grayscaleMapTextureAverageBrightness + 1f * (1f - grayscaleMapTextureApplyCoeff);

					spotColor = PaintUtils.CreateColor(colorBrightened, multiplyCoeff);
				}
				else
				{
					spotColor = (Color)point.color;
				}

				// Use spot pixel color with it's alpha blend
				if (useSpotColorOrAlpha)
				{
					// Mixes 40% spot colour with 60% of the pixel already there.
					var origColor = (Color)tempTexturePixels[point.x + point.y * width];
					spotColor.r = 0.4f * spotColor.r + 0.6f * origColor.r;
					spotColor.g = 0.4f * spotColor.g + 0.6f * origColor.g;
					spotColor.b = 0.4f * spotColor.b + 0.6f * origColor.b;
				}
				tempTexturePixels[point.x + point.y * width] = spotColor;
			}
		}
	}

	/// <summary>
	/// Draws colour swatches in one band 40 pixels high at row texture.width - 42. The main colour
	/// is drawn at x = 1 and the modified colour at x = 111, each 100 pixels long. The stain
	/// colours follow from x = 231, and each swatch's length is 100 × percent / 20, so 20% gives
	/// 100 pixels. The swatches are separated by 10-pixel gaps.
	/// </summary>
	public static void PrintColorsDebugInformation(Texture2D texture, Color mainColor, Color mainColorModifiedWithSecondaryColor, List<KeyValuePair<float, Color>> percentsColorsList)
	{
		int xPos = 1;
		var width = texture.width - 42;
		var height = 100;
		var heigth = 40;

		// Main color
		DrawRect(texture, xPos, width, height, heigth, mainColor);

		// Main color + secondary color
		xPos += height + 10;
		DrawRect(texture, xPos, width, height, heigth, mainColorModifiedWithSecondaryColor);

		// Stains colors
		xPos += height + 20;
		foreach (var percentColor in percentsColorsList)
		{
			int h = (int)(height * percentColor.Key / 20d);
			DrawRect(texture, xPos, width, h, heigth, percentColor.Value);
			xPos += h + 10;
		}

		texture.Apply();
	}

	/// <summary>
	/// Fills the rectangle pixel by pixel with SetPixel; the caller must call Apply afterwards.
	/// </summary>
	static void DrawRect(Texture2D texture, int xPos, int yPos, int width, int height, Color color)
	{
		for (int x = xPos; x < xPos + width; x++)
		{
			for (int y = yPos; y < yPos + height; y++)
			{
				texture.SetPixel(x, y, color);
			}
		}
	}

	/// <summary>
	/// Writes the result back to destTexture only when the array copy succeeds.
	/// </summary>
	public static bool CopyBodyParts(Texture2D sourceTexture, Texture2D destTexture, Texture2D mask, BodyPart[] bodyParts)
	{
		Color32[] sourceTexturePixels = sourceTexture.GetPixels32();
		Color32[] destTexturePixels = destTexture.GetPixels32();
		var maskPixels = TextureAnalytics.BodyPartPixelsFromMaskTexture(mask);
		var copied = CopyBodyParts(sourceTexturePixels, destTexturePixels, maskPixels, bodyParts);
		if (copied)
		{
			destTexture.SetPixels32(destTexturePixels);
			destTexture.Apply();
		}
		return copied;
	}

	/// <summary>
	/// Returns false without copying if either array's length differs from the mask's. Pixels whose
	/// mask part is None or is not in bodyParts keep their destination colour.
	/// </summary>
	public static bool CopyBodyParts(Color32[] sourceTexturePixels, Color32[] destTexturePixels, BodyPart[] maskPixels, BodyPart[] bodyParts)
	{
		if (sourceTexturePixels.Length != maskPixels.Length)
		{
			Debug.Log($"CopyBodyParts: Source texture size {sourceTexturePixels.Length} is different than mask size {maskPixels.Length}");
			return false;
		}

		if (destTexturePixels.Length != maskPixels.Length)
		{
			Debug.Log($"CopyBodyParts: Dest texture size {destTexturePixels.Length} is different than mask size {maskPixels.Length}");
			return false;
		}

		var width = (int)Mathf.Sqrt(sourceTexturePixels.Length);

		// Copy pixel only if it is masked with one of the body parts listed in bodyParts
		for (int y = 0; y < width; y++)
		{
			int ywidth = y * width;
			for (int x = 0; x < width; x++)
			{
				int index = x + ywidth;
				
				BodyPart bodyPart = maskPixels[index];

				// No body part at this pixel
				if (bodyPart == BodyPart.None)
				{
					continue;
				}

				// Check if this body part should be copied
				bool copy = false;
				// Linear search; bodyParts is expected to be short.
				foreach (BodyPart bp in bodyParts)
				{
					if (bp == bodyPart)
					{
						copy = true;
						break;
					}
				}

				if (copy)
				{
					destTexturePixels[index] = sourceTexturePixels[index];
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Reads the texture's pixels and its decoded mask and runs the array blur on them, returning
	/// that result.
	/// </summary>
	public static bool BlurTexture(Texture2D texture, Texture2D mask, int blurRadius)
	{
		Color32[] texturePixels = texture.GetPixels32();
		var maskPixels = TextureAnalytics.BodyPartPixelsFromMaskTexture(mask);
		return BlurTexture(texturePixels, maskPixels, blurRadius);
	}

	/// <summary>
	/// Blurs the array in place, so neighbours above and to the left are already blurred when they
	/// are read. Returns false if the mask's length differs from the texture's.
	/// </summary>
	public static bool BlurTexture(Color32[] texturePixels, BodyPart[] maskPixels, int blurRadius)
	{
		if (texturePixels.Length != maskPixels.Length)
		{
			Debug.Log($"BlurTexture: Texture size {texturePixels.Length} is different than mask size {maskPixels.Length}");
			return false;
		}

		var width = (int)Mathf.Sqrt(texturePixels.Length);

		// Apply blur filter
		for (int y = 0; y < width; y++)
		{
			// Rows and columns within blurRadius of the edge are skipped, so the square window
			// always stays inside the array.
			if (y - blurRadius < 0 || y + blurRadius >= width)
			{
				continue;
			}

			int ywidth = y * width;
			for (int x = 0; x < width; x++)
			{
				if (x - blurRadius < 0 || x + blurRadius >= width)
				{
					continue;
				}

				int index = x + ywidth;

				BodyPart bodyPart = maskPixels[index];

				// No body part, skip
				if (bodyPart == BodyPart.None)
				{
					// Only masked pixels are changed, but the window also averages unmasked
					// neighbours.
					continue;
				}

				var baseColor = (Color)texturePixels[index];

				float avgr = 0f;
				float avgg = 0f;
				float avgb = 0f;
				var numPixels = 0;
				// The window covers (2r+1)² pixels, for example 25 when r = 2.
				for (int tmpy = y - blurRadius; tmpy <= y + blurRadius; tmpy++)
				{
					int tmpywidth = tmpy * width;
					for (int tmpx = x - blurRadius; tmpx <= x + blurRadius; tmpx++)
					{
						Color blurColorSource = (Color)texturePixels[tmpx + tmpywidth];
						avgr += blurColorSource.r;
						avgg += blurColorSource.g;
						avgb += blurColorSource.b;
						numPixels += 1;
					}
				}

				avgr /= numPixels;
				avgg /= numPixels;
				avgb /= numPixels;

				// Keeps 25% of the pixel and takes 75% from the window average.
				baseColor.r = 0.25f * baseColor.r + 0.75f * avgr;
				baseColor.g = 0.25f * baseColor.g + 0.75f * avgg;
				baseColor.b = 0.25f * baseColor.b + 0.75f * avgb;

				texturePixels[index] = baseColor;
			}
		}

		return true;
	}
}
