using System;

namespace NorneFen.UI
{
	/// <summary>
	/// Maps a button style name to the atlas sprite drawn behind such buttons.
	/// </summary>
	[Serializable]
	public class UIButtonSprite
	{
		public string name;
		public string spriteName;
	}
}
