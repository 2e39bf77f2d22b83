using UnityEngine;
using System.Collections.Generic;

using NorneFen;

namespace PopStarArcade
{
	/// <summary>
	/// Sets up a stage from the stage table: its target score and PSALogic's [DataSerializable]
	/// settings. The table is a JSON object of "stage.member" keys; a setting holds from its stage
	/// on until a later stage changes it, and past the table's last target the target keeps rising
	/// by the table's last step.
	/// </summary>
	public class PSASerializer : MonoBehaviour
	{
		public const string KEY_TargetScore = "targetScore";

		/// <summary>
		/// Resources path of the stage table.
		/// </summary>
		public string stageTable = "PSAStages";

		public void LoadStage(int stage)
		{
			Dictionary<string, string> table = DataSerializer.FileToDict(stageTable);
			if (table == null)
			{
				return;
			}

			SortedDictionary<int, int> targets = new SortedDictionary<int, int>();
			Dictionary<string, string> settings = new Dictionary<string, string>();
			Dictionary<string, int> settingStages = new Dictionary<string, int>();

			foreach (KeyValuePair<string, string> pair in table)
			{
				int split = pair.Key.IndexOf('.');
				int keyStage = int.Parse(pair.Key.Substring(0, split));
				string member = pair.Key.Substring(split + 1);

				if (member == KEY_TargetScore)
				{
					targets[keyStage] = int.Parse(pair.Value);
				}
				// The setting of the latest table stage up to this one wins.
				else if (keyStage <= stage && (!settingStages.ContainsKey(member) || settingStages[member] < keyStage))
				{
					settings[member] = pair.Value;
					settingStages[member] = keyStage;
				}
			}

			PSALogic gameLogic = PSALogic.instance;
			DataSerializer.SerializeFromDict(gameLogic, settings, string.Empty, true);
			gameLogic.gameFactors.targetScore = GetTargetScore(targets, stage);
		}

		/// <summary>
		/// The table's target for the stage; past the table's last stage the last step is added
		/// once per stage. Example: 9000 at 5 and 11000 at 6 give 15000 at 8.
		/// </summary>
		int GetTargetScore(SortedDictionary<int, int> targets, int stage)
		{
			int lastStage = 0, lastTarget = 0, step = 0;

			foreach (KeyValuePair<int, int> pair in targets)
			{
				if (pair.Key == stage)
				{
					return pair.Value;
				}

				if (pair.Key > stage)
				{
					break;
				}

				step = (pair.Value - lastTarget) / (pair.Key - lastStage);
				lastStage = pair.Key;
				lastTarget = pair.Value;
			}

			return lastTarget + (stage - lastStage) * step;
		}
	}
}
