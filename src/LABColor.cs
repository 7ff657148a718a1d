using UnityEngine;
using System;

/// <summary>
/// Struct that holds a definition for a device independent LAB color
/// http://en.wikipedia.org/wiki/Lab_color_space
/// Notes
/// -For D65-illuminant - D50 is used internally
/// -All range 0-1!!! Images etc should produce 
///  directly from non clamped colors
/// </summary>
[Serializable]
public struct LABColor
{
    public LABColor(float l, float a, float b)
    {
        L = l;
        A = a;
        B = b;
    }

    public LABColor(Color col)
    {
        LABColor c = FromColor(col);
        L = c.l;
        A = c.a;
        B = c.b;
    }

    private float L;

    public float l
    {
        get
        {
            return L;
        }
        set
        {
            L = value;
        }
    }

    private float A;

    public float a
    {
        get
        {
            return A;
        }
        set
        {
            A = value;
        }
    }

    private float B;

    public float b
    {
        get
        {
            return B;
        }
        set
        {
            B = value;
        }
    }

    //interpolate between two colors in Lab space
    public static LABColor Lerp(LABColor a, LABColor b, float t)
    {
        return new LABColor(
            Mathf.Lerp(a.l, b.l, t),
            Mathf.Lerp(a.a, b.a, t),
            Mathf.Lerp(a.b, b.b, t));
    }

    //interpolate between two colors in Lab space
    public static Color Lerp(Color a, Color b, float t)
    {
        return Lerp(FromColor(a), FromColor(b), t).ToColor();
    }

    public static float Distance(LABColor a, LABColor b)
    {
        return Mathf.Sqrt(
            Mathf.Pow(a.l - b.l, 2) +
            Mathf.Pow(a.a - b.a, 2) +
            Mathf.Pow(a.b - b.b, 2));
    }

    public static float Distance2(LABColor a, LABColor b)
    {
        // Lightness differences count at 0.33 of their square, so chroma differences dominate this
        // distance.
        return Mathf.Sqrt(0.33f * Mathf.Pow(a.l - b.l, 2) +
            Mathf.Pow(a.a - b.a, 2) +
            Mathf.Pow(a.b - b.b, 2));
    }

    /// <summary>
    /// Create a LAB color from Color/HSVColor
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    public static LABColor FromColor(Color c)
    {
        //D50 values
        float Xr = 0.9505f;
        float Yr = 1.0f;
        float Zr = 1.089f;

        //you can check the encoding+values at http://en.wikipedia.org/wiki/Srgb
        //convert to linear values
        float R = c.r;
        float G = c.g;
        float B = c.b;
        // The sRGB curve is applied with exponent 2.4, matching the encode in ToColor.
        R = R > 0.04045f ? Mathf.Pow((R + 0.055f) / 1.055f, 2.4f) : R / 12.92f;
        G = G > 0.04045f ? Mathf.Pow((G + 0.055f) / 1.055f, 2.4f) : G / 12.92f;
        B = B > 0.04045f ? Mathf.Pow((B + 0.055f) / 1.055f, 2.4f) : B / 12.92f;

        //convert to xyz
        float X = R * 0.4124f + G * 0.3576f + B * 0.1805f;
        float Y = R * 0.2126f + G * 0.7152f + B * 0.0722f;
        float Z = R * 0.0193f + G * 0.1192f + B * 0.9505f;

        //clamp to 0-1
        X = X > 0.9505f ? 0.9505f : X < 0 ? 0 : X;
        Y = Y > 1.0f ? 1.0f : Y < 0 ? 0 : Y;
        Z = Z > 1.089f ? 1.089f : Z < 0 ? 0 : Z;

        //standard scaling
        LABColor labColor = new LABColor(0, 0, 0);
        float x = X / Xr;
        float y = Y / Yr;
        float z = Z / Zr;

        // 0.008856 is (6/29)^3. Below it the linear segment is used, so the cube root stays finite
        // near black.
        x = x > 0.008856f ? Mathf.Pow(x, (1.0f / 3.0f)) : (7.787f * x) + (16.0f / 116.0f);
        y = y > 0.008856f ? Mathf.Pow(y, (1.0f / 3.0f)) : (7.787f * y) + (16.0f / 116.0f);
        z = z > 0.008856f ? Mathf.Pow(z, (1.0f / 3.0f)) : (7.787f * z) + (16.0f / 116.0f);

        //make into lab values
        labColor.l = (116.0f * y) - 16.0f;
        labColor.a = 500.0f * (x - y);
        labColor.b = 200.0f * (y - z);

        return labColor;
    }

    /// <summary>
    /// Create a color from the lab representation using D50
    /// </summary>
    /// <param name="lab"></param>
    /// <returns></returns>
    public static Color ToColor(LABColor lab)
    {
        //D50 Whitepoint experimental
        float Xr = 0.9505f;
        float Yr = 1.0f;
        float Zr = 1.089f;

        // This is 6/29, the cube root of the 0.008856 threshold used in FromColor.
        float changeThreshold = 0.2068965517f;

        float y = (lab.l + 16.0f) / 116.0f;
        float x = y + (lab.a / 500.0f);   //x is correct
        float z = y - (lab.b / 200.0f);   //z is correct

        float X = x > changeThreshold ? Xr * (x * x * x) : (x - 16.0f / 116.0f) * 3 * (changeThreshold * changeThreshold) * Xr;
        float Y = y > changeThreshold ? Yr * (y * y * y) : (y - 16.0f / 116.0f) * 3 * (changeThreshold * changeThreshold) * Yr;
        float Z = z > changeThreshold ? Zr * (z * z * z) : (z - 16.0f / 116.0f) * 3 * (changeThreshold * changeThreshold) * Zr;

        float R = 3.2410f * X - 1.5374f * Y - 0.4986f * Z;
        float G = -0.9692f * X + 1.8760f * Y - 0.0416f * Z;
        float B = 0.0556f * X - 0.2040f * Y + 1.0570f * Z;

        //correction
        R = R <= 0.0031308f ? 12.92f * R : Mathf.Pow(R, 1.0f / 2.4f) * 1.055f - 0.055f;
        G = G <= 0.0031308f ? 12.92f * G : Mathf.Pow(G, 1.0f / 2.4f) * 1.055f - 0.055f;
        B = B <= 0.0031308f ? 12.92f * B : Mathf.Pow(B, 1.0f / 2.4f) * 1.055f - 0.055f;

        //clamp
        R = R < 0.0f ? 0 : R;
        G = G < 0.0f ? 0 : G;
        B = B < 0.0f ? 0 : B;

        return new Color(R, G, B);
    }

    public Color ToColor()
    {
        return ToColor(this);
    }

    /// <summary>
    /// Readability
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return ("L:" + l + " A:" + a + " B:" + b);
    }
    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
            return false;
        return (this == (LABColor)obj);
    }
    public override int GetHashCode()
    {
        // XOR of the three hashes makes permuted values collide, for example (1,2,3) and (3,2,1).
        return l.GetHashCode() ^ a.GetHashCode() ^ b.GetHashCode();
    }
    public static bool operator ==(LABColor item1, LABColor item2)
    {
        return (item1.l == item2.l
            && item1.a == item2.a
            && item1.b == item2.b);
    }

    public static bool operator !=(LABColor item1, LABColor item2)
    {
        return (item1.l != item2.l
            || item1.a != item2.a
            || item1.b != item2.b);
    }
}
