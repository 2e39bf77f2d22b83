using NorneFen;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The scenes, built in code from the real classes: each holds what the code looks up or binds.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			EngineHost.RegisterScene("Intro", Intro);
		}

		static void Intro()
		{
			ManagerLauncher.CheckLoaded();
		}
	}
}
