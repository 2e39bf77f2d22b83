using UnityEngine;

using System.Collections;

namespace PopStarArcade
{
	/// <summary>
	/// The letter part of a letter cell. It flies in from where the letter came from, and when the
	/// letter is collected a copy of it flies to the letter's place on the screen and shows it there.
	/// </summary>
	public class PSACellLetter : MonoBehaviour {
		public UILabel labelLetter;
		public float flyTime = 0.5f;

		private Vector3 mHome;

		void Awake() {
			mHome = transform.localPosition;
		}

		public void SetLetter(char letter) {
			if (labelLetter) {
				labelLetter.text = letter.ToString();
			}
		}

		/// <summary>
		/// Flies from the position of from to its place on the cell.
		/// </summary>
		public void PlayAppear(Transform from) {
			transform.position = from.position;
			StartCoroutine(ProcessFly(transform.localPosition, mHome));
		}

		/// <summary>
		/// A copy flies to target, shows target and goes away; this part hides.
		/// </summary>
		public void PlayOpen(Transform target) {
			PSACellLetter copy = NorneFen.Util.Generic.Instantiate(this, target.parent);
			copy.tag = "Untagged";
			copy.transform.position = transform.position;
			copy.StartCoroutine(copy.ProcessOpen(target));

			gameObject.SetActive(false);
		}

		IEnumerator ProcessOpen(Transform target) {
			var fly = ProcessFly(transform.localPosition, target.localPosition);
			while (fly.MoveNext()) {
				yield return fly.Current;
			}

			target.gameObject.SetActive(true);
			Destroy(gameObject);
		}

		IEnumerator ProcessFly(Vector3 from, Vector3 to) {
			for (float time = 0f; time < flyTime; time += Time.deltaTime) {
				transform.localPosition = Vector3.Lerp(from, to, time / flyTime);

				yield return null;
			}

			transform.localPosition = to;
		}
	}
}
