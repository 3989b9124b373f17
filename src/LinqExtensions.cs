using System;
using System.Collections.Generic;

public static class LinqExtensions
{
	public static int MaxIndex<T>(this IEnumerable<T> sequence) where T : IComparable<T>
	{
		// -1 marks "no item yet", so an empty sequence returns -1 and the first item always wins
		// over the default value.
		int maxIndex = -1;
		T maxValue = default(T); // Immediately overwritten anyway

		int index = 0;
		foreach (T value in sequence)
		{
			// Strict comparison keeps the earliest index among equal maxima.
			if (value.CompareTo(maxValue) > 0 || maxIndex == -1)
			{
				maxIndex = index;
				maxValue = value;
			}
			index++;
		}
		return maxIndex;
	}

	public static int MinIndex<T>(this IEnumerable<T> sequence) where T : IComparable<T>
	{
		int minIndex = -1;
		T minValue = default(T); // Immediately overwritten anyway

		int index = 0;
		foreach (T value in sequence)
		{
			// Strict comparison keeps the earliest index among equal minima.
			if (value.CompareTo(minValue) < 0 || minIndex == -1)
			{
				minIndex = index;
				minValue = value;
			}
			index++;
		}
		return minIndex;
	}

	/// <summary>
	/// Index of the first element equal to item, or -1 when absent.
	/// </summary>
	public static int IndexOf<T>(this T[] array, T item)
	{
		return Array.IndexOf(array, item);
	}

	/// <summary>
	/// A random element by UnityEngine.Random.
	/// </summary>
	public static T RandomElement<T>(this T[] array)
	{
		return array[UnityEngine.Random.Range(0, array.Length)];
	}
}
