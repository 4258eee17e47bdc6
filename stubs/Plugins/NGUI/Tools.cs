// Stands in for NGUI 2.x helpers: NGUITools, NGUIMath (widget bounds computed from the widgets'
// transforms, pivots and relative sizes) and BetterList<T> (a list with a public size field).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class NGUITools
{
	/// <summary>Inert: headless plays no sound.</summary>
	public static AudioSource PlaySound(AudioClip clip) { return null; }

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}

	/// <summary>Instantiates prefab under parent on the parent's layer; keepPrefabTransform keeps the prefab's local position, rotation and scale, otherwise they are reset.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab, bool keepPrefabTransform = false)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform, p = prefab.transform;
		t.parent = parent.transform;
		t.localPosition = keepPrefabTransform ? p.localPosition : Vector3.zero;
		t.localRotation = keepPrefabTransform ? p.localRotation : Quaternion.identity;
		t.localScale = keepPrefabTransform ? p.localScale : Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

	public static void MakePixelPerfect(Transform t) { }
}

public static class NGUIMath
{
	/// <summary>Bounds of the active widgets under t (t included), in t's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform t) { return WidgetBounds(t, t); }

	/// <summary>Bounds of the active widgets under t (t included), in world space.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform t) { return WidgetBounds(t, null); }

	static Bounds WidgetBounds(Transform root, Transform space)
	{
		Vector3 min = Vector3.zero, max = Vector3.zero;
		bool any = false;
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
		{
			for (int i = 0; i < 4; i++)
			{
				Vector3 c = w.Corner(i);
				if (space != null) c = space.InverseTransformPoint(c);
				if (!any) min = max = c;
				min = new Vector3(Mathf.Min(min.x, c.x), Mathf.Min(min.y, c.y), Mathf.Min(min.z, c.z));
				max = new Vector3(Mathf.Max(max.x, c.x), Mathf.Max(max.y, c.y), Mathf.Max(max.z, c.z));
				any = true;
			}
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}

public class BetterList<T> : IEnumerable<T>
{
	T[] buffer = new T[0];
	public int size;

	public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

	public void Add(T item)
	{
		if (size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, size * 2));
		buffer[size++] = item;
	}

	public void RemoveAt(int index)
	{
		--size;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	public bool Remove(T item)
	{
		int i = Array.IndexOf(buffer, item, 0, size);
		if (i < 0) return false;
		RemoveAt(i);
		return true;
	}

	public void Clear() { size = 0; }

	public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
