/*
 * Predicate helpers over List<T> that copy out, count, or remove in place the elements a match
 * accepts, keeping the order of the rest.
 */
using System;
using System.Collections.Generic;

public static class ListUtils {

	public static List<T> FindAll<T>(List<T> list, Predicate<T> match) {
		return list.FindAll(match);
	}

	public static int CountIf<T>(List<T> list, Predicate<T> match) {
		int n = 0;
		// Counts in one pass without building a list, unlike FindAll(...).Count.
		foreach (T item in list)
			if (match(item)) n++;
		return n;
	}

	public static void RemoveIf<T>(List<T> list, Predicate<T> match) {
		list.RemoveAll(match);
	}
}
