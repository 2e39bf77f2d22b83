using NorneFen;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The scenes, built in code from the real classes: each holds what the code looks up or binds.
	/// </summary>
	public static partial class Scenes
	{
		public static void Register(Options options)
		{
			EngineHost.RegisterScene("Intro", () => Intro(options));
			EngineHost.RegisterScene("MainMenu", MainMenu);
			EngineHost.RegisterScene("GamePlay", GamePlay);
		}
	}
}
