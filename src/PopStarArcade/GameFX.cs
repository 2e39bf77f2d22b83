using UnityEngine;
using System;
using NorneFen;
using NorneFen.FX;

namespace PopStarArcade
{
	/// <summary>
	/// A particle effect with its sound, set up in the inspector and played by its owner. The
	/// effect plays at parent when one is set, else at the owner; with instantiate a copy of the
	/// particle system is played and left in psInstance for the caller to keep or destroy. With
	/// fxPanel set the effect takes that panel's layer, so it draws with the panel.
	/// </summary>
	[Serializable]
	public class GameFX
	{
		public ParticleSystem particleSystem;
		public AudioClip audioClip;
		public Transform parent;
		public UIPanel fxPanel;
		public bool instantiate;

		[NonSerialized]
		public ParticleSystem psInstance;

		public virtual void Play(MonoBehaviour owner)
		{
			ParticleSystem ps = PlayParticle(particleSystem, instantiate, parent, fxPanel, owner);
			if (instantiate)
			{
				psInstance = ps;
			}

			if (audioClip)
			{
				ManagerBase<SoundManager>.instance.PlaySound(audioClip, SoundType.FX);
			}
		}

		public virtual void Stop()
		{
			if (particleSystem)
			{
				particleSystem.Stop(true);
			}
			if (psInstance)
			{
				psInstance.Stop(true);
			}
		}

		protected ParticleSystem PlayParticle(ParticleSystem source, bool copy, Transform at, UIPanel panel, MonoBehaviour owner)
		{
			if (!source)
			{
				return null;
			}

			ParticleSystem ps = copy ? (ParticleSystem)UnityEngine.Object.Instantiate(source) : source;
			if (at)
			{
				ps.transform.parent = at;
				ps.transform.localPosition = Vector3.zero;
			}
			else
			{
				ps.transform.position = owner.transform.position;
			}

			if (panel)
			{
				NGUITools.SetLayer(ps.gameObject, panel.gameObject.layer);
			}

			ps.gameObject.SetActive(true);
			ps.Play(true);
			return ps;
		}
	}
}
