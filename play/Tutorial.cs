using PopStarArcade;
using UnityEngine;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>
		/// The first-stage tutorial of the play scene: its object takes the touch that ends a wait
		/// for a touch; under it the tip text box, the marker copied onto each cell to tap, the
		/// prompt panel that lifts the cells pointed at above the board, and the mission tip icon,
		/// tagged as the tutorial looks them up.
		/// </summary>
		static void Tutorial(GameObject parent, PSALogic game)
		{
			GameObject go = Build.Child(parent, "Tutorial");
			go.AddComponent<BoxCollider>();
			PSATutorialLogic tutorial = go.AddComponent<PSATutorialLogic>();
			tutorial.gameLogic = game;
			tutorial.objectText = Build.Child(go, "Tip");
			tutorial.objectText.tag = "TipText";
			tutorial.labelText = Build.Label(tutorial.objectText, "Tip Text", string.Empty);
			tutorial.touchTemplate = Build.Label(go, "Touch", "tap here").gameObject;
			tutorial.touchTemplate.SetActive(false);
			Build.Add<UIPanel>(go, "Prompt").tag = "Prompt";
			UISprite icon = Build.Add<UISprite>(go, "Tip Icon");
			icon.tag = "TipIcon";
			icon.enabled = false;
		}
	}
}
