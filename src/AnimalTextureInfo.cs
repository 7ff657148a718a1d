/*
 * Summarises a horse texture's coloring by reading its pixels against a per-pixel body-part mask.
 * The constructor stores both arrays and runs Process either on a new thread or inline. Process
 * fills the whole-texture and per-body-part color counts and percentages, derives a color type
 * from them, then a modifier, then color spots, and finally releases the pixel arrays and raises
 * DoneProcessing. The public members only read those computed fields, rebuilding sorted (percent,
 * color) lists on each access, so with background processing they are meaningful only once
 * DoneProcessing is true. IsGrey, IsBlack and IsWhite are the color tests behind both
 * classifications.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;

public class AnimalTextureInfo
{
	private Color32[] texturePixels; 					//< Main texture values.
	private BodyPart[] maskPixels; 						//< Mask texture values.
	/// <summary>
	/// Side length derived in the constructor by assuming a square texture; it scales the spot-size
	/// argument passed to FindColorSpots.
	/// </summary>
	private int maskWidth;
	/// <summary>
	/// The only constructor always overwrites this initial value with its argument, as it does
	/// PixelStep.
	/// </summary>
	private float colorTolerance = 0.09f;				//< Colors that are closer are considered the same.
	public int PixelStep = 3;							//< how many pixels skip to the next pixel
	
	// computed variables:
	protected Dictionary<Color, int> pixelsPerColor; 	//< How many pixels have particular color.
	protected Dictionary<Color, float> pixelsPerColorPercents; //< How many percents of pixels have particular color.
	protected Dictionary<BodyPart, Dictionary<Color, int>> bodyPartsPixelsPerColor; //< How many pixels of body part have particular color.
	protected Dictionary<BodyPart, Dictionary<Color, float>> bodyPartPixelsPerColorPercents; //< How many percents of body part have particular color.
	protected HorseColorType colorType;				//< Color type
	protected HorseColorModifier colorModifier; 		//< color modifier
	protected List<ColorSpot> colorSpots;			//< Horse color spots
	private bool processDelayedInBackground;			//< should value calculation be run in background?
	/// <summary>
	/// Set true only as the last step of Process, after every computed field has been assigned.
	/// </summary>
	private bool doneProcessing;						//< is data no longer processing
	
	
	/// <summary>
	/// Initializes a new instance of the <see cref="AnimalTextureInfo"/> class.
	/// </summary>
	/// <param name="texturePixels">Texture pixel values.</param>
	/// <param name="maskPixels">Mask texture pixel values.</param>
	/// <param name="colorTolerance">Colors that are closer are considered the same.</param>
	/// <param name="processDelayedInBackground">Process information in background.</param>
	public AnimalTextureInfo(Color32[] texturePixels, BodyPart[] maskPixels, float colorTolerance, int pixelStep, bool processDelayedInBackground)
	{
		this.texturePixels = texturePixels;
		this.maskPixels = maskPixels;
		this.colorTolerance = colorTolerance;
		this.PixelStep = pixelStep;
		this.processDelayedInBackground = processDelayedInBackground;	
		// Assumes a square texture: 2048 x 2048 = 4,194,304 pixels gives 2048, and a non-square
		// length is truncated to an integer root.
		this.maskWidth = (int) Mathf.Sqrt(texturePixels.Length);
		
		// In background mode the constructor returns before any computed field is set, so callers
		// must check DoneProcessing before reading results.
		if (processDelayedInBackground)
		{
			Thread thread = new Thread(Process);
			thread.Priority = System.Threading.ThreadPriority.AboveNormal;
			thread.Start();
		}
		else
		{
			Process();
		}
	}


	public Dictionary<Color, int> PixelsPerColor
	{
		get 
		{
			return pixelsPerColor;
		}
	}
	
	public Dictionary<Color, float> PixelsPerColorPercents
	{
		get 
		{
			return pixelsPerColorPercents;
		}
	}
	
	public List<KeyValuePair<float, Color>> PercentsColorsList
	{
		get
		{
			List<KeyValuePair<float, Color>> list = new List<KeyValuePair<float, Color>>();
			
			// Pairs are keyed by percent so the sort can order them; the list is rebuilt and
			// re-sorted on every access.
			foreach (Color color in pixelsPerColorPercents.Keys)
			{
				KeyValuePair<float, Color> pair = new KeyValuePair<float, Color>(pixelsPerColorPercents[color], color);
				list.Add(pair);
			}
			list.Sort(delegate(KeyValuePair<float, Color> x, KeyValuePair<float, Color> y)
				{
					// Negating CompareTo sorts by descending percent, so index 0 is the most
					// common color.
					return - x.Key.CompareTo(y.Key);
				});
			
			return list;
		}
	}
	
	public Color MainColor
	{
		get
		{
			// Requires at least one color; on an empty list the indexer throws.
			return PercentsColorsList[0].Value;;
		}
	}
	
	/// <summary>
	/// Mains the color adjusted with secondary color.
	/// </summary>
	/// <returns>Main color adjusted with secondary color.</returns>
	public Color MainColorAdjustedWithSecondaryColor
	{
		get
		{
			if (PercentsColorsList.Count > 1)
			{
				KeyValuePair<float, Color> mainColorPercents = PercentsColorsList[0];
				float colorDiff = TextureAnalytics.ColorDiff2(mainColorPercents.Value, PercentsColorsList[1].Value);
				// Only a close secondary color (difference under 0.33) that is also brighter than
				// the main one is blended in; a darker or distant secondary leaves the main color
				// unchanged.
				if (colorDiff < 0.33)
				{
					Color mainColor = PercentsColorsList[0].Value;
					Color secondaryColor = PercentsColorsList[1].Value;
					if (secondaryColor.grayscale > mainColor.grayscale) {
						List<KeyValuePair<float, Color>> colors = new List<KeyValuePair<float, Color>>();
						colors.Add(PercentsColorsList[0]);
						colors.Add(PercentsColorsList[1]);
					
						Color color = TextureAnalytics.MergeColorsWeighted(colors);

						return color;
					}
				}			
			}
			return PercentsColorsList[0].Value;
		}
	}
	
	public Dictionary<Color, int> BodyPartsPixelsPerColor(BodyPart bodyPart)
	{
		// Dictionary lookup, so a part that got no entry during Process throws
		// KeyNotFoundException.
		return bodyPartsPixelsPerColor[bodyPart];
	}
	
	public Dictionary<Color, float> BodyPartPixelsPerColorPercents(BodyPart bodyPart)
	{
		return bodyPartPixelsPerColorPercents[bodyPart];
	}
	
	public List<KeyValuePair<float, Color>> BodyPartPercentsColor(BodyPart bodyPart)
	{
		List<KeyValuePair<float, Color>> list = new List<KeyValuePair<float, Color>>();
		
		Dictionary<Color, float> pixelsPerColorPercentsHere = bodyPartPixelsPerColorPercents[bodyPart];
		foreach (Color color in pixelsPerColorPercentsHere.Keys)
		{
			KeyValuePair<float, Color> pair = new KeyValuePair<float, Color>(pixelsPerColorPercentsHere[color], color);
			list.Add(pair);
		}
		// Same descending-percent order as PercentsColorsList, but for a single body part.
		list.Sort(delegate(KeyValuePair<float, Color> x, KeyValuePair<float, Color> y)
			{
				return - x.Key.CompareTo(y.Key);
			});
		
		return list;
	}
	
	public KeyValuePair<float, Color> BodyPartMainColor(BodyPart bodyPart)
	{
		// Index 0 of the sorted list, so a part with no colors throws.
		return BodyPartPercentsColor(bodyPart)[0];
	}
	
	public HorseColorType ColorType
	{
		get
		{
			return colorType;
		}
	}
	
	public HorseColorModifier ColorModifier
	{
		get
		{
			return colorModifier;
		}
	}

	/// <summary>
	/// Color spots.
	/// </summary>
	/// <value>List of colors, sorted in order: highest percentage -> lowest.</value>
	public List<KeyValuePair<float, Color>> SpotColorsWithPercents
	{
		get
		{
			List<KeyValuePair<float, Color>> spotColors = new List<KeyValuePair<float, Color>>();
			bool first = true;
			foreach (KeyValuePair<float, Color> colorPair in PercentsColorsList)
			{
				if (first) 
				{
					first = false; // skip first value, as it is main color
					continue;
				}
				// Colors under 1 percent are dropped; the thresholds in this class treat percents
				// on a 0 to 100 scale, so 0.8 is skipped and 3.5 kept.
				if (colorPair.Key < 1f) 
				{
					continue;
				}
				spotColors.Add(colorPair);
			}
			
			return spotColors;
		}
	}
	
	/// <summary>
	/// Color spots.
	/// </summary>
	/// <value>List of colors, sorted in order: highest percentage -> lowest.</value>
	public List<Color> SpotColors
	{
		get
		{
			List<Color> spotColors = new List<Color>();
			foreach (KeyValuePair<float, Color> colorPair in SpotColorsWithPercents)
			{
				spotColors.Add(colorPair.Value);
			}
			
			return spotColors;
		}
	}
	
	public List<ColorSpot> ColorSpots
	{
		get
		{
			return colorSpots;
		}
	}
	
	public bool ProcessDelayedInBackground
	{
		get
		{
			return processDelayedInBackground;
		}
	}
	
	/// <summary>
	/// Is data no longer processing?
	/// </summary>
	/// <value><c>true</c> if all is done; otherwise, <c>false</c>.</value>
	public bool DoneProcessing
	{
		get
		{
			return doneProcessing;
		}
	}
	
	
	private void Process()
	{
		// colors
		pixelsPerColor = TextureAnalytics.PixelsPerColor(texturePixels, maskPixels, colorTolerance, PixelStep);
		// DetermineHorseColorType reads these percentages, so they must exist before it runs.
		pixelsPerColorPercents = TextureAnalytics.ColorPercentages(pixelsPerColor, 0.1f, 0.15f);

		// body part colors
		bodyPartsPixelsPerColor = TextureAnalytics.PixelsPerColorBodyPart(texturePixels, maskPixels, colorTolerance * 2, PixelStep * 2);
		// The body-part counts above use twice the tolerance and twice the pixel step, so each
		// part is sampled more sparsely and nearby colors merge more readily than in the
		// whole-texture pass.
		bodyPartPixelsPerColorPercents = TextureAnalytics.ColorPercentages(bodyPartsPixelsPerColor, 0.1f, 0.15f);

		// horse colors
		colorType = DetermineHorseColorType(pixelsPerColorPercents);
		
		// Must follow colorType and the body-part percentages, since the modifier reads both.
		colorModifier = DetermineHorseColorModifier();

		List<Color> spotColors = SpotColors;
		// SpotColors is in descending percent order; reversing it passes the spot colors from
		// least to most common.
		spotColors.Reverse();
		// The last argument scales 40 to texture width: 2048 gives 40, 1024 gives 20, 512 gives
		// 10.
		colorSpots = TextureAnalytics.FindColorSpots(texturePixels, maskPixels, PixelStep,
		                                             MainColor, 0.44f, spotColors, 
		                                             0.1f, 0.33f, (int) (40 * maskWidth / 2048d));
		
		// Nothing reads the pixel arrays after this point, so they are released before the forced
		// collection below.
		texturePixels = null;
		maskPixels = null;
		
		GC.Collect();
		doneProcessing = true;

	}
	
	private static HorseColorType DetermineHorseColorType(Dictionary<Color, float> colorPercentages)
	{
		// Returns on the first color above 60 percent that is white or black; a dominant color
		// that is neither, or no color above 60, falls through to Chestnut.
		foreach (var color in colorPercentages.Keys)
		{
			float percent = colorPercentages[color];
			if (percent > 60)
			{
				if (IsWhite(color))
				{
					return HorseColorType.White;
				}
				else if (IsBlack(color))
				{
					return HorseColorType.Black;
				}
			}
		}
		return HorseColorType.Chestnut;
	}
	
	private HorseColorModifier DetermineHorseColorModifier()
	{
		// White horses skip the bay test.
		if (colorType != HorseColorType.White) 
		{
			// Test for bay
			int blackLegSocksCount = 0;
			KeyValuePair<float, Color> colorPair = BodyPartMainColor(BodyPart.FrontLeftFootLower);
			if (IsBlack(colorPair.Value))
			{
				blackLegSocksCount++;
			}
			colorPair = BodyPartMainColor(BodyPart.FrontRightFootLower);
			if (IsBlack(colorPair.Value))
			{
				blackLegSocksCount++;
			}
			colorPair = BodyPartMainColor(BodyPart.RearLeftFootLower);
			if (IsBlack(colorPair.Value))
			{
				blackLegSocksCount++;
			}
			colorPair = BodyPartMainColor(BodyPart.RearRightFootLower);
			if (IsBlack(colorPair.Value))
			{
				blackLegSocksCount++;
			}
			colorPair = BodyPartMainColor(BodyPart.Mane);
			if (IsBlack(colorPair.Value))
			{
				blackLegSocksCount++;
			}
			colorPair = BodyPartMainColor(BodyPart.Tail);
			if (IsBlack(colorPair.Value))
			{
				blackLegSocksCount++;
			}
			// Bay needs at least 5 of the 6 checked parts (four lower legs, mane, tail) to be
			// mostly black, so black legs and mane with a brown tail still count.
			if (blackLegSocksCount >= 5) {
				return HorseColorModifier.Bay;
			}
		}
		
		// Checked before the mane and tail rules, so a grey main color wins over flaxen or sooty
		// for every color type.
		if (IsGrey(MainColor)) {
			return HorseColorModifier.Grey;
		}

		Color mainColor = MainColor;
		Color maneColor = BodyPartMainColor(BodyPart.Mane).Value;
		Color tailColor = BodyPartMainColor(BodyPart.Tail).Value;
		// White needs a mane and tail that are non-black and close to each other; Chestnut instead
		// needs them close to each other and both more than 0.25 away from the main color.
		if (colorType == HorseColorType.White) 
		{
			if (!IsBlack(maneColor) && !IsBlack(tailColor) && TextureAnalytics.ColorDiff2(maneColor, tailColor) < 0.25) 
			{
				return HorseColorModifier.SilverDappleOrFlaxen;
			}
		}
		else if (colorType == HorseColorType.Chestnut &&
			TextureAnalytics.ColorDiff2(mainColor, maneColor) > 0.25 &&
		    TextureAnalytics.ColorDiff2(mainColor, tailColor) > 0.25 &&
				 TextureAnalytics.ColorDiff2(maneColor, tailColor) < 0.25) 
		{
			return HorseColorModifier.SilverDappleOrFlaxen;
		}
		
		List<KeyValuePair<float, Color>> bodyColors = BodyPartPercentsColor(BodyPart.Body);
		// Sooty when the body's second color has more than half the share of its first, e.g. 30
		// against 50 gives 60 > 50.
		if (bodyColors.Count > 1	&& (bodyColors[1].Key * 2) > bodyColors[0].Key)
			{
				return HorseColorModifier.Sooty;
			}
		return HorseColorModifier.None;
	}


	public static bool IsGrey(Color color)
	{
		// Grey means every channel pair differs by at most 0.045, with alpha ignored; for (0.50,
		// 0.52, 0.54) the largest gap is 0.04, so it is grey.
		if (Mathf.Abs(color.r - color.g) > 0.045)
		{
			return false;
		}
		if (Mathf.Abs(color.r - color.b) > 0.045)
		{
			return false;
		}
		if (Mathf.Abs(color.g - color.b) > 0.045)
		{
			return false;
		}
		return true;
	}

	public static bool IsBlack(Color color)
	{
		// Grey colors count as black below a grayscale of 0.3, any hue only below 0.1.
		return (IsGrey(color) && color.grayscale < 0.3) || color.grayscale < 0.1;
	}
	
	public static bool IsWhite(Color color)
	{
		// Mirrors IsBlack: grey colors above 0.7, any hue above 0.9.
		return (IsGrey(color) && color.grayscale > 0.7) || color.grayscale > 0.9;
	}
	
	public string ToString2()
	{
		// Lists entries in raw dictionary order, unsorted; it needs processing finished, because
		// the computed dictionaries are null before then.
		string s = "[AnimalTextureInfo:\n";
		
		s += "Colors = " + pixelsPerColorPercents.Count + "\n";
		foreach (Color color in pixelsPerColorPercents.Keys)
		{
			if (pixelsPerColorPercents[color] > 0.05)
			{
				// The escaped percent sign is literal, so the value prints unscaled: 7.5 prints as
				// 07.5 %.
				s += color + " " + pixelsPerColorPercents[color].ToString("00.0 \\%") + "\n";
			}
		}
		s += "\n";
		
		s += "Body parts = " + bodyPartPixelsPerColorPercents.Count + "\n";
		foreach (BodyPart bodyPart in bodyPartPixelsPerColorPercents.Keys)
		{
			s += bodyPart + "\n";
			
			Dictionary<Color, float> pixelsPerColorPercentsHere = bodyPartPixelsPerColorPercents[bodyPart];
			foreach (Color color in pixelsPerColorPercentsHere.Keys)
			{
				if (pixelsPerColorPercentsHere[color] > 0.05)
				{
					s += color + " " + pixelsPerColorPercentsHere[color].ToString("00.0 \\%") + "\n";
				}
			}
			s += "\n";
		}
		s += "]";
		return s;
	}
	
	public override string ToString()
	{
		// Unlike ToString2, this lists colors in descending-percent order and adds main color,
		// type, modifier and spots; it also needs processing finished.
		string s = "[AnimalTextureInfo:\n";
		List<KeyValuePair<float, Color>> list = PercentsColorsList;
		
		s += "Colors = " + list.Count + "\n";
		foreach (KeyValuePair<float, Color> colorPair in list)
		{
			// Entries of 0.05 percent or less are left out of the text.
			if (colorPair.Key > 0.05)
			{
				s += colorPair.Value + "   " + colorPair.Key.ToString("00.0 \\%") + "\n";
			}
		}
		s += "\n";
		
		s += "Main color = "+MainColor+", main color with secondary color = "+MainColorAdjustedWithSecondaryColor+"\n";
		s += "\n";
		
		s += "Body parts = " + bodyPartPixelsPerColorPercents.Count + "\n";
		foreach (BodyPart bodyPart in bodyPartPixelsPerColorPercents.Keys)
		{
			s += bodyPart + "     ";
			
			List<KeyValuePair<float, Color>> bodyPartList = BodyPartPercentsColor(bodyPart);
			foreach (KeyValuePair<float, Color> colorPair in bodyPartList)
			{
				if (colorPair.Key > 0.05)
				{
					s += colorPair.Value + "   " + colorPair.Key.ToString("00.0 \\%") + "     ";
				}
			}
			s += "\n";
		}
		
		s += "Color type = " + colorType + " modifier = " + colorModifier + "\n";
		
		s += "Color spots = " + ColorSpots.Count + "\n";
		foreach (ColorSpot spot in ColorSpots)
		{
			s += spot + "\n";
		}
		s += "]";
		
		
		
		return s;
	}

}
