using UnityEngine;
using System.Collections.Generic;
using NorneFen.Util;

namespace NorneFen.FX
{
	[ExecuteInEditMode]
	public class UIParticleSystem : MonoBehaviour
	{
		[System.Serializable]
		public class OriginalValues
		{
			public ParticleSystem particleSystem;
			public float size;
			public float speed;
			public float gravity;
		}

		public bool playOnAwake;

		public UIPanel fxPanel;
		public int offset;

		[System.NonSerialized]
		private int mScreenWidth;
		[System.NonSerialized]
		private int mScreenHeight;

		public int baseHeight = 1280;
		public List<OriginalValues> originalValues = new List<OriginalValues>();

		private List<ParticleSystem> mParticleSystems = new List<ParticleSystem>();

		private void Awake()
		{
			if(Application.isPlaying == false)
			{
				mParticleSystems.AddRange(GetComponentsInChildren<ParticleSystem>());

				foreach(ParticleSystem p in mParticleSystems)
				{
					p.playOnAwake = false;
				}
			}
			else
			{
				ApplyValues();

				if(playOnAwake && particleSystem)
					particleSystem.Play(true);
			}
		}

		public void SetupValues()
		{
			Generic.GetGameScreenResolution(out mScreenWidth, out mScreenHeight);
			// heightRatio is the ratio of the reference height to the current screen height, e.g. 1280 /
			// 640 = 2.0; stored values are divided by it so they become values at the current
			// height.
			float heightRatio = (float)baseHeight / mScreenHeight;

			originalValues.Clear();

			// Inactive children are included (true) so hidden effects are also scaled when they
			// are later shown.
			foreach(ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				OriginalValues v = new OriginalValues();
				v.particleSystem = ps;
				v.size = ps.startSize / heightRatio;
				v.speed = ps.startSpeed / heightRatio;
				v.gravity = ps.gravityModifier / heightRatio;

				originalValues.Add(v);
			}
		}

		public void ApplyValues()
		{
			int screenWidth, screenHeight;

			if(Application.isPlaying) // in runtime
			{
				screenWidth = Screen.width;
				screenHeight = Screen.height;
			}
			else // in editor
			{
				Generic.GetGameScreenResolution(out screenWidth, out screenHeight);
			}

			// Scaling only runs when the resolution differs from the last one applied, so values
			// are not multiplied again every frame.
			if(screenWidth != mScreenWidth || screenHeight != mScreenHeight) // if values changed
			{
				mScreenWidth = screenWidth;
				mScreenHeight = screenHeight;

				// At 1280 base and a 1920-high screen heightRatio is about 0.667, so a stored size of 3
				// becomes 2.
				float heightRatio = (float)baseHeight / mScreenHeight;

				foreach(OriginalValues v in originalValues)
				{
					if(!v.particleSystem)
						continue;

					v.particleSystem.startSize = v.size * heightRatio;
					v.particleSystem.startSpeed = v.speed * heightRatio;
					v.particleSystem.gravityModifier = v.gravity * heightRatio;

					if(Application.isPlaying && fxPanel)
					{
						// Render queue is set only at runtime, because renderer.material creates a
						// material instance and that should not happen in the editor.
						v.particleSystem.renderer.material.renderQueue = fxPanel.startingRenderQueue + offset;
					}
				}
			}
			else
			{
				if(fxPanel)
				{
					// optimizing
					bool first = true;
					
					foreach(OriginalValues v in originalValues)
					{
						if(!v.particleSystem)
							continue;
						
						if(first)
						{
							first = false; // test one item
							
							// Only the first live system is checked; if its queue already matches,
							// all are assumed to match and the loop stops.
							if(!Application.isPlaying || v.particleSystem.renderer.material.renderQueue == fxPanel.startingRenderQueue + offset) // if no changes
							{
								break; // ended	
							}
						}
						
						v.particleSystem.renderer.material.renderQueue = fxPanel.startingRenderQueue + offset;
					}
				}
			}
		}

		public void SetFXPanel(UIPanel panel)
		{
			SetFXPanel(panel, 0);
		}

		public void SetFXPanel(UIPanel panel, int offset)
		{
			// In edit mode, or with a null panel, the call does nothing and neither fxPanel nor
			// offset changes.
			if (Application.isPlaying && panel)
			{
				fxPanel = panel;
				this.offset = offset;

				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
				{
					ps.renderer.material.renderQueue = panel.startingRenderQueue + offset;
				}
			}
		}

		private void Update()
		{
			if(Application.isPlaying)
			{
				ApplyValues();
			}
			else
			{
				// check particle-system attributes when particleSystem-componet attached
				
				if(particleSystem) // if particle-system attached
				{
					// do not allow play-on-awake to avoid rendering before transform-adjusting
					particleSystem.playOnAwake = false;
				}
			}
		}
	}
}
