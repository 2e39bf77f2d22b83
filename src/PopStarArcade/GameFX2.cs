using UnityEngine;
using System;

namespace PopStarArcade
{
	/// <summary>
	/// A GameFX with a second particle system that plays at its own place and panel, for effects
	/// shown both on the board and on the item used.
	/// </summary>
	[Serializable]
	public class GameFX2 : GameFX
	{
		public ParticleSystem particleSystem2;
		public Transform psParent2;
		public UIPanel psPanel2;

		public override void Play(MonoBehaviour owner)
		{
			base.Play(owner);

			PlayParticle(particleSystem2, false, psParent2, psPanel2, owner);
		}

		public override void Stop()
		{
			base.Stop();

			if (particleSystem2)
			{
				particleSystem2.Stop(true);
			}
		}
	}
}
