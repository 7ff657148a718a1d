/*
 * Steps an enum value to the next or previous value in Enum.GetValues order, wrapping at the ends;
 * e.g. for values A, B, C, C.NextOrFirst() is A and A.PreviousOrLast() is C. A non-enum type
 * argument throws ArgumentException.
 */
using System;

public static class EnumNextExtensions {
	public static T NextOrFirst<T>(this T src) where T : struct {
		if (!typeof(T).IsEnum) throw new ArgumentException(String.Format("Argumnent {0} is Not an Enum", typeof(T).FullName));
		
		T[] Arr = (T[])Enum.GetValues(src.GetType());
		int j = Array.IndexOf<T>(Arr, src) + 1;
		return (Arr.Length==j) ? Arr[0] : Arr[j];             
	}
	
	public static T PreviousOrLast<T>(this T src) where T : struct {
		if (!typeof(T).IsEnum) throw new ArgumentException(String.Format("Argumnent {0} is Not an Enum", typeof(T).FullName));
		
		T[] Arr = (T[])Enum.GetValues(src.GetType());
		int j = Array.IndexOf<T>(Arr, src) - 1;
		return (-1==j) ? Arr[Arr.Length-1] : Arr[j];             
	}
}
