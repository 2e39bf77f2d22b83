// Stand-in for the NGUI library: buttons and toggles. They answer the press and click
// messages that UICamera sends: UIButtonColor tints its target, UIButton fires onClick, UIToggle
// flips its value.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color disabledColor = Color.gray;
	public float duration = 0.2f;
	[SerializeField] Color mPressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);

	Color mDefaultColor = Color.white;
	bool mInitDone, mEnabledOnce;

	/// <summary>The target widget's colour when the button first woke.</summary>
	public Color defaultColor { get { Init(); return mDefaultColor; } }

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	void Init()
	{
		if (mInitDone)
			return;
		mInitDone = true;
		if (tweenTarget == null)
			tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null)
			mDefaultColor = w.color;
	}

	/// <summary>Tints the target, tweened over duration or at once.</summary>
	protected void SetColor(Color c, bool immediate)
	{
		Init();
		if (tweenTarget != null)
			TweenColor.Begin(tweenTarget, immediate ? 0f : duration, c);
	}

	/// <summary>Woken again: the tint goes back to the resting one.</summary>
	protected virtual void OnEnable()
	{
		Init();
		if (mEnabledOnce)
			OnHover(false);
		mEnabledOnce = true;
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled && enabled)
			SetColor(isOver ? hover : defaultColor, false);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled && enabled)
			SetColor(isPressed ? mPressed : defaultColor, false);
	}
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Enabled with its collider, if it has one; a disabled button is tinted disabledColor.</summary>
	public override bool isEnabled
	{
		get
		{
			Collider c = collider;
			return enabled && (c == null || c.enabled);
		}
		set
		{
			Collider c = collider;
			if (c != null)
				c.enabled = value;
			enabled = value;
			SetColor(value ? defaultColor : disabledColor, true);
		}
	}

	protected virtual void OnClick()
	{
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}
}

public class UIToggle : MonoBehaviour
{
	/// <summary>Toggles sharing a group other than 0 are exclusive: one on switches the others off.</summary>
	public int group;
	/// <summary>Called when the value changes, as the inspector wires it.</summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value)
				return;
			mValue = value;
			if (value && group != 0)
				foreach (UIToggle t in Object.FindObjectsOfType<UIToggle>())
					if (t != this && t.group == group)
						t.value = false;
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>A click flips it; a toggle of a group stays on until another is chosen.</summary>
	void OnClick()
	{
		if (enabled && !(mValue && group != 0))
			value = !mValue;
	}
}

/// <summary>Sets a target object active when clicked, as a button's inspector wiring does.</summary>
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;

	void OnClick()
	{
		if (target != null)
			target.SetActive(true);
	}
}
