using UnityEngine;

/// <summary>
/// Hue is in degrees from 0 to 360; saturation, lightness and alpha run from 0 to 1. Conversion to
/// and from Color is implicit, so assigning either type to the other converts silently.
/// </summary>
public struct HSLColor
{
    /// <summary>
    /// The hue [0..360]
    /// </summary>
    public float h;
    /// <summary>
    /// The saturation [0..1].
    /// </summary>
    public float s;
    /// <summary>
    /// The lightness [0..1].
    /// </summary>
    public float l;
    /// <summary>
    /// The alpha [0..1].
    /// </summary>
    public float a;

    /// <summary>
    /// Initializes a new instance of the <see cref="HSLColor"/> struct.
    /// </summary>
    /// <param name="h">The hue [0..360].</param>
    /// <param name="s">The saturation [0..1].</param>
    /// <param name="l">The lightness [0..1].</param>
    /// <param name="a">The alpha [0..1].</param>
    public HSLColor(float h, float s, float l, float a)
    {
        this.h = h;
        this.s = s;
        this.l = l;
        this.a = a;
    }

    /// <summary>
    /// Initializes a new HSL instance with full alpha.
    /// </summary>
    /// <param name="h">The hue [0..360].</param>
    /// <param name="s">The saturation [0..1].</param>
    /// <param name="l">The lightness [0..1].</param>
    public HSLColor(float h, float s, float l)
    {
        this.h = h;
        this.s = s;
        this.l = l;
        this.a = 1f;
    }

    public HSLColor(Color c)
    {
        var result = FromRGBA(c);
        this.h = result.h;
        this.s = result.s;
        this.l = result.l;
        this.a = result.a;
    }

    public static HSLColor FromRGBA(Color c)
    {
        float H, S, L;
        float A = c.a;

        float Min = Mathf.Min(Mathf.Min(c.r, c.g), c.b);
        float Max = Mathf.Max(Mathf.Max(c.r, c.g), c.b);
        L = (Min + Max) / 2;

        // Greys have no hue. H and S are set to 0 so the later division by delta never sees zero.
        if (Min == Max)
        {
            S = 0;
            H = 0;
        }
        else
        {
            float delta = (Max - Min);
            // For example, with r=1, g=0.5, b=0: L=0.5, delta=1, S=1, H=(0.5-0)/1*60=30.
            S = (L <= .5f) ? (delta / (Max + Min)) : (delta / (2 - (Max + Min)));
            H = 0;
            if (c.r == Max)
            {
                H = (c.g - c.b) / delta;
            }
            else if (c.g == Max)
            {
                H = 2 + (c.b - c.r) / delta;
            }
            else if (c.b == Max)
            {
                H = 4 + (c.r - c.g) / delta;
            }

            // Repeat wraps the negative red-sector values, such as -1*60, into 0..360, for example
            // to 300.
            H = Mathf.Repeat((H * 60), 360);
        }

        return new HSLColor(H, S, L, A);
    }

    public Color ToRGBA()
    {
        float r, g, b;
        float A = this.a;

        float temp2 = (this.l <= 0.5f) ?
            this.l * (1f + this.s) :
            this.l + this.s - this.l * this.s;

        float temp1 = (2f * this.l) - (temp2);

        // This check comes after temp1 and temp2 are computed, but neither is used for greys,
        // which return l on all three channels.
        if (this.s == 0f)
        {
            r = this.l;
            g = this.l;
            b = this.l;
            return new Color(r, g, b, A);
        }

        r = Value(temp1, temp2, this.h + 120);
        g = Value(temp1, temp2, this.h);
        b = Value(temp1, temp2, this.h - 120);

        return new Color(r, g, b, A);
    }

    static float Value(float n1, float n2, float hue)
    {
        // The hue is wrapped here, so the calls above with ±120 may pass values outside 0..360.
        hue = Mathf.Repeat(hue, 360);
        if (hue < 60f)
        {
            return (n1 + (n2 - n1) * hue / 60f);
        }
        else if (hue < 180f)
        {
            return n2;
        }
        else if (hue < 240f)
        {
            return (n1 + (n2 - n1) * (240 - hue) / 60f);
        }
        else
        {
            return n1;
        }
    }

    public static implicit operator HSLColor(Color src)
    {
        return FromRGBA(src);
    }

    public static implicit operator Color(HSLColor src)
    {
        return src.ToRGBA();
    }
}
