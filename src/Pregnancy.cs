/*
 * Serializable record of one pregnancy: the father's id and name, when fertilization was recorded,
 * and progress as a 0-to-1 fraction of an 11-month term.
 */
using UnityEngine;
using System;

[Serializable]
public class Pregnancy
{
    public const float FULL_PREGNANCY_MONTHS = 11f;

    public DateTime fertilizedDateTime;
    public Guid fatherId = Guid.Empty;
    public string fatherName;

    public float progress01 = 0.030136988f;

    public Pregnancy()
    {
    }

    public Pregnancy(Guid fatherId, string fatherName)
    {
        this.fatherId = fatherId;
        this.fatherName = fatherName;
        fertilizedDateTime = DateTime.Now;
    }

    /// <summary>
    /// Converts the fraction to months: a progress01 of 0.5 gives 5.5.
    /// </summary>
    public float ProgressMonths
    {
        get { return progress01*FULL_PREGNANCY_MONTHS; }
    }

    public override string ToString()
    {
        return string.Format("[Pregnancy fertilizedDateTime={0}, fatherId={1}, fatherName={2}]",
            fertilizedDateTime, fatherId, fatherName);
    }
}
