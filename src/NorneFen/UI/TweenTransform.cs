using UnityEngine;
using System.Collections;

namespace NorneFen.UI
{
	/// <summary>
	/// Moves and scales its object between two marker transforms over transitionTime: Begin(true)
	/// goes from 'from' to 'to', Begin(false) back. A missing marker stands for the object's own
	/// place and scale when Begin is called. Not NGUI's TweenTransform, which has no Begin(bool).
	/// </summary>
	public class TweenTransform : MonoBehaviour
	{
		public Transform from;
		public Transform to;
		public float transitionTime = 1f;

		private Coroutine mTween;

		protected virtual void Start()
		{}

		protected virtual void Update()
		{}

		public void Begin(bool forward)
		{
			if (mTween != null)
				StopCoroutine(mTween);
			mTween = StartCoroutine(ProcessTween(forward ? from : to, forward ? to : from));
		}

		IEnumerator ProcessTween(Transform start, Transform end)
		{
			Transform t = transform;
			Vector3 startPosition = start ? start.position : t.position;
			Vector3 startScale = start ? start.localScale : t.localScale;
			Vector3 endPosition = end ? end.position : t.position;
			Vector3 endScale = end ? end.localScale : t.localScale;

			float elapsed = 0f;
			while (true)
			{
				float factor = transitionTime > 0f ? Mathf.Clamp01(elapsed / transitionTime) : 1f;
				t.position = Vector3.Lerp(startPosition, endPosition, factor);
				t.localScale = Vector3.Lerp(startScale, endScale, factor);
				if (factor >= 1f)
					yield break;
				yield return null;
				elapsed += Time.deltaTime;
			}
		}
	}
}
