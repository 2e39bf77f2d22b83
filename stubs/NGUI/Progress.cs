// Stand-in for the NGUI library: UIProgressBar and UISlider. The value runs from 0 to 1; a change
// calls the onChange delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue)
				return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>The listeners learn the starting value once.</summary>
	protected virtual void Start()
	{
		EventDelegate.Execute(onChange);
	}
}

public class UISlider : UIProgressBar
{
}
