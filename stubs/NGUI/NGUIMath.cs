// Stand-in for the NGUI library: NGUIMath bounds of the widgets under a transform, from each active
// widget's rectangle (width x height centred on its transform).
using UnityEngine;

public static class NGUIMath
{
	static Bounds Calculate(Transform root, Transform space)
	{
		bool any = false;
		Bounds b = new Bounds(space == null ? root.position : Vector3.zero, Vector3.zero);
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled)
				continue;
			float x = w.width * 0.5f, y = w.height * 0.5f;
			foreach (Vector3 corner in new[] { new Vector3(-x, -y), new Vector3(-x, y), new Vector3(x, y), new Vector3(x, -y) })
			{
				Vector3 p = w.transform.TransformPoint(corner);
				if (space != null)
					p = space.InverseTransformPoint(p);
				if (!any)
					b = new Bounds(p, Vector3.zero);
				else
					b.Encapsulate(p);
				any = true;
			}
		}
		return b;
	}

	/// <summary>In world space.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform t) { return Calculate(t, null); }

	/// <summary>In the transform's own space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform t) { return Calculate(t, t); }
}
