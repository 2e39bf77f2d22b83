using UnityEngine;
using System.Collections.Generic;

namespace NorneFen
{
	/// <summary>
	/// Object pool: returned objects are deactivated and kept for the next instance of the same
	/// source instead of being destroyed.
	/// </summary>
	public class ObjectCacheManager : ManagerBase<ObjectCacheManager>
	{
		protected Dictionary<GameObject, Stack<GameObject>> mPools = new Dictionary<GameObject, Stack<GameObject>>();
		protected Dictionary<GameObject, GameObject> mSources = new Dictionary<GameObject, GameObject>();

		/// <summary>
		/// A copy of prefab under parent, placed as the prefab is, active or not as asked.
		/// </summary>
		public GameObject Instantiate(GameObject prefab, Transform parent, bool active)
		{
			GameObject obj = null;
			Stack<GameObject> pool;
			if (mPools.TryGetValue(prefab, out pool)) {
				while (pool.Count > 0 && !obj)
					obj = pool.Pop();
			}
			if (!obj) {
				obj = (GameObject)Object.Instantiate(prefab);
				obj.name = prefab.name;
				mSources[obj] = prefab;
			}
			obj.transform.parent = parent;
			obj.transform.localPosition = prefab.transform.localPosition;
			obj.transform.localRotation = prefab.transform.localRotation;
			obj.transform.localScale = prefab.transform.localScale;
			obj.SetActive(active);
			return obj;
		}

		/// <summary>
		/// A copy of a template beside it, active as the template is.
		/// </summary>
		public T Instantiate<T>(T prefab) where T : Component
		{
			return Instantiate(prefab.gameObject, prefab.transform.parent, prefab.gameObject.activeSelf).GetComponent<T>();
		}

		public void Return(GameObject obj)
		{
			obj.SetActive(false);
			GameObject source;
			if (!mSources.TryGetValue(obj, out source))
				return;
			Stack<GameObject> pool;
			if (!mPools.TryGetValue(source, out pool))
				mPools.Add(source, pool = new Stack<GameObject>());
			if (!pool.Contains(obj))
				pool.Push(obj);
		}
	}
}
