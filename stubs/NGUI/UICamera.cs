// Stand-in for the NGUI library: UICamera, the event system of a user-interface camera. Input comes
// from the host through Click, which delivers NGUI's messages to an object as a touch on it would.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>Where the last touch hit: the touched object's position.</summary>
	public static RaycastHit lastHit;

	/// <summary>The camera that would deliver a touch on the object: the nearest in its parents, else one in
	/// the scene whose camera draws the object's layer, else any; null when there is none.</summary>
	static UICamera Handler(GameObject go)
	{
		UICamera cam = go.GetComponentInParent<UICamera>();
		if (cam != null)
			return cam;
		UICamera[] all = Object.FindObjectsOfType<UICamera>();
		foreach (UICamera c in all)
		{
			Camera view = c.GetComponent<Camera>();
			if (view == null || (view.cullingMask & (1 << go.layer)) != 0)
				return c;
		}
		return all.Length > 0 ? all[0] : null;
	}

	/// <summary>Checks that a touch reaches the object.</summary>
	static bool Reach(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
			return false;
		// A disabled collider is not hit (NGUI's disabled buttons turn theirs off).
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled)
			return false;
		UICamera cam = Handler(go);
		return cam == null || cam.enabled;
	}

	/// <summary>A tap on the object: OnPress(true), OnPress(false), then OnClick (UIButton fires its onClick
	/// then). False when the touch cannot reach it: inactive, a disabled collider, or its camera disabled.</summary>
	public static bool Click(GameObject go)
	{
		if (!Reach(go))
			return false;
		lastHit.point = go.transform.position;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
