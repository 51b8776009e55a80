using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Helpers over sequences and lists.
/// </summary>
public static class EnumerableExtensions
{
	/// <summary>
	/// Runs an action for each element with its index.
	/// </summary>
	public static void Each<T>(this IEnumerable<T> source, Action<T, int> action)
	{
		int i = 0;
		foreach (T item in source)
		{
			action(item, i++);
		}
	}

	public static bool ContainsTarget<T>(this IEnumerable<T> source, T target)
	{
		return source != null && source.Contains(target);
	}

	public static void AddItemIfNotExists<T>(this List<T> list, T item)
	{
		if (!list.Contains(item))
		{
			list.Add(item);
		}
	}

	/// <summary>
	/// The elements in the order the comparison gives (equal ones keep their order).
	/// </summary>
	public static IEnumerable<T> OrderByComparison<T>(this IEnumerable<T> source, Comparison<T> comparison)
	{
		return source.OrderBy(item => item, Comparer<T>.Create(comparison));
	}

	public static IEnumerable<T> OrderByNum<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
	{
		return source.OrderBy(key);
	}

	/// <summary>
	/// A list is sorted in place (equal ones keep their order), and returned.
	/// </summary>
	public static List<T> OrderByNum<T, TKey>(this List<T> list, Func<T, TKey> key)
	{
		List<T> sorted = list.OrderBy(key).ToList();
		list.Clear();
		list.AddRange(sorted);
		return list;
	}

	/// <summary>
	/// Sorts the list in place by the keys in turn (equal ones keep their order).
	/// </summary>
	public static void Sort<T>(this List<T> list, params Func<T, IComparable>[] keys)
	{
		if (keys.Length == 0)
		{
			return;
		}
		IOrderedEnumerable<T> sorted = list.OrderBy(keys[0]);
		for (int i = 1; i < keys.Length; i++)
		{
			sorted = sorted.ThenBy(keys[i]);
		}
		List<T> result = sorted.ToList();
		list.Clear();
		list.AddRange(result);
	}

	public static IEnumerable<T> OrderByNumDescending<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
	{
		return source.OrderByDescending(key);
	}
}
