using System;

namespace NorneFen.UI
{
	/// <summary>
	/// Per-scene UI setting: whether the scene-loading dialog closes once the scene has loaded.
	/// </summary>
	[Serializable]
	public class UISceneConfig
	{
		public string sceneName;
		public bool closeLoadingOnLoaded;
	}
}
