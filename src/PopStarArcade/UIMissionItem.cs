/*
 * Shows one mission's icon, score and goal, and redraws whenever mission is assigned.
 * RefreshMission validates the mission, then chooses the icon at index cellSubType minus one, so
 * subtypes 1 to 5 map to the five names in order; subtype 3 gives the purple icon. It toggles the
 * clear and pop-count object groups by mission type, and sets the goal label to "Clear" or to the
 * first level's target.
 */
using UnityEngine;

namespace PopStarArcade {
	public class UIMissionItem : MonoBehaviour {
		public UISprite spriteCell;
		public UILabel labelMission;
		public UILabel labelScore;
		public GameObject[] clearObjects = new GameObject[0];
		public GameObject[] popCountObjects = new GameObject[0];

		public string[] cellSpriteName = new string[] {
			"Icon_Block_Blue", "Icon_Block_Green", "Icon_Block_Purple", "Icon_Block_Red", "Icon_Block_Yellow",
		};

		private MissionData mMission = null;
		public MissionData mission {
			get {return mMission;}
			set {
				mMission = value;
				RefreshMission();
			}
		}

		public void RefreshMission() {
			mission.Validate();
			spriteCell.spriteName = cellSpriteName[mission.cellSubType - 1];
			labelScore.text = mission.score.ToString();
			foreach (GameObject obj in clearObjects) {
				obj.SetActive(mission.missionType == MissionType.ClearTypedCell);
			}
			foreach (GameObject obj in popCountObjects) {
				obj.SetActive(mission.missionType == MissionType.PopCount);
			}
			
			// Any other mission type leaves the label's previous text.
			if (mission.missionType == MissionType.ClearTypedCell) {
				labelMission.text = "Clear";
			} else if (mission.missionType == MissionType.PopCount) {
				labelMission.text = mission.missionLevels[0].targetValue.ToString();
			}
		}
	}
}
