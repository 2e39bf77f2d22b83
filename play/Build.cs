using UnityEngine;

namespace Play
{
	/// <summary>
	/// Helpers that make the objects of scenes and prefabs as the editor would lay them out.
	/// </summary>
	public static class Build
	{
		/// <summary>A new child object of parent holding a T.</summary>
		public static T Add<T>(GameObject parent) where T : Component
		{
			return Add<T>(parent, typeof(T).Name);
		}

		public static T Add<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		public static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
				go.transform.parent = parent.transform;
			return go;
		}

		/// <summary>A UI root with its camera; widgets go under the returned camera object.</summary>
		public static GameObject UIRoot(string name)
		{
			GameObject root = new GameObject(name);
			root.AddComponent<UIRoot>();
			GameObject camera = Child(root, "Camera");
			camera.AddComponent<Camera>();
			camera.AddComponent<UICamera>();
			return camera;
		}

		public static UILabel Label(GameObject parent, string name, string text)
		{
			UILabel label = Add<UILabel>(parent, name);
			label.text = text;
			return label;
		}

		/// <summary>A label showing the localised text of a key, set as the inspector sets it.</summary>
		public static NorneFen.UI.UILocalizedLabel LocalizedLabel(GameObject parent, string name, string key)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<UILabel>();
			NorneFen.UI.UILocalizedLabel label = go.AddComponent<NorneFen.UI.UILocalizedLabel>();
			Set(label, "mKey", key);
			return label;
		}

		/// <summary>A blank placeholder for a sound the art would supply.</summary>
		public static AudioClip Clip(string name)
		{
			return new AudioClip { name = name, length = 0.5f };
		}

		/// <summary>Sets a serialized private field, as the inspector does.</summary>
		public static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
		}

		/// <summary>A button (with its collider, as NGUI buttons have) whose click calls method on target.</summary>
		public static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<BoxCollider>();
			UIButton button = go.AddComponent<UIButton>();
			if (target != null)
				button.onClick.Add(new EventDelegate(target, method));
			return button;
		}

		/// <summary>A toggle whose change calls method on target.</summary>
		public static UIToggle Toggle(GameObject parent, string name, int group, MonoBehaviour target, string method)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<BoxCollider>();
			UIToggle toggle = go.AddComponent<UIToggle>();
			toggle.group = group;
			toggle.onChange.Add(new EventDelegate(target, method));
			return toggle;
		}
	}
}
