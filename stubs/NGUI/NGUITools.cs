// Stand-in for the NGUI library: NGUITools helpers.
using UnityEngine;

public static class NGUITools
{
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
			SetLayer(child.gameObject, layer);
	}

	/// <summary>The object's path from its root, e.g. "UI Root/Camera/Button".</summary>
	public static string GetHierarchy(GameObject go)
	{
		return go == null ? string.Empty : go.transform.path;
	}

	/// <summary>The component on the transform or the nearest of its parents.</summary>
	public static T FindInParents<T>(Transform t) where T : Component
	{
		return t == null ? null : t.gameObject.GetComponentInParent<T>();
	}
}
