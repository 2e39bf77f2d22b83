// Stand-in for the Unity engine (UnityEngine): the transform hierarchy with local and world
// position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform mParent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == mParent)
				return;
			EngineHost.ChangeHierarchy(gameObject, () => {
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if (mParent != null)
					mParent.children.Remove(this);
				mParent = p;
				if (p != null)
					p.children.Add(this);
				if (worldPositionStays)
				{
					position = pos;
					rotation = rot;
					Vector3 ps = p == null ? Vector3.one : p.lossyScale;
					localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				}
			});
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		internal void Detach()
		{
			if (mParent != null)
				mParent.children.Remove(this);
			mParent = null;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		internal string path { get { return mParent == null ? name : mParent.path + "/" + name; } }

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.mParent)
				if (t == p)
					return true;
			return false;
		}

		public Vector3 position
		{
			get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
			set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } }

		/// <summary>
		/// Multiplies the scales axis by axis and ignores rotation. Under a rotated parent with
		/// non-uniform scale this differs from Unity, whose lossyScale accounts for rotation.
		/// </summary>
		public Vector3 lossyScale { get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localRotation * Vector3.Scale(localScale, p) + localPosition;
			return mParent == null ? v : mParent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = (mParent == null ? p : mParent.InverseTransformPoint(p)) - localPosition;
			v = Quaternion.Inverse(localRotation) * v;
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}
	}
}
