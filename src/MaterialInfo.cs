/*
 * Holds a material's name and its color stored as a string, the pair that
 * GameObjectUtils.GetColors produces and ApplyColors consumes. Equality and hashing both use the
 * two strings, so instances compare by value and can serve as keys.
 */
using System;

/// <summary>
/// Defines an specific info for a Material object
/// </summary>
[Serializable]
public class MaterialInfo
{
    #region Public members

    public string Name;
    public string ColorString;

    #endregion

    #region Public methods

    public override int GetHashCode()
    {
        unchecked
        {
            int hash = Name != null ? Name.GetHashCode() : 0;
            // unchecked lets the multiply by 397 wrap instead of throwing on overflow; mixing in
            // the multiplier makes swapped Name and ColorString values unlikely to hash alike.
            return (hash * 397) ^ (ColorString != null ? ColorString.GetHashCode() : 0);
        }
    }

    public override bool Equals(object obj)
    {
        var materialInfo = obj as MaterialInfo;
        if (materialInfo == null)
            return false;

        return string.Equals(Name, materialInfo.Name)
               && string.Equals(ColorString, materialInfo.ColorString);
    }

    public override string ToString()
    {
        return string.Format("[MaterialInfo Name={0}, ColorString={1}]", Name, ColorString);
    }

    #endregion
}
