/*
 * Static helpers that read, modify and write Texture2D pixels: flat fills, a soft circular brush
 * with optional grayscale mapping and speckle, line rasterising, glyph stamping from a font atlas,
 * rotation, flips, alpha-keyed overlays, resampling, cropping and mask-based compositing. Most of
 * them fetch a pixel block with GetPixels or GetPixels32, edit the array in row-major order (index
 * y*width+x, row 0 at the bottom) and write it back with SetPixels. Only some helpers call Apply;
 * the rest leave the upload to the caller, so several edits can be batched. Helpers that return a
 * new Texture2D create it themselves.
 */
using UnityEngine;
using System;

public class PaintUtils
{
    public PaintUtils()
    {
    }

    /// <summary>
    /// Overwrites every pixel with one colour and uploads at once with Apply.
    /// </summary>
    public static void Paint(Texture2D tex, Color32 color)
    {
        Color32[] pixels = tex.GetPixels32();
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = color;
        }
        tex.SetPixels32(pixels);
        tex.Apply();
    }

    /// <summary>
    /// Pixels whose red, green and blue bytes are all below 5 out of 255 count as black and take
    /// the new colour, including its alpha; the original alpha plays no part in the test. No Apply
    /// is called here.
    /// </summary>
    public static void ReplaceBlackWithColor(Texture2D tex, Color color)
    {
        Color32[] pixels = tex.GetPixels32();
        for (int i = 0; i < pixels.Length; i++)
        {
            var c = pixels[i];
            if (c.r < 5 && c.g < 5 && c.b < 5)
            {
                pixels[i] = color;
            }
        }
        tex.SetPixels32(pixels);
    }

    //paints on object texture
    public static Texture2D Paint(Vector2 pos, float rad, Color col, float hardness, bool hash, float applyGrayscaleMapRatio, Texture2D tex)
    {
        // The brush square around pos is clamped to the texture: pos (5, 20) with rad 10 on a
        // 64×64 texture spans x 0..15 and y 10..30, giving width 15 and height 20.
        Vector2 startPixel = new Vector2(
            Mathf.Clamp(pos.x - rad, 0f, tex.width),
            Mathf.Clamp(pos.y - rad, 0f, tex.height));
        Vector2 endPixel = new Vector2(
            Mathf.Clamp(pos.x + rad, 0f, tex.width),
            Mathf.Clamp(pos.y + rad, 0f, tex.height));

        int width = Mathf.RoundToInt(endPixel.x - startPixel.x);
        int height = Mathf.RoundToInt(endPixel.y - startPixel.y);

        // Pixels whose centre lies farther than rad+1 from pos are skipped; rad 10 gives a squared
        // limit of 121.
        float sqrRad = (rad + 1) * (rad + 1);

        // cols holds only the clamped block, so its indexes are block-local, y*width+x.
        Color[] cols = tex.GetPixels((int)startPixel.x, (int)startPixel.y, width, height, 0);

        for (int y = 0; y < height; y++)
        {
            int startRow = y * width;
            for (int x = 0; x < width; x++)
            {
                int index = startRow + x; // y*width+x

                // skip test if outside of the circle's bounding box
                Vector2 thisPixelCoords = new Vector2(x, y) + startPixel;
                Vector2 thisPixelCenter = thisPixelCoords + new Vector2(0.5f, 0.5f);
                float dist = (thisPixelCenter - pos).sqrMagnitude;
                if (dist > sqrRad) continue;

                // Each pixel is judged at five points and the results averaged, which softens the
                // rim of the circle.
                Vector2[] samples = Sample(thisPixelCoords);
                Color averageColor = Color.clear;
                for (int i = 0; i < samples.Length; ++i)
                {

                    // The falloff weight times hardness sets how far this sample moves toward the
                    // brush colour; the curve is described at GaussFalloff.
                    dist = GaussFalloff(Vector2.Distance(samples[i], pos), rad) * hardness;

                    if (dist > 0f)
                    {
                        var preexistingColor = cols[index];
                        // The brush colour is rescaled to a gray level mixed from the existing
                        // pixel's gray (weight applyGrayscaleMapRatio) and the brush's own gray.
                        // Ratio 1 keeps the underlying shading, and ratio 0 gives back the brush
                        // colour itself, apart from channels lifted to the 1/256 floor.
                        Color sampleColor = CreateEqualGrayscaleColor(col, applyGrayscaleMapRatio * preexistingColor.grayscale + (1-applyGrayscaleMapRatio) * col.grayscale);
                        averageColor += Color.Lerp(cols[index], sampleColor, dist);
                    }
                    else
                    {
                        averageColor += cols[index];
                    }
                }
                // Dividing the sum of the five lerped samples by their count gives the pixel's new
                // colour, with alpha averaged the same way.
                averageColor /= (float)samples.Length;
                cols[index] = averageColor;
            }
        }

        tex.SetPixels((int)startPixel.x, (int)startPixel.y, width, height, cols, 0);

        return tex;
    }

    /// <summary>
    /// Same brush as the overload above, but the gray level to follow comes from
    /// grayscaleMapTexturePixels instead of the painted texture, and hash adds light speckle. The
    /// map is treated as square, with its edge taken as the square root of its pixel count, and it
    /// is indexed in whole-texture coordinates, so it must be at least as wide and as high as tex.
    /// </summary>
    public static Texture2D Paint(Vector2 pos, float rad, Color col, float hardness, bool hash, float applyGrayscaleMapRatio, Texture2D tex, Color32[] grayscaleMapTexturePixels)
    {
        Vector2 startPixel = new Vector2(
            Mathf.Clamp(pos.x - rad, 0f, tex.width),
            Mathf.Clamp(pos.y - rad, 0f, tex.height));
        Vector2 endPixel = new Vector2(
            Mathf.Clamp(pos.x + rad, 0f, tex.width),
            Mathf.Clamp(pos.y + rad, 0f, tex.height));

        int width = Mathf.RoundToInt(endPixel.x - startPixel.x);
        int height = Mathf.RoundToInt(endPixel.y - startPixel.y);

        float sqrRad = (rad + 1) * (rad + 1);

        Color[] cols = tex.GetPixels((int)startPixel.x, (int)startPixel.y, width, height, 0);

        // A 4096-pixel map gives an edge of 64.
        int grayscaleMapTextureEdgeLength = (int)Mathf.Sqrt(grayscaleMapTexturePixels.Length);

        for (int y = 0; y < height; y++)
        {
            // Map rows are offset by the block's start row, unlike cols, which stays block-local.
            int startRow = ((int)startPixel.y + y) * grayscaleMapTextureEdgeLength;
            for (int x = 0; x < width; x++)
            {
                // skip test if outside of the circle's bounding box
                Vector2 thisPixelCoords = new Vector2(x, y) + startPixel;
                Vector2 thisPixelCenter = thisPixelCoords + new Vector2(0.5f, 0.5f);
                float dist = (thisPixelCenter - pos).sqrMagnitude;
                if (dist > sqrRad) continue;

                Vector2[] samples = Sample(thisPixelCoords);
                Color averageColor = Color.clear;
                int grayscaleMapPixelIndex = startRow + (int)startPixel.x + x;
                // The map pixel under this texel is converted from Color32, so its grayscale is in
                // 0..1.
                Color paintedGrayscaleMapTextureColor = grayscaleMapTexturePixels[grayscaleMapPixelIndex];
                for (int i = 0; i < samples.Length; ++i)
                {

                    dist = GaussFalloff(Vector2.Distance(samples[i], pos), rad) * hardness;

                    if (dist > 0f)
                    {
                        Color sampleColor = CreateEqualGrayscaleColor(col, applyGrayscaleMapRatio * paintedGrayscaleMapTextureColor.grayscale + (1 - applyGrayscaleMapRatio) * col.grayscale);
                        averageColor += Color.Lerp(cols[y * width + x], sampleColor, dist);
                    }
                    else
                    {
                        averageColor += cols[y * width + x];
                    }
                }
                averageColor /= (float)samples.Length;

                // Speckle: on block columns divisible by 4 and rows divisible by 2, 3 or 5, about
                // 70% of such pixels are lifted by up to 0.05 per channel. Here dist still holds
                // the weighted falloff of the last of the five samples, the pixel corner, so the
                // lift fades toward the rim.
                if (hash && x % 4 == 0 && (y % 5 == 0 || y % 2 == 0 || y % 3 == 0))
                {
                    if (dist > 0f && UnityEngine.Random.value > 0.3)
                    {
                        averageColor.r += (0.05f * dist);
                        averageColor.g += (0.05f * dist);
                        averageColor.b += (0.05f * dist);
                    }
                }
                cols[y * width + x] = averageColor;
            }
        }

        tex.SetPixels((int)startPixel.x, (int)startPixel.y, width, height, cols, 0);

        return tex;
    }

    /// <summary>
    /// The falloff is 360^-((d/r)^2.5 + 0.01), clamped to 0..1: about 0.94 at the centre, 0.33 at
    /// half the radius and 0.003 at the radius, so it never reaches exactly 1.
    /// </summary>
    static float GaussFalloff(float distance, float inRadius)
    {
        return Mathf.Clamp01(Mathf.Pow(360.0f, -Mathf.Pow(distance / inRadius, 2.5f) - 0.01f));
    }

    /// <summary>
    /// Five sample points for the cell at p: four a quarter pixel either side of its centre along
    /// each axis, plus the corner p itself.
    /// </summary>
    static Vector2[] Sample(Vector2 p)
    {
        return new[] { p + new Vector2(0.25f, .5f), p + new Vector2(.75f, .5f), p + new Vector2(.5f, .25f), p + new Vector2(.5f, .75f), p };
    }

    /// <summary>
    /// Scales red, green and blue by brightenCoeff and keeps alpha; results above 1 are not clamped
    /// here.
    /// </summary>
    public static Color CreateColor(Color color, float brightenCoeff)
    {
        Color newC = new Color((color.r) * brightenCoeff, (color.g) * brightenCoeff, (color.b) * brightenCoeff, color.a);
        return newC;
    }

    /// <summary>
    /// Returns a colour with the same r:g:b ratios whose luma, 0.299r + 0.587g + 0.114b, equals
    /// grayscale. Channels are first lifted to at least 1/256 so the ratios to green stay finite.
    /// Example: (1, 0.5, 0) with grayscale 0.5 gives ratios 2 and about 0.0078, a factor of about
    /// 0.42, and roughly (0.84, 0.42, 0.003). High targets can push channels past 1.
    /// </summary>
    public static Color CreateEqualGrayscaleColor(Color color, float grayscale)
    {
        // prevent division by zero
        float eps = 1f / 256f;
        if (color.r < eps) color.r = eps;
        if (color.g < eps) color.g = eps;
        if (color.b < eps) color.b = eps;

        // calc channel coeffs
        float rg = color.r / color.g;
        float bg = color.b / color.g;

        // coefficients selection: 
        float factor = grayscale / (0.299f * rg + 0.587f + 0.114f * bg); // http://stackoverflow.com/questions/19854863/what-is-the-formula-for-desaturating-a-color-so-it-matches-its-hsl-luminosity

        // calc normalized color
        float newg = factor;
        // Green equals the factor itself because both ratios are taken relative to green.
        float newr = rg * factor;
        float newb = bg * factor;

        return new Color(newr, newg, newb, color.a);
    }

    /// <summary>
    /// Bresenham-style line from (x0, y0) toward (x1, y1). Doubled deltas keep every error step an
    /// integer, and the minor coordinate moves whenever the error term is non-negative. Stepping
    /// stops once the major axis is within one pixel of the end. Only SetPixel is used, with no
    /// Apply.
    /// </summary>
    public static void DrawLine(Texture2D tex, int x0, int y0, int x1, int y1, Color col)
    {
        int dy = (int)(y1 - y0);
        int dx = (int)(x1 - x0);
        int stepx, stepy;

        if (dy < 0) { dy = -dy; stepy = -1; }
        else { stepy = 1; }
        if (dx < 0) { dx = -dx; stepx = -1; }
        else { stepx = 1; }
        dy <<= 1;                                                  // dy is now 2*dy
        dx <<= 1;                                                  // dx is now 2*dx

        float fraction = 0f;

        tex.SetPixel(x0, y0, col);
        // Shallow lines (|dx| > |dy|) step x every pixel; steep ones, in the branch below, step y.
        if (dx > dy)
        {
            fraction = dy - (dx >> 1);                               // same as 2*dy - dx
            while (Mathf.Abs(x0 - x1) > 1)
            {
                if (fraction >= 0)
                {
                    y0 += stepy;
                    fraction -= dx;                           // same as fraction -= 2*dx
                }
                x0 += stepx;
                fraction += dy;                               // same as fraction += 2*dy
                tex.SetPixel(x0, y0, col);
            }
        }
        else
        {
            fraction = dx - (dy >> 1);
            while (Mathf.Abs(y0 - y1) > 1)
            {
                if (fraction >= 0)
                {
                    x0 += stepx;
                    fraction -= dy;
                }
                y0 += stepy;
                fraction += dx;
                tex.SetPixel(x0, y0, col);
            }
        }
    }

    /// <summary>
    /// The float position is rounded to whole pixels and forwarded.
    /// </summary>
    public static int DrawText(Texture2D tx, float x0, float y0, string sText, Font myFont)
    {
        return DrawText(tx, Mathf.RoundToInt(x0), Mathf.RoundToInt(y0), sText, myFont);
    }

    /// <summary>
    /// Copies each character's glyph from the font atlas into tx, left to right from (x0, y0), as
    /// opaque grayscale: glyph alpha a becomes gray 1 - a, so ink is dark on a white box. Returns
    /// the horizontal distance advanced. The atlas must be readable for GetPixels.
    /// </summary>
    public static int DrawText(Texture2D tx, int x0, int y0, string sText, Font myFont)
    {
        char[] aText = sText.ToCharArray();

        Material fontMaterial = myFont.material;
        Texture2D tex = (Texture2D)fontMaterial.mainTexture;

        CharacterInfo info;
        int x, y, w, h;
        int x_pos = x0;

        for (int i = 0; i < aText.Length; i++)
        {
            char c = aText[i];
            myFont.GetCharacterInfo(c, out info);

            int vShift = 0;
            // Descenders and brackets are drawn 6 pixels lower and '1', '2', '7' 2 pixels higher;
            // every other character gets no shift.
            if (c == 'q' || c == 'y' || c == 'p' || c == 'g' || c == 'j' || c == ')' || c == '(')
            {
                vShift = -6;
            }

            if (c == '1' || c == '2' || c == '7')
            {
                vShift = 2;
            }
            // Glyph rectangle in atlas pixels from its UV rect: the bottom is taken at uv.y +
            // uv.height, and h uses the negated UV height, so a negative UV height yields a
            // positive pixel height.
            x = (int)(tex.width * info.uv.x);
            y = (int)(tex.height * (info.uv.y + info.uv.height));
            w = Mathf.FloorToInt(tex.width * info.uv.width);
            h = Mathf.FloorToInt(tex.height * -info.uv.height);

            // Text that would run past the right edge of tx is cut at the first glyph that does
            // not fit.
            if (x_pos + w > tx.width) break;

            Color[] cols = tex.GetPixels(x, y, w, h);
            for (int j = 0; j < cols.Length; j++)
            {
                var col0 = cols[j];
                float a = 1f - col0.a;
                cols[j] = new Color(a, a, a, 1f);
            }

            Color[] cols2 = new Color[cols.Length];

            // Unflipped glyphs are mirrored top to bottom row by row; flipped ones keep their
            // order here and are turned in the block below.
            if (!info.flipped)
            {
                for (int y3 = 0; y3 < h; y3++)
                {
                    for (int x3 = 0; x3 < w; x3++)
                    {
                        cols2[y3 * w + x3] = cols[(h - y3 - 1) * w + x3];
                    }
                }
            }
            else
            {
                cols2 = cols;
            }

            cols = cols2;

            // The two intermediate grids mirror twice, so the net effect is a transpose: output
            // row r holds glyph column r, written as an h-wide, w-high block.
            if (info.flipped)
            {
                Color[,] dest = new Color[h, w];
                for (int y2 = 0; y2 < h; y2++)
                {
                    for (int x2 = 0; x2 < w; x2++)
                    {
                        dest[y2, x2] = cols2[y2 * w + x2];
                    }
                }

                Color[,] dest2 = new Color[w, h];
                for (int x2 = 0; x2 < w; x2++)
                {
                    for (int y2 = 0; y2 < h; y2++)
                    {
                        dest2[x2, y2] = dest[y2, w - x2 - 1];
                    }
                }

                for (int x2 = 0; x2 < w; x2++)
                {
                    for (int y2 = 0; y2 < h; y2++)
                    {
                        cols[x2 * h + y2] = dest2[w - x2 - 1, y2];
                    }
                }

                tx.SetPixels(x_pos, y0 + vShift, h, w, cols);
            }
            else
            {
                tx.SetPixels(x_pos, y0 + vShift, w, h, cols);
            }

            // The advance is twice the glyph's reported width.
            x_pos += (int)(info.width) * 2;
        }
        // Total advance in pixels; a glyph cut off at the edge adds nothing.
        return x_pos - x0;
    }

    // rotate a texture around its center by the given angle in degrees
    public static Texture2D RotateTexture(Texture2D tex, float angle)
    {
        // Inverse mapping: each destination pixel fetches the source at a rotated position,
        // starting from the rotated corner (x0, y0) and advancing by rotated unit vectors, so the
        // output has no holes. Positions off the source give clear pixels. The result uses the
        // default texture format and is applied before it is returned.
        Texture2D rotImage = new Texture2D(tex.width, tex.height);
        int x, y;
        float x1, y1, x2, y2;

        int w = tex.width;
        int h = tex.height;
        // The corner (-w/2, -h/2) is rotated about the centre and shifted back; for a 90° turn of
        // a 64×64 texture it lands at (64, 0).
        float x0 = rot_x(angle, -w / 2.0f, -h / 2.0f) + w / 2.0f;
        float y0 = rot_y(angle, -w / 2.0f, -h / 2.0f) + h / 2.0f;
        float dx_x = rot_x(angle, 1.0f, 0.0f);
        float dx_y = rot_y(angle, 1.0f, 0.0f);
        float dy_x = rot_x(angle, 0.0f, 1.0f);
        float dy_y = rot_y(angle, 0.0f, 1.0f);
        x1 = x0;
        y1 = y0;

        for (x = 0; x < tex.width; x++)
        {
            x2 = x1;
            y2 = y1;
            for (y = 0; y < tex.height; y++)
            {
                x2 += dx_x;
                y2 += dx_y;
                rotImage.SetPixel(Mathf.RoundToInt(x), Mathf.RoundToInt(y), getPixel(tex, x2, y2));
            }
            x1 += dy_x;
            y1 += dy_y;
        }
        rotImage.Apply();
        return rotImage;
    }

    /// <summary>
    /// Rounds to the nearest texel; coordinates below 0 or above the width or height return clear,
    /// and the rest are read through GetPixel.
    /// </summary>
    static Color getPixel(Texture2D tex, float x, float y)
    {
        Color col;
        int x_pix = Mathf.RoundToInt(x);
        int y_pix = Mathf.RoundToInt(y);
        if (x_pix > tex.width || x_pix < 0 || y_pix > tex.height || y_pix < 0)
        {
            col = Color.clear;
        }
        else
        {
            col = tex.GetPixel(x_pix, y_pix);
        }
        return col;
    }

    // Rotates one point around another
    static float rot_x(float angle, float x, float y)
    {
        // Counter-clockwise rotation of (x, y) by angle degrees, with x·cos − y·sin as the x
        // component; for 90°, (1, 0) maps to (0, 1).
        float cos = Mathf.Cos(angle / 180.0f * Mathf.PI);
        float sin = Mathf.Sin(angle / 180.0f * Mathf.PI);
        return (x * cos + y * (-sin));
    }
    /// <summary>
    /// y component of the same rotation, x·sin + y·cos.
    /// </summary>
    static float rot_y(float angle, float x, float y)
    {
        float cos = Mathf.Cos(angle / 180.0f * Mathf.PI);
        float sin = Mathf.Sin(angle / 180.0f * Mathf.PI);
        return (x * sin + y * cos);
    }

    // reverse a texture by flipping its x and y
    public static void FlipXY(Texture2D tex)
    {
        int w = tex.width;
        int h = tex.height;
        int size = w * h;
        Color[] pixels = tex.GetPixels(0, 0, w, h);
        Color[] tmpPixels = new Color[pixels.Length];

        // Reversing the whole row-major array mirrors both axes at once, which is a 180° rotation.
        // Like FlipX and FlipY, this writes with SetPixels but does not Apply.
        for (int i = 0; i < size; i++)
        {
            tmpPixels[i] = pixels[size - i - 1];
        }

        tex.SetPixels(tmpPixels);
    }

    // reverse a texture by flipping its x
    public static void FlipX(Texture2D tex)
    {
        int w = tex.width;
        int h = tex.height;
        Color[] pixels = tex.GetPixels(0, 0, w, h);
        Color[] tmpPixels = new Color[pixels.Length];

        // Here x walks rows and y walks columns; each row is copied into itself reversed.
        for (int x = 0; x < h; x++)
        {
            int startRow = x * w;
            for (int y = 0; y < w; y++)
            {
                int reverseIndex = startRow + y;
                int index = startRow + w - y - 1;
                tmpPixels[reverseIndex] = pixels[index];
            }
        }

        tex.SetPixels(tmpPixels);
    }

    // reverse a texture by flipping its y
    public static void FlipY(Texture2D tex)
    {
        int w = tex.width;
        int h = tex.height;
        Color[] pixels = tex.GetPixels(0, 0, w, h);
        Color[] tmpPixels = new Color[pixels.Length];

        // Whole rows move: row r goes to row h-1-r, with column order unchanged.
        for (int x = 0; x < h; x++)
        {
            int rowStart = x * w;
            int reverseRowStart = (h - x - 1) * w;
            for (int y = 0; y < w; y++)
            {
                int index = rowStart + y;
                int reverseIndex = reverseRowStart + y;
                tmpPixels[reverseIndex] = pixels[index];
            }
        }

        tex.SetPixels(tmpPixels);
    }

    // Draws one texture over another
    public static void DrawTexture(Texture2D src, Texture2D dest, int x, int y)
    {
        // (x, y) is the centre of the placed image. If any part of src would fall outside dest,
        // nothing is drawn and the bounds are logged.
        int x0 = x - src.width / 2;
        int y0 = y - src.height / 2;
        int w = src.width;
        int h = src.height;
        if (x0 < 0 || y0 < 0 || x0 + w > dest.width || y0 + h > dest.height)
        {
            Debug.Log("DrawTexture out of bounds: x0 = " + x0 + ", y0 = " + y0 + ", w = " + w + ", h = " + h + "; dest image width = " + dest.width + ", height = " + dest.height);
            return;
        }
        Color[] srcPixels = src.GetPixels(0, 0, w, h);
        Color[] destPixels = dest.GetPixels(x0, y0, w, h);
        // Any pixel with non-zero alpha replaces dest outright, with no blending, and fully
        // transparent pixels leave dest unchanged. Both arrays are w×h, so their indexes line up.
        for (int i = 0; i < destPixels.Length; i++)
        {
            if (srcPixels[i].a > 0f)
            {
                destPixels[i] = srcPixels[i];
            }
        }
        dest.SetPixels(x0, y0, w, h, destPixels);
    }

    /// <summary>
    /// Puts the bottom-left pixel of src at (x, y) in dest, truncated to int and clamped to
    /// non-negative, and crops src to what fits on the right and top. Only pixels with alpha above
    /// 0.77 are copied, without blending. No Apply is called.
    /// </summary>
    public static void DrawTextureHighAlphaTopLeft(Texture2D src, Texture2D dest, float x, float y)
    {
        int x0 = (int)x;
        int y0 = (int)y;
        if (x0 < 0)
        {
            x0 = 0;
        }
        if (y0 < 0)
        {
            y0 = 0;
        }
        int w = Mathf.Clamp(src.width, 0, dest.width - x0);
        int h = Mathf.Clamp(src.height, 0, dest.height - y0);

        Color[] srcPixels = src.GetPixels(0, 0, w, h);
        Color[] destPixels = dest.GetPixels(x0, y0, w, h);
        for (int i = 0; i < destPixels.Length; i++)
        {
            Color srcCol = srcPixels[i];
            if (srcCol.a > 0.77f)
            {
                destPixels[i] = srcPixels[i];
            }
        }
        dest.SetPixels(x0, y0, w, h, destPixels);
    }

    // this is used to draw lower backgroundTileResolution pixels over higher resolution pixels given the higher resolution image's ground object brightness as an alpha map
    // this way, and combined with keeping black pixels out, we can create the impression of low background tile resolution rendered over transparent higher-resolution ground object image area
    public static void DrawTextureNonBlackHighAlphaTopLeftScaled(Texture2D src, Texture2D dest, float x, float y, float scale)
    {
        // Any exception, such as a block lying outside dest, is logged and swallowed.
        try
        {
            int x0 = (int)x;
            // keep textures within left/right, top/bottom edge bounds
            int y0 = dest.height - Mathf.FloorToInt(src.height * scale) - (int)y;
            // y counts down from dest's top edge: on a 512-high dest, a 64-high src at scale 2
            // with y 10 starts at row 512 - 128 - 10 = 374. The clamps below pull the scaled block
            // fully inside dest where it fits.
            if (x0 > dest.width - src.width * scale)
            {
                x0 = Mathf.FloorToInt(dest.width - src.width * scale);
            }
            if (x0 < 0)
            {
                x0 = 0;
            }
            if (y0 > dest.height - src.height * scale)
            {
                y0 = Mathf.FloorToInt(dest.height - src.height * scale);
            }
            if (y0 < 0)
            {
                y0 = 0;
            }
            int w = Mathf.FloorToInt(Mathf.Clamp(src.width * scale, 0, dest.width - x0));
            int h = Mathf.FloorToInt(Mathf.Clamp(src.height * scale, 0, dest.height - y0));

            Color[] destPixels = dest.GetPixels(x0, y0, w, h);
            int numDestPixels = destPixels.Length;
            for (int yP = 0; yP < h; yP++)
            {
                // Rows are filled from the top: yP 0 writes the block's top row and samples src at
                // v 1, so src keeps its orientation. Each dest pixel samples src bilinearly at its
                // normalised position, which is what scales the image.
                float srcYNorm = 1f - ((float)yP) / ((float)h);
                for (int xP = 0; xP < w; xP++)
                {
                    float srcXNorm = ((float)xP) / ((float)w);

                    int destI = (h - yP - 1) * w + xP;

                    Color srcCol = src.GetPixelBilinear(srcXNorm, srcYNorm);
                    // Only samples that are opaque enough (alpha above 0.77) and not black (r+g+b
                    // above 0.01) overwrite dest; the destI check keeps writes inside the fetched
                    // block.
                    if (srcCol.a > 0.77f && srcCol.r + srcCol.g + srcCol.b > 0.01f && numDestPixels > destI)
                    {
                        destPixels[destI] = srcCol;
                    }
                }
            }
            dest.SetPixels(x0, y0, w, h, destPixels);
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Resamples by calling GetPixelBilinear at x/width, y/height for every destination pixel, into
    /// a new RGBA32 texture without mipmaps. Sample coordinates stop short of 1: width 4 samples u
    /// at 0, 0.25, 0.5 and 0.75. The source must be readable.
    /// </summary>
    public static Texture2D ResizeTexture(Texture2D sourceTex, int width, int height)
    {
        // scale texture: bilinear sampling
        Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, false);

        //*** Sample all destination pixels
        Color[] scaledPix = new Color[width * height];

        for (int y = 0; y < height; y++)
        {
            int thisY = y * width;

            for (int x = 0; x < width; ++x)
            {
                scaledPix[thisY + x] = sourceTex.GetPixelBilinear((1.0f * x) / width, (1.0f * y) / height);
            }
        }

        //*** Set Pixels
        result.SetPixels(scaledPix);
        result.Apply(true, false);

        return result;
    }

    // Perform a Bilinear Interpolation Scale
    // Sometimes GetPixelBilinear on the source texture does not yield quality results

    public static Texture2D BilinearScale(Texture2D sourceTex, int destWidth, int destHeight)
    {
        Color[] sourcePixels = sourceTex.GetPixels();

        Texture2D newTex = new Texture2D(destWidth, destHeight);
        Color[] destPixels = new Color[destWidth * destHeight];

        int sourceWidth = sourceTex.width;
        // The source step per destination pixel is (sourceSize - 1) / destSize: a 5-wide source
        // scaled to 10 gives 0.4, so destination x 3 sits at source 1.2 and mixes source columns 1
        // and 2 at 0.2. Each destination pixel lerps across x in two neighbouring rows, then
        // between those rows.
        float horizontalFactor = 1.0f / (((float)destWidth / (float)(sourceTex.width - 1)));
        float verticalFactor = 1.0f / ((float)destHeight / (float)(sourceTex.height - 1));
        
        for (int yPixel = 0; yPixel < destHeight; ++yPixel)
        {
            int thisOriginalHeightRow = (int)Mathf.Floor((yPixel) * verticalFactor);
            int thisOriginalHeightStartIndex = thisOriginalHeightRow * sourceWidth;
            int nextOriginalHeightStartIndex = (thisOriginalHeightRow + 1) * sourceWidth;
            int destPixelsRowStartIndex = yPixel * destWidth;

            for (int xPixel = 0; xPixel < destWidth; ++xPixel)
            {
                int thisOriginalWidthIndex = (int)Mathf.Floor((xPixel) * horizontalFactor);
                float horizontalDistanceToOriginalPixel = (((xPixel) * horizontalFactor) - thisOriginalWidthIndex);

                int thisAndFollowingOriginalWidthFirstIndex = thisOriginalHeightStartIndex + thisOriginalWidthIndex;
                int thisAndFollowingOriginalWidthSecondIndex = nextOriginalHeightStartIndex + thisOriginalWidthIndex;

                Color topPixel = ColorLerpUnclamped(sourcePixels[thisAndFollowingOriginalWidthFirstIndex], sourcePixels[thisAndFollowingOriginalWidthFirstIndex + 1], horizontalDistanceToOriginalPixel);
                Color bottomPixel = ColorLerpUnclamped(sourcePixels[thisAndFollowingOriginalWidthSecondIndex], sourcePixels[thisAndFollowingOriginalWidthSecondIndex + 1], horizontalDistanceToOriginalPixel);

                // Vertical blend by the fractional part of the row position, computed like the
                // horizontal one.
                destPixels[destPixelsRowStartIndex + xPixel] = ColorLerpUnclamped(topPixel, bottomPixel, yPixel * verticalFactor - thisOriginalHeightRow);
            }
        }

        newTex.SetPixels(destPixels);
        newTex.Apply();

        return newTex;
    }
    /// <summary>
    /// Lerp without clamping value, so values outside 0..1 extrapolate.
    /// </summary>
    private static Color ColorLerpUnclamped(Color c1, Color c2, float value)
    {
        return new Color(c1.r + (c2.r - c1.r) * value,
                          c1.g + (c2.g - c1.g) * value,
                          c1.b + (c2.b - c1.b) * value,
                          c1.a + (c2.a - c1.a) * value);
    }

    /// <summary>
    /// Copies the width×height rectangle starting at (x0, y0) pixel by pixel into a new texture.
    /// Apply(true, true) builds mipmaps and then makes the result non-readable, so its pixels can
    /// no longer be read from script.
    /// </summary>
    public static Texture2D SubTexture(Texture2D original, int x0, int y0, int width, int height)
    {
        Texture2D tex = new Texture2D(width, height);

        for (int x = x0; x < x0 + width; x++)
        {
            for (int y = y0; y < y0 + height; y++)
            {
                Color color = original.GetPixel(x, y);
                tex.SetPixel(x - x0, y - y0, color);
            }
        }

        tex.Apply(true, true);
        return tex;
    }

    /// <summary>
    /// Builds a texture the size of maskTexture: where the mask's alpha is below 0.5 the face
    /// texture shows through, sampled bilinearly, and everywhere else, or where the face does not
    /// reach, the result is clear. The rects give face and mask placement in a shared space; Rect
    /// is a struct, so the edits below stay local.
    /// </summary>
    public static Texture2D CreateEmoticonTexture(Texture2D faceTexture, Rect faceTextureRect, Texture2D maskTexture, Rect maskTextureRect) {
        // The face position is made relative to the mask origin and shifted by half the size
        // difference: face x 100, mask x 40 and widths 128 and 64 give 100 - (40 - 32) = 92.
        faceTextureRect.x -= maskTextureRect.x - (faceTextureRect.width - maskTextureRect.width) / 2f;
        faceTextureRect.y -= maskTextureRect.y - (faceTextureRect.height - maskTextureRect.height) / 2f;
        maskTextureRect.x = 0;
        maskTextureRect.y = 0;

        // Rect units per mask pixel; dividing every rect value by it converts them into
        // mask-texture pixels, so a 128-wide mask rect over a 256-pixel mask gives 0.5 and doubles
        // every value.
        float normScale = maskTextureRect.width / (1f * maskTexture.width);
        maskTextureRect.width = maskTextureRect.width / normScale; // from 256 to 1
        maskTextureRect.height = maskTextureRect.height / normScale; // from 256 to 1

        faceTextureRect.x = faceTextureRect.x / normScale; // from 64 to 0.25
        faceTextureRect.y = faceTextureRect.y / normScale; // from 96 to 0.375
        faceTextureRect.width = faceTextureRect.width / normScale; // from 128 to 0.5
        faceTextureRect.height = faceTextureRect.height / normScale; // from 64 to 0.25
        
        Texture2D returnTexture = new Texture2D(maskTexture.width, maskTexture.height, TextureFormat.RGBA32, false, true);

        for (int y = 0; y < maskTexture.height; y++) {
            for (int x = 0; x < maskTexture.width; x++) {
                bool isMasked = maskTexture.GetPixel(x, y).a < 0.5;
                Color transparent = Color.clear;
                if (isMasked) {
                    float thisMaskTextureRectX01 = (x / maskTextureRect.width);
                    float thisMaskTextureRectY01 = (y / maskTextureRect.height);
                    // Maps mask pixel x to face UV as x divided by the face width, minus the face
                    // offset, plus half the width difference, all in face widths; for y the offset
                    // is added instead of subtracted.
                    float faceX = ((thisMaskTextureRectX01 * maskTextureRect.width) / faceTextureRect.width) - (faceTextureRect.x / faceTextureRect.width) + ((faceTextureRect.width - maskTextureRect.width) / (2 * faceTextureRect.width));
                    float faceY = ((thisMaskTextureRectY01 * maskTextureRect.height) / faceTextureRect.height) + (faceTextureRect.y / faceTextureRect.height) + ((faceTextureRect.height - maskTextureRect.height) / (2 * faceTextureRect.height));
                    // Only UVs strictly inside 0..1 read the face, so nothing wraps or clamps at
                    // its edges.
                    if (faceX > 0 && faceX < 1 && faceY > 0 && faceY < 1) {
                        transparent = faceTexture.GetPixelBilinear(faceX, faceY);
                    } else {
                        transparent = Color.clear;
                    }
                }
                returnTexture.SetPixel(x, y, transparent);
            }
        }

        // Uploads without mipmaps; the texture stays readable.
        returnTexture.Apply(false);

        return returnTexture;
    }
}
