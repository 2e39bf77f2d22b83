using UnityEngine;
using System.Collections.Generic;

namespace NorneFen
{
	namespace FX
	{
		/// <summary>
		/// Plays sounds through AudioSources on its object. Each sound type can be switched off
		/// (kept in PlayerPrefs across runs) and scaled in volume; a type that is off plays
		/// nothing. Each type has one changeable channel for a looping sound such as the BGM.
		/// </summary>
		public class SoundManager : ManagerBase<SoundManager>
		{
			const string KEY_SoundOn = "SoundOn_";

			/// <summary>
			/// An AudioSource in use and what it plays at full scale.
			/// </summary>
			class Sound
			{
				public AudioSource source;
				public SoundType type;
				public float volume;
			}

			private List<Sound> mSounds = new List<Sound>();
			private Dictionary<SoundType, Sound> mChannels = new Dictionary<SoundType, Sound>();
			private Dictionary<SoundType, float> mVolumeScales = new Dictionary<SoundType, float>();
			private Dictionary<AudioClip, float> mMinIntervals = new Dictionary<AudioClip, float>();
			private Dictionary<AudioClip, float> mLastPlayed = new Dictionary<AudioClip, float>();

			/// <summary>
			/// Fade-in of a changed channel: its sound, when it started and how long it takes.
			/// </summary>
			private Sound mFading;
			private float mFadeStart;
			private float mFadeTime;

			public bool IsSoundOn(SoundType type)
			{
				return PlayerPrefs.GetInt(KEY_SoundOn + type.ToString(), 1) != 0;
			}

			/// <summary>
			/// Switching a type off stops its sounds; switching it on resumes its channel.
			/// </summary>
			public void ToggleSound(SoundType type, bool on)
			{
				PlayerPrefs.SetInt(KEY_SoundOn + type.ToString(), on ? 1 : 0);
				PlayerPrefs.Save();

				foreach (Sound sound in mSounds)
				{
					if (sound.type == type && !on)
						sound.source.Stop();
				}
				Sound channel;
				if (on && mChannels.TryGetValue(type, out channel) && channel.source.clip && !channel.source.isPlaying)
					channel.source.Play();
			}

			/// <summary>
			/// Scales the volume of a type, the sounds playing now included; 1 restores it.
			/// </summary>
			public void ScaleVolume(SoundType type, float scale = 1f)
			{
				mVolumeScales[type] = scale;
				foreach (Sound sound in mSounds)
				{
					if (sound.type == type)
						sound.source.volume = sound.volume * scale;
				}
			}

			/// <summary>
			/// The clip is skipped when played again less than seconds after it last played.
			/// </summary>
			public void SetMinInterval(AudioClip clip, float seconds)
			{
				mMinIntervals[clip] = seconds;
			}

			public void PlaySound(AudioClip clip, SoundType type = SoundType.FX, float volume = 1f, float pitch = 1f, bool loop = false, float delay = 0f)
			{
				if (!clip || !IsSoundOn(type))
					return;

				float interval, last;
				if (mMinIntervals.TryGetValue(clip, out interval) && mLastPlayed.TryGetValue(clip, out last) && Time.time - last < interval)
					return;
				mLastPlayed[clip] = Time.time;

				Sound sound = GetFreeSound(type, volume);
				sound.source.clip = clip;
				sound.source.pitch = pitch;
				sound.source.loop = loop;
				sound.source.PlayDelayed(delay);
			}

			/// <summary>
			/// Replaces what the type's channel plays with the clip, looping, fading in over
			/// fadeTime; a null clip stops the channel.
			/// </summary>
			public void ChangeSound(AudioClip clip, SoundType type, float fadeTime, float volume, float pitch)
			{
				Sound channel;
				if (!mChannels.TryGetValue(type, out channel))
				{
					channel = NewSound(type);
					mChannels.Add(type, channel);
				}
				channel.source.Stop();
				channel.source.clip = clip;
				channel.volume = volume;
				channel.source.pitch = pitch;
				channel.source.loop = true;
				if (!clip)
					return;

				mFading = channel;
				mFadeStart = Time.time;
				mFadeTime = fadeTime;
				channel.source.volume = fadeTime > 0f ? 0f : volume * GetVolumeScale(type);
				if (IsSoundOn(type))
					channel.source.Play();
			}

			void Update()
			{
				if (mFading == null)
					return;
				float factor = Mathf.Clamp01((Time.time - mFadeStart) / mFadeTime);
				mFading.source.volume = mFading.volume * GetVolumeScale(mFading.type) * factor;
				if (factor >= 1f)
					mFading = null;
			}

			float GetVolumeScale(SoundType type)
			{
				float scale;
				return mVolumeScales.TryGetValue(type, out scale) ? scale : 1f;
			}

			/// <summary>
			/// A one-shot source that is not playing, or a new one.
			/// </summary>
			Sound GetFreeSound(SoundType type, float volume)
			{
				Sound free = null;
				foreach (Sound sound in mSounds)
				{
					if (!mChannels.ContainsValue(sound) && !sound.source.isPlaying)
					{
						free = sound;
						break;
					}
				}
				if (free == null)
					free = NewSound(type);
				free.type = type;
				free.volume = volume;
				free.source.volume = volume * GetVolumeScale(type);
				return free;
			}

			Sound NewSound(SoundType type)
			{
				Sound sound = new Sound();
				sound.source = gameObject.AddComponent<AudioSource>();
				sound.source.playOnAwake = false;
				sound.type = type;
				mSounds.Add(sound);
				return sound;
			}
		}
	}
}
